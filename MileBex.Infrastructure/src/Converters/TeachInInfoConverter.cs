/*
 * One-way WPF converter that reads a single hex byte and splits it into five bit fields: IDX, CNT,
 * PSK, TYPE and INFO. It maps each field to a display string and returns them in a TeachInInfo
 * object. How the INFO bit is read depends on the decoded TYPE field. Text that does not parse as
 * one hex byte gives "Invalid input" in all five strings. ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MileBex.Infrastructure.Converters
{
    public class TeachInInfoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The input must be bare hex digits for one byte, such as "22". A "0x" prefix or more
            // than two significant digits makes TryParse fail.
            if (value is string hexValue && byte.TryParse(hexValue, System.Globalization.NumberStyles.HexNumber, culture, out byte info))
            {
                return DecodeInfo(info);
            }
            else
            {
                return new TeachInInfo
                {
                    IDX = "Invalid input",
                    CNT = "Invalid input",
                    PSK = "Invalid input",
                    TYPE = "Invalid input",
                    INFO = "Invalid input"
                };
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private TeachInInfo DecodeInfo(byte info)
        {
            // Worked example for 0x22 (0010 0010): IDX is 0, so it is the first message. CNT is 2,
            // so there are 2 chained messages. The PSK bit is 0, so PSK is not used. TYPE is (0x22
            // >> 1) & 3 = 1, so the device is a PTM. The INFO bit is 0, which under TYPE 1 means
            // ROCKER A.
            byte idx_info = (byte)((info >> 6) & 0x03); // 提取bit7~6
            byte cnt_info = (byte)((info >> 4) & 0x03); // 提取bit5~4
            byte psk_info = (byte)((info >> 3) & 0x01); // 提取bit3
            byte type_info = (byte)((info >> 1) & 0x03); // 提取bit2~1
            byte info_info = (byte)(info & 0x01); // 提取bit0


            string idx, cnt, psk, type, infoStr;

            // Only IDX values 0 and 1 are named. Values 2 and 3 give "IDX:Unknown".
            switch (idx_info)
            {
                case 0x00:
                    idx = "IDX: First message in the chain";
                    break;
                case 0x01:
                    idx = "IDX: Second message in the chain";
                    break;
                default:
                    idx = "IDX:Unknown";
                    break;
            }

            // Only CNT value 2 is named. The other three values give "Unknown".
            switch (cnt_info)
            {
                case 0x02:
                    cnt = "CNT: 2 chained messages";
                    break;
                default:
                    cnt = "CNT: Unknown";
                    break;
            }

            // The field is a single masked bit, so only cases 0 and 1 can occur.
            switch (psk_info)
            {
                case 0x00:
                    psk = "PSK: not used";
                    break;
                case 0x01:
                    psk = "PSK: RLC and PK are encrypted with PSK";
                    break;
                default:
                    psk = "PSK: Unknown";
                    break;
            }

            // TYPE values 2 and 3 are not named and give "Unknown".
            switch (type_info)
            {
                case 0x00:
                    type = "TYPE: Device is not a PTM";
                    break;
                case 0x01:
                    type = "TYPE: Device is a PTM";
                    break;
                default:
                    type = "TYPE: Unknown";
                    break;
            }

            // TYPE is switched on a second time because INFO has a different meaning for each
            // type. Unidirectional versus bidirectional applies to TYPE 0, rocker A versus rocker
            // B applies to TYPE 1, and TYPE 2 or 3 gives "Unknown".
            switch (type_info)
            {
                case 0x00: //TYPE0
                    switch (info_info)
                    {
                        case 0x00:
                            infoStr = "INFO: Unidirectional Teeach-in procedure";
                            break;
                        case 0x01:
                            infoStr = "INFO: Bidirectional Teach-in procedure";
                            break;
                        default:
                            infoStr = "INFO: Unknown";
                            break;
                    }
                    break;
                case 0x01: //TYPE1
                    switch (info_info)
                    {
                        case 0x00:
                            infoStr = "INFO: ROCKER A normal Teach-in";
                            break;
                        case 0x01:
                            infoStr = "INFO: ROCKER B normal Teach-in";
                            break;
                        default:
                            infoStr = "INFO: Unknown";
                            break;
                    }
                    break;
                default:
                    infoStr = "INFO: Unknown";
                    break;
            }

            return new TeachInInfo
            {
                IDX = idx,
                CNT = cnt,
                PSK = psk,
                TYPE = type,
                INFO = infoStr
            };
        }
    }

    /// <summary>
    /// Holds the five display strings that the converter fills and that the UI binds to.
    /// </summary>
    public class TeachInInfo
    {
        public string IDX { get; set; }
        public string CNT { get; set; }
        public string PSK { get; set; }
        public string TYPE { get; set; }
        public string INFO { get; set; }
    }
}
