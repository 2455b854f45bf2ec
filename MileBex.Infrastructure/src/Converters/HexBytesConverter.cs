using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using MileBex.Infrastructure.Helpers;

namespace MileBex.Infrastructure.Converters
{
    /// <summary>
    /// Shows bytes as hex text ("0A FF") and reads typed hex text back as bytes.
    /// </summary>
    public class HexBytesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return HexUtility.ByteToHex(value as byte[]);
        }

        /// <summary>
        /// Each space-separated token is one hex byte; a token that is not ("0G", "100") throws,
        /// so the binding keeps the bytes it had.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((string)value).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(hex => byte.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture)).ToArray();
        }
    }
}
