/*
 * Picks a brush from a boxed int. The values 0 to 3 map to four fixed brushes. Any other value
 * selects a predefined brush by its position among the Brushes class properties, and falls back to
 * blue when no position matches.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

using System.Reflection;

namespace MileBex.Infrastructure.Converters
{
    public class DecimalToColorConverter2 : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a boxed int; unboxing any other type throws here.
            int order = (int)value;
            switch (order)
            {
                case 0:
                    return Brushes.Silver;
                case 1:
                    return Brushes.Green;
                case 2:
                    return Brushes.Blue;
                case 3:
                    return Brushes.Orange;
            }

            Type brushType = typeof(Brushes);
            PropertyInfo[] propInfos = brushType.GetProperties();
            BrushConverter bConverter = new BrushConverter();

            // n counts properties from zero and is compared before it increments, so order 5 picks
            // the property at index 15. An order below -10, or one past the end of the array,
            // never matches and falls through to blue.
            int n = 0;
            foreach (PropertyInfo propInfo in propInfos)
            {
                if (n++ == order + 10)
                    return bConverter.ConvertFromString(propInfo.Name) as Brush;
            }

            return Brushes.Blue;
        }

        /// <summary>
        /// One-way: the value is not written back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        #endregion
    }
}
