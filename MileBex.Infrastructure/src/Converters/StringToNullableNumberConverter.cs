/*
 * Passes values through unchanged for display. On the way back it parses text into int? or
 * decimal?, so text that is not a number becomes null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MileBex.Infrastructure.Converters
{
	public class StringToNullableNumberConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string strValue = value as string;
			if (strValue == null)
				return value;

			if (targetType == typeof(Int32?))
			{
				int v;
				if (int.TryParse(strValue, out v))
					return v;
				// An empty or non-numeric string yields null, which clears the nullable source
				// property instead of keeping the old number.
				return null;
			}
			else if (targetType == typeof(decimal?))
			{
				decimal v;
				if (decimal.TryParse(strValue, out v))
					return v;
				return null;
			}

			return value;
		}
	}
}
