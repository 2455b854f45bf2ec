/*
 * Converts a bound TimeValue to its Value and any other input to null. ConvertBack returns null
 * for every input, so the converter serves only one-way bindings.
 */
using System;
using System.Windows.Data;
using MileBex.Controls;

namespace MileBex.Modules.GP.GPViewer
{
    public class TestYConvert : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The type test is false for null as well, so a null input also yields null.
            if (value is TimeValue)
            {
                return ((TimeValue)value).Value;
            }

            return null;
        }

        #endregion

        #region IValueConverter Members

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
