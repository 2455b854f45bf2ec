using System;
using System.Windows.Data;

namespace MileBex.Infrastructure.Converters
{
    /// <summary>
    /// Only ConvertBack is present; it parses hex text into the binding's integer target type.
    /// </summary>
    public class DecimalToHexConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Hex style takes no "0x" prefix and no sign; null, unparsable or overflowing text gives
        /// 0, e.g. "FF" gives 255 for byte but "100" gives 0.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = value as string;
            if (targetType == typeof(byte))
            {
                byte num = 0;
                byte.TryParse(str,
                    System.Globalization.NumberStyles.HexNumber, null, out num);
                return num;
            }
            else if (targetType == typeof(int))
            {
                int num = 0;
                int.TryParse(str,
                    System.Globalization.NumberStyles.HexNumber, null, out num);
                return num;
            }
            else if (targetType == typeof(uint))
            {
                uint num = 0;
                uint.TryParse(str,
                    System.Globalization.NumberStyles.HexNumber, null, out num);
                return num;
            }
            else if (targetType == typeof(long))
            {
                long num = 0;
                long.TryParse(str,
                    System.Globalization.NumberStyles.HexNumber, null, out num);
                return num;
            }

            // Any other target type, nullable integers included, gets null.
            return null;
        }

        #endregion
    }
}
