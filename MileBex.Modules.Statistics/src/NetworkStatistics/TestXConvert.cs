using System;
using System.Globalization;
using MileBex.Controls;

namespace MileBex.Modules.Statistics.NetworkStatistics
{
    /// <summary>
    /// Test X convert: the time of a TimeValue.
    /// </summary>
    public partial class TestXConvert
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a TimeValue gives its timestamp. Any other input yields null.
            if (value is TimeValue)
            {
                return ((TimeValue)value).Timestamp;
            }

            return null;
        }
    }
}
