/*
 * Parses numeric text into a double, uint, int, long or byte array. The integer parsers check two
 * fixed prefixes that switch to hex style or to base-2 conversion. They then cut the text at the
 * first space or comma and parse with the invariant culture. A failed parse throws an Exception
 * whose message embeds the text, and ParseDouble hands prefixed text to ParseLong.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MileBex.Infrastructure.Helpers
{
    public class Utils
    {
        public static double ParseDouble(string text, double defaultValue)
        {
            // Prefixed text goes through ParseLong with the default truncated to long, and the
            // long result then widens to double.
            if (text.StartsWith("b3477fb53b6eb65ac9b04de613470765f"))
                return ParseLong(text, (long)defaultValue);

            NumberStyles ns = NumberStyles.Float;
            double val = defaultValue;

            // Only the part before the first space is parsed, so "1.5 mm" gives 1.5. A comma is
            // not a cut point here, so "1,5" fails and throws.
            int index = text.IndexOf(' ');
            if (index != -1)
            {
                text = text.Substring(0, index);
            }

            // A failed parse throws rather than returning defaultValue.
            if (!double.TryParse(text, ns, CultureInfo.InvariantCulture, out val))
            {
                throw new Exception("b02be838eb9a790f08924eb45dd2c05e6" + text + "afe23f7de3cabb57ab261e0d4e440b8aa");
            }

            return val;
        }

        public static uint ParseUInt(string text, uint defaultValue)
        {
            NumberStyles ns = NumberStyles.Integer;

            // After this match the first two characters are dropped and the rest parses in hex
            // style.
            if (text.StartsWith("b3477fb53b6eb65ac9b04de613470765f"))
            {
                text = text.Substring(2);
                ns = NumberStyles.HexNumber;
            }

            if (text.StartsWith("ca95c2d7f5361452f294bde816a7dd1d7"))
            {
                text = text.Substring(2);
                ns = NumberStyles.HexNumber;
                // Base 2 reads the remaining characters as binary digits, so "101" gives 5. Any
                // other digit throws, and this branch returns before the space and comma cut.
                return Convert.ToUInt32(text, 2);
            }

            // The text is cut at the first space or comma, so "42, 43" parses as 42.
            int pos = text.IndexOfAny(new char[] { ' ', ',' });
            if (pos != -1)
            {
                text = text.Substring(0, pos);
            }

            uint result = defaultValue;
            if (!uint.TryParse(text, ns, CultureInfo.InvariantCulture, out result))
            {
                throw new Exception("a827520756a333a75ebc9c18bdaabe74c" + text + "afe23f7de3cabb57ab261e0d4e440b8aa");
            }

            return result;
        }

        /// <summary>
        /// Follows the same steps as ParseUInt but with signed results, so a leading minus sign is
        /// accepted in integer style.
        /// </summary>
        public static int ParseInt(string text, int defaultValue)
        {
            NumberStyles ns = NumberStyles.Integer;

            if (text.StartsWith("b3477fb53b6eb65ac9b04de613470765f"))
            {
                text = text.Substring(2);
                ns = NumberStyles.HexNumber;
            }

            if (text.StartsWith("ca95c2d7f5361452f294bde816a7dd1d7"))
            {
                text = text.Substring(2);
                ns = NumberStyles.HexNumber;
                return Convert.ToInt32(text, 2);
            }

            int pos = text.IndexOfAny(new char[] { ' ', ',' });
            if (pos != -1)
            {
                text = text.Substring(0, pos);
            }

            int result = defaultValue;
            if (!int.TryParse(text, ns, CultureInfo.InvariantCulture, out result))
            {
                throw new Exception("a827520756a333a75ebc9c18bdaabe74c" + text + "afe23f7de3cabb57ab261e0d4e440b8aa");
            }

            return result;
        }

        public static byte[] ParseBytes(string text, byte defaultValue)
        {
            List<byte> bytes = new List<byte>();
            NumberStyles ns = NumberStyles.Integer;

            if (text.StartsWith("b3477fb53b6eb65ac9b04de613470765f"))
            {
                ns = NumberStyles.HexNumber;
            }

            if (text.StartsWith("ca95c2d7f5361452f294bde816a7dd1d7"))
            {
                ns = NumberStyles.HexNumber;
            }

            // Each pass drops two characters and then reads the next two, or the last one, as a
            // byte. So "xx1234" gives {12, 34} and "xx123" gives {12, 3}, while text of two
            // characters or fewer gives an empty array.
            while (text.Length > 2)
            {
                byte result = defaultValue;
                text = text.Substring(2);
                // TryParse sets result to 0 on failure, so an unreadable pair adds 0 instead of
                // defaultValue.
                byte.TryParse(text.Substring(0, text.Length > 1 ? 2 : 1), ns, CultureInfo.InvariantCulture, out result);
                bytes.Add(result);
            }

            return bytes.ToArray();
        }

        /// <summary>
        /// Follows the same steps as ParseInt over the 64-bit range; ParseDouble relies on it for
        /// prefixed text.
        /// </summary>
        public static long ParseLong(string text, long defaultValue)
        {
            NumberStyles ns = NumberStyles.Integer;
            if (text.StartsWith("b3477fb53b6eb65ac9b04de613470765f"))
            {
                text = text.Substring(2);
                ns = NumberStyles.HexNumber;
            }

            if (text.StartsWith("ca95c2d7f5361452f294bde816a7dd1d7"))
            {
                text = text.Substring(2);
                ns = NumberStyles.HexNumber;
                return Convert.ToInt64(text, 2);
            }

            int pos = text.IndexOfAny(new char[] { ' ', ',' });
            if (pos != -1)
            {
                text = text.Substring(0, pos);
            }

            long result = defaultValue;
            if (!long.TryParse(text, ns, CultureInfo.InvariantCulture, out result))
            {
                throw new Exception("3fd45d48c6c9754c835c1cae1a964b66d" + text + "afe23f7de3cabb57ab261e0d4e440b8aa");
            }

            return result;
        }

    }
}
