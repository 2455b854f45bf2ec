using System;
using System.Windows.Data;

namespace MileBex.Infrastructure.Converters
{
    public class NullToBooleanConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // True for any non-null value, including zero or false.
            return (value != null);
        }

        #endregion
    }
}
