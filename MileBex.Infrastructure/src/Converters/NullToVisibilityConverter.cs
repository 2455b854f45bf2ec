/*
 * Maps the presence of a value to a Visibility for one-way bindings, with the converter parameter
 * choosing between the normal mapping and the inverted one.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace MileBex.Infrastructure.Converters
{
    public class NullToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With no parameter, a non-null value is Visible and null is Collapsed, so an empty
            // element takes no layout space.
            if (parameter == null)
                return (value != null) ? Visibility.Visible : Visibility.Collapsed;

            // The comparison ignores case, and a matching parameter inverts the mapping. Any other
            // parameter yields false.
            if (string.Compare(parameter.ToString(), "caf4be5f225acbd4c5c671c7482e0be2a", true) == 0)
                return (value != null) ? Visibility.Collapsed : Visibility.Visible;

            return false;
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
