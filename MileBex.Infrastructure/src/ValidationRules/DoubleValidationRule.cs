/*
 * Checks that bound text parses as a double within the inclusive range Min to Max, and returns an
 * error message when it does not.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace MileBex.Infrastructure.ValidationRules
{
    public class DoubleValidationRule : ValidationRule
    {
        public DoubleValidationRule()
            : base()
        {
            
        }

        public Double Min { get; set; }

        public Double Max { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A value that is not a string becomes null, which fails parsing and gives the
            // numbers-only error.
            string str = value as string;
            Double result = 0;

            if (Double.TryParse(str, out result))
            {
                // Both bounds are inclusive; if Min and Max are left at 0, only 0 passes and 5
                // fails.
                if (result < this.Min || result > this.Max)
                {
                    return new ValidationResult(false, "必须大于等于" + this.Min + "，小于等于" + this.Max);
                }
                else
                {
                    return new ValidationResult(true, null);
                }
            }
            else
                return new ValidationResult(false, "只能输入数字");
        }
    }
}
