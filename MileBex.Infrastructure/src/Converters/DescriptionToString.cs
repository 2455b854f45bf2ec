/*
 * Shows an enum value as the text of its Description attribute, and falls back to the member name
 * when that attribute is absent.
 */
using System;
using System.Windows.Data;
using System.ComponentModel;
using System.Reflection;

namespace MileBex.Infrastructure.Converters
{
    public class DescriptionToString : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Looks up the public field whose name equals value.ToString(), which for a single
            // enum member is the member itself.
            FieldInfo fi = value.GetType().GetField(value.ToString());
            // Only attributes declared directly on that field are read, and the first one found
            // supplies the text.
            DescriptionAttribute[] attributes =
                (DescriptionAttribute[])fi.GetCustomAttributes(
                typeof(DescriptionAttribute), false);

            if (attributes.Length > 0)
            {
                return attributes[0].Description;
            }
            else
            {
                return value.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
