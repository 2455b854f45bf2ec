/*
 * Formats a decimal fraction as a percentage with two decimals, for one-way display.
 */
using System;
using System.Windows.Data;

namespace MileBex.Infrastructure.Converters
{
    public class PercentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-decimal value shows as zero percent.
            decimal? percent = value as decimal?;
            if (!percent.HasValue)
                percent = 0M;

            // P2 multiplies by 100 and uses the current UI culture instead of the culture
            // argument, so 0.1234 shows as 12.34 with that culture's percent sign.
            return string.Format(System.Globalization.CultureInfo.CurrentUICulture, "{0:P2}", percent.Value);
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
