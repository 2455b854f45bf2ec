/*
 * Inverts a boolean for one-way bindings, for example to enable a control while a flag is false.
 */
using System;
using System.Windows.Data;

namespace MileBex.Infrastructure.Converters
{
    public class NegativeBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed bool; null or any other type throws on unboxing.
            return !(bool)value;
        }

        /// <summary>
        /// One-way: the value is not written back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
