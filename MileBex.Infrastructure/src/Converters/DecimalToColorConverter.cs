/*
 * Maps a boxed decimal to a color name for one-way bindings. Negative values give "Red", and zero
 * or positive values give "Green".
 */
using System;
using System.Windows.Data;

namespace MileBex.Infrastructure.Converters
{
    public class DecimalToColorConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a boxed decimal, such as a boxed int or null, gives null
            // instead of a color name.
            if ((value == null) || !(value is decimal))
                return null;

            decimal decimalValue = (decimal)value;
            // Zero is not negative, so 0 shows as "Green", while -0.01 shows as "Red".
            if (decimalValue < 0)
                return "Red";

            return "Green";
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
