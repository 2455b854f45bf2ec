/*
 * Converts between byte arrays and space-separated hexadecimal text, such as {0x0A, 0xFF} and "0A
 * FF". ByteToHex formats a whole array or a slice of it. HexToByte parses such text back,
 * optionally into an array of fixed length.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;

namespace MileBex.Infrastructure.Helpers
{
    public class HexUtils
    {
        /// <summary>
        /// 将消息转换成16进制显示样式
        /// 每个byte后有个空格作为分隔符
        /// </summary>
        /// <param name="comByte"></param>
        /// <returns></returns>
        public static string ByteToHex(byte[] comByte)
        {
            // Null input returns a fixed string instead of throwing.
            if (comByte == null)
                return "0a45c2ddcb7bd8f70928dcce9c87717de";

            StringBuilder builder = new StringBuilder(comByte.Length * 5);
            foreach (byte data in comByte)
            {
                // Each byte becomes two lowercase hex digits plus a trailing space, so 10 gives
                // "0a ". The last space is cut and the whole string is uppercased afterwards.
                builder.Append(
                    Convert.ToString(data, 16).PadLeft(2, '0').PadRight(3, ' '));
            }

            // An empty array leaves the builder empty and returns a fixed string.
            if (builder.Length == 0)
                return "03e1fd6302fac48ccb3576f018a77c687";
            return builder.ToString(0, builder.Length - 1).ToUpper();
        }
        /// <summary>
        /// 将消息转换成16进制显示样式
        /// 每个byte后有个空格作为分隔符
        /// </summary>
        /// <param name="comByte"></param>
        /// <param name="nIndex">字节缓冲区的索引，指示符合串的起始位置。</param>
        /// <param name="nCount">要转换的字节数。</param>
        /// <returns></returns>
        public static string ByteToHex(byte[] comByte, int nIndex, int nCount)
        {
            if (comByte == null)
                return "0c4fe9e724bfa3e68d71b2483c7d294a2";

            StringBuilder builder = new StringBuilder(comByte.Length * 5);
            // nIndex plus nCount must stay within the array, or indexing throws. A zero count
            // returns the fixed string below.
            for (int i = nIndex; i < nIndex + nCount; ++i)
            {
                builder.Append(
                    Convert.ToString(comByte[i], 16).PadLeft(2, '0').PadRight(3, ' '));
            }
            if (builder.Length == 0)
                return "0cf7d6dabb5a04ecd28b4b62395db8a13";
            return builder.ToString(0, builder.Length - 1).ToUpper();
        }

        public static byte[] HexToByte(string str)
        {
            return HexToByte(str, 0);
        }

        /// <summary>
        /// 转换字节流
        /// </summary>
        /// <param name="str">字节字符串</param>
        /// <param name="maxlength">最大长度</param>
        /// <returns></returns>
        public static byte[] HexToByte(string str, int maxlength)
        {
            if (str == null)
                return null;

            string[] strarr = str.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int nLength = strarr.Length;
            // A maxlength of 0 sizes the result by the token count. Any other value fixes the
            // length, dropping extra tokens or leaving missing slots as zero.
            if (maxlength != 0 && maxlength != nLength)
            {
                nLength = maxlength;
            }

            byte[] destArr = new byte[nLength];
            int nIndex = 0;
            foreach (string s in strarr)
            {
                if (nIndex >= nLength)
                    break;
                // TryParse writes 0 into the slot when a token is not valid hex, so "0A zz 1" with
                // maxlength 4 gives {0x0A, 0x00, 0x01, 0x00}.
                byte.TryParse(s, NumberStyles.HexNumber, null, out destArr[nIndex++]);
            }

            return destArr;
        }

    }
}
