/*
 * Checks that bound text parses as a hexadecimal Int64 within the inclusive range Min to Max, and
 * returns an error message when it does not.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace MileBex.Infrastructure.ValidationRules
{
    public class HexValidationRule : ValidationRule
    {
        public HexValidationRule()
            : base()
        {

        }

        public Int64 Min { get; set; }

        public Int64 Max { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string str = value as string;
            Int64 result = 0;

            // HexNumber allows no sign or 0x prefix; "FF" parses to 255, which passes when Min is
            // 0 and Max is 255.
            if (Int64.TryParse(str, NumberStyles.HexNumber, null, out result))
            {
                if (result < this.Min || result > this.Max)
                {
                    // The message shows Min and Max in decimal, not hex.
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
