/*
 * Two-way WPF value converter that shows hex text as space-separated byte pairs and removes the
 * spaces again when the value goes back to the source. Non-string values pass through unchanged in
 * both directions.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace MileBex.Infrastructure.Converters
{
    public class HexFormatterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string hexValue)
            {
                return FormatHexString(hexValue);
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string hexValue)
            {
                return hexValue.Replace(" ", string.Empty);
            }
            return value;
        }

        private string FormatHexString(string hexValue)
        {
            hexValue = hexValue.Replace(" ", string.Empty);
            // Existing spaces are removed first, so the pairing restarts from the first digit:
            // "A0661" becomes "A0 66 1", and "A066" becomes "A0 66 " and then "A0 66" once the
            // trailing space is trimmed.
            return Regex.Replace(hexValue, ".{2}", "$0 ").TrimEnd();
        }
    }
}
