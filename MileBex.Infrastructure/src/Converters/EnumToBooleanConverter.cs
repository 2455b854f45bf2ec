using System;
using System.Windows.Data;

namespace MileBex.Infrastructure.Converters
{
    /// <summary>
    /// 枚举与Bool类型的转换
    /// </summary>
    public class EnumToBooleanConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null)
                return false;

            // Parameter must be the enum value itself, not its name string, or Equals never
            // matches.
            return value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((value==null) || (parameter==null))
                return null;

            // Only a true value writes the parameter back to the source; false leaves it unchanged.
            return (bool)value ? parameter : Binding.DoNothing;
        }
        #endregion
    }
}
