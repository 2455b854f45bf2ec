/*
 * Both directions handle the same four integer types, so a value shown by Convert can be parsed
 * back into its own type. A hex parse that fails or overflows writes 0 back to the source rather
 * than leaving the source unchanged.
 */
using System;
using System.Windows.Data;

namespace MileBex.Infrastructure.Converters
{
    /// <summary>
    /// Shows integers as hex text; ConvertBack parses hex text into the binding's integer target type.
    /// </summary>
    public class DecimalToHexConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Integer values show as hex text without prefix, e.g. 255 gives "FF"; anything else gives null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is byte || value is int || value is uint || value is long)
                return string.Format("{0:X}", value);
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-string value leaves str null, which TryParse rejects, so the result is 0 of
            // the target type.
            string str = value as string;
            if (targetType == typeof(byte))
            {
                byte num = 0;
                // TryParse sets num to 0 on failure, so "FF" gives 255 but "1FF" overflows a byte
                // and gives 0. HexNumber style also rejects a "0x" prefix.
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

            // Target types other than byte, int, uint and long get null.
            return null;
        }

        #endregion
    }
}
