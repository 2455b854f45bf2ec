/*
 * Reports whether a List<uint> bound as the value contains the number given as the converter
 * parameter. The parameter is written either in decimal or as hex with a "0x" prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Globalization;

namespace MileBex.Infrastructure.Converters
{
    public class InListToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, 
            object parameter, CultureInfo culture)
        {
            List<uint> list = value as List<uint>;
            string str = parameter.ToString();

            // A value that is not exactly a List<uint>, including null, reads as not contained.
            if (list == null)
                return false;
            NumberStyles ns = NumberStyles.Integer;
            // The prefix check is case-sensitive, so "0x1F" becomes 31. "0X1F" stays in integer
            // style, fails to parse and returns false.
            if (str.StartsWith("0x"))
            {
                str = str.Substring(2);
                ns = NumberStyles.HexNumber;
            }

            uint num = 0;
            if (uint.TryParse(str, ns, CultureInfo.InvariantCulture, out num))
                return list.Contains(num);
            return false;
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
