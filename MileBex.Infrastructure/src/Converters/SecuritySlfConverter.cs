/*
 * One-way WPF converter that reads a single hex byte and splits its bits into three fields. It
 * maps each field to a display string and returns all three together in a SecuritySlfInfo object
 * for binding. Input that does not parse as one hex byte gives an object whose three strings all
 * say Invalid. ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MileBex.Infrastructure.Converters
{
    public class SecuritySlfConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The text must be bare hex digits without a "0x" prefix, such as "F3". Text holding
            // more than one byte's worth of digits fails TryParse and takes the invalid branch.
            if (value is string hexValue && byte.TryParse(hexValue, System.Globalization.NumberStyles.HexNumber, culture, out byte slf))
            {
                return DecodeSlf(slf);
            }
            else
            {
                // 返回一个包含无效值信息的对象
                return new SecuritySlfInfo
                {
                    RlcType = "RLC: Invalid",
                    CmacType = "CMAC: Invalid",
                    EncryptionType = "Encryption: Invalid"
                };
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private SecuritySlfInfo DecodeSlf(byte slf)
        {
            // Worked example for 0xF3 (1111 0011): bits 7–5 give 7, which means 32-bit used and
            // 32-bit transmitted. Shifting right by 3 gives 0x1E, and masking with 0x03 gives 2,
            // which means 32-bit CMAC. The low three bits give 3, which means VAES with RLC.
            byte rlc_slf = (byte)((slf >> 5) & 0x07); // 提取bit7~5
            byte cmac_slf = (byte)((slf >> 3) & 0x03); // 提取bit4~3
            byte enc_slf = (byte)(slf & 0x07); // 提取bit2~0

            string rlcType, cmacType, encryptType;

            // Only RLC values 2 through 7 are named. Values 0 and 1 fall to "Unknown".
            switch (rlc_slf)
            {
                case 0x02:
                    rlcType = "RLC: 16-bit used, RLC not transmitted(Deprecated)";
                    break;
                case 0x03:
                    rlcType = "RLC: 16-bit used, 16-bit transmitted(Deprecated)";
                    break;
                case 0x04:
                    rlcType = "RLC: 24-bit used, RLC not transmitted";
                    break;
                case 0x05:
                    rlcType = "RLC: 24-bit used, 24-bit transmitted";
                    break;
                case 0x06:
                    rlcType = "RLC: 32-bit used, 24-bit transmitted";
                    break;
                case 0x07:
                    rlcType = "RLC: 32-bit used, 32-bit transmitted";
                    break;
                default:
                    rlcType = "RLC: Unknown";
                    break;
            }

            // Only CMAC values 1 and 2 are named. Values 0 and 3 fall to "Unknown".
            switch (cmac_slf)
            {
                case 0x01:
                    cmacType = "CMAC: 24-bit";
                    break;
                case 0x02:
                    cmacType = "CMAC: 32-bit";
                    break;
                default:
                    cmacType = "CMAC: Unknown";
                    break;
            }

            // Only encryption values 3 and 4 are named. The other six values of the 3-bit field
            // fall to "Unknown".
            switch (enc_slf)
            {
                case 0x03:
                    encryptType = "Encryption: VAES with RLC";
                    break;
                case 0x04:
                    encryptType = "Encryption: AES128(Deprecated)";
                    break;
                default:
                    encryptType = "Encryption: Unknown";
                    break;
            }

            return new SecuritySlfInfo
            {
                RlcType = rlcType,
                CmacType = cmacType,
                EncryptionType = encryptType
            };
        }
    }

    /// <summary>
    /// Holds the three display strings that the converter fills and that the UI binds to.
    /// </summary>
    public class SecuritySlfInfo
    {
        public string RlcType { get; set; }
        public string CmacType { get; set; }
        public string EncryptionType { get; set; }
    }
}
