/*
 * Turns any bound value into true when it is present and false when it is null, for one-way
 * bindings.
 */
using System;
using System.Windows.Data;

namespace MileBex.Infrastructure.Converters
{
    public class NullToBooleanConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // No type check is made, so an empty string or a zero still gives true.
            return (value != null);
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
