/*
 * WPF binding validation rule that accepts text only if it parses as a 64-bit integer within the
 * inclusive range Min to Max. It returns a message for out-of-range numbers and a different one
 * for unparseable text.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace MileBex.Infrastructure.ValidationRules
{
    public class IntegerValidationRule : ValidationRule
    {
        /// <summary>
        /// Both bounds default to 0, so a rule with no bounds set accepts only "0".
        /// </summary>
        private Int64 _min;
        private Int64 _max;

        public Int64 Min
        {
            get { return _min; }
            set { _min = value; }
        }

        public Int64 Max
        {
            get { return _max; }
            set { _max = value; }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string str = value as string;
            Int64 result;
            // Int64.TryParse uses the current culture's integer format. Null or non-numeric text
            // fails and reaches the "Illegal characters" result.
            if (Int64.TryParse(str, out result))
            {
                // Both bounds are inclusive: with Min 1 and Max 10, both 1 and 10 pass, while 0
                // and 11 fail.
                if ((result < this.Min) || (result > this.Max))
                {
                    return new ValidationResult(false, "Please enter a number within the range: " + Min +" - "+ Max + ".");
                }
                else
                {
                    return new ValidationResult(true, null);
                }
            }
            return new ValidationResult(false, "Illegal characters");
        }
    }
}
