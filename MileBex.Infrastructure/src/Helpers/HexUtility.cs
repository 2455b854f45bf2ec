/*
 * Converts between byte arrays and uppercase hex text in which each byte is written as two digits
 * separated by single spaces. The HexToByte overloads are the reverse of ByteToHex. They split on
 * spaces, parse each token as hex, and can force the length of the result.
 */
using System;
using System.Linq;
using System.Text;

namespace MileBex.Infrastructure.Helpers
{
    public class HexUtility
    {
        /// <summary>
        /// 将字节数组代表的16进制字符窜表示
        /// 每个字节用空格分隔开，让字符窜看起来更有条理
        /// "00A066126F8893011520494E"
        /// format:"00 A0 66 12 6F 88 93 01 15 20 49 4E"
        /// </summary>
        public static string ByteToHex(byte[] comByte)
        {
            if (comByte == null) return "";
            // The capacity is only a sizing hint. Each byte actually takes three characters.
            StringBuilder builder = new StringBuilder(comByte.Length * 5);
            foreach (byte data in comByte)
                builder.Append(Convert.ToString(data, 16).PadLeft(2, '0').PadRight(3, ' '));
            // An empty array produces no characters, so it returns "" here instead of calling
            // ToString with a length of -1.
            if (builder.Length == 0)
                return "";
            // The length minus one drops the trailing space left after the last byte.
            return builder.ToString(0, builder.Length - 1).ToUpper();
        }
        /// <summary>
        /// 将字节数组代表的16进制字符窜表示
        /// 每个字节用空格分隔开，让字符窜看起来更有条理
        /// "00A066126F8893011520494E"
        /// format:"00 A0 66 12 6F 88 93 01 15 20 49 4E"
        /// </summary>
        public static string ByteToHex(byte[] comByte, int inIndex, int inCount)
        {
            if (comByte == null) return "";
            // Indexing starts at inIndex, so inIndex + inCount must not pass the end of the array,
            // or comByte[i] throws IndexOutOfRangeException.
            StringBuilder builder = new StringBuilder(comByte.Length * 5);
            // inCount is the number of bytes; index 2 with count 2 formats bytes 2 and 3.
            for (int i = inIndex; i < inIndex + inCount; i++)
                builder.Append(Convert.ToString(comByte[i], 16).PadLeft(2, '0').PadRight(3, ' '));
            // An inCount of 0 leaves the builder empty, and the result is "".
            if (builder.Length == 0)
                return "";
            return builder.ToString(0, builder.Length - 1).ToUpper();
        }

        /// <summary>
        /// 将一个用空格把每个字节分隔开的16机制字符窜还原为字节数组
        ///
        /// format:"00 A0 66 12 6F 88 93 01 15 20 49 4E"
        /// </summary>
        public static byte[] HexToByte(string stir)
        {
            // A maxLength of 0 means the result has exactly one byte per token.
            return HexToByte(stir, 0);
        }
        /// <summary>
        /// 将一个用空格把每个字节分隔开的16机制字符窜还原为字节数组
        ///
        /// format:"00 A0 66 12 6F 88 93 01 15 20 49 4E"
        /// </summary>
        public static byte[] HexToByte(string stir, int maxLength)
        {
            if (stir == null) return null;
            // RemoveEmptyEntries means repeated or leading spaces produce no empty tokens.
            String[] splits = stir.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int realLength = splits.Length;
            // A nonzero maxLength sets the array size. Extra tokens are dropped, and missing ones
            // leave trailing zero bytes. For example, "01 02" with maxLength 4 gives { 1, 2, 0, 0
            // }.
            if (maxLength != 0 && maxLength != realLength)
                realLength = maxLength;
            byte[] comBytes = new byte[realLength];
            int index = 0;
            foreach (String hex in splits)
            {
                if (index >= comBytes.Length)
                    break;
                // When a token fails to parse, TryParse writes 0 into that slot and index still
                // advances.
                byte.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out comBytes[index++]);
            }
            return comBytes;
        }
    }
}
