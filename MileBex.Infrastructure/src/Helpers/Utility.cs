/*
 * Static parsers for numeric text written as decimal, "0x" hex or "0b" binary. For hex and decimal
 * input, parsing stops at the first space or comma so that trailing units or list items are
 * ignored. The unsigned parsers fall back to the default when parsing fails, while ParseInt,
 * ParseLong and ParseDouble throw. ParseBytes reads the text two characters at a time into a byte
 * array.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MileBex.Infrastructure.Helpers
{
    public class Utility
    {
        public static double ParseDouble(string text, double defaultValue)
        {
            // Hex text is handed to ParseLong and the result is widened to double, so "0x10" gives
            // 16.0. The default is truncated to long for that call.
            if (text.StartsWith("0x"))
            {
                return ParseLong(text, (long)defaultValue);
            }
            else
            {
                NumberStyles style = NumberStyles.Float;
                double value = defaultValue;
                // For decimal input only the first space ends the number: "3.5 V" parses as "3.5".
                // A comma is not a cut point here.
                int nextSpace = text.IndexOf(' ');

                if (nextSpace != -1)
                    text = text.Substring(0, nextSpace);

                // A parse failure throws here. defaultValue is only the initial value of the out
                // variable and is never returned.
                if (!double.TryParse(text, style, CultureInfo.InvariantCulture, out value))
                {
                    throw new Exception("Error parsing double '" + text + "'");
                }

                return value;
            }
        }
        public static UInt64 ParseUInt64(string text, UInt64 defaultValue)
        {
            NumberStyles style = NumberStyles.Integer;

            if (text.StartsWith("0x"))
            {
                text = text.Substring(2);
                style = NumberStyles.HexNumber;
            }
            else if (text.StartsWith("0b"))
            {
                text = text.Substring(2);
                style = NumberStyles.HexNumber;

                // Binary text returns at once without the space/comma cut. Convert.ToUInt64 with
                // base 2 throws FormatException on any character that is not 0 or 1.
                return Convert.ToUInt64(text, 2);
            }

            // Hex and decimal text is cut at the first space or comma, so "0x1F,2" parses "1F" and
            // gives 31.
            int nextSpace = text.IndexOfAny(new char[] { ' ', ',' });

            if (nextSpace != -1)
                text = text.Substring(0, nextSpace);

            UInt64 value = defaultValue;

            // When parsing fails, the default value is returned.
            if (!UInt64.TryParse(text, style, CultureInfo.InvariantCulture, out value))
                value = defaultValue;

            return value;
        }
        /// <summary>
        /// Follows the same rules as ParseUInt64, for 32-bit values: failure returns the default,
        /// and binary returns early.
        /// </summary>
        public static uint ParseUInt(string text, uint defaultValue)
        {
            NumberStyles style = NumberStyles.Integer;

            if (text.StartsWith("0x"))
            {
                text = text.Substring(2);
                style = NumberStyles.HexNumber;
            }
            else if (text.StartsWith("0b"))
            {
                text = text.Substring(2);
                style = NumberStyles.HexNumber;

                return Convert.ToUInt32(text, 2);
            }

            int nextSpace = text.IndexOfAny(new char[] { ' ', ',' });

            if (nextSpace != -1)
                text = text.Substring(0, nextSpace);

            uint value = defaultValue;

            if (!uint.TryParse(text, style, CultureInfo.InvariantCulture, out value))
                value = defaultValue;

            return value;
        }
        /// <summary>
        /// Same prefix handling as ParseUInt, but a failed parse throws instead of returning
        /// defaultValue.
        /// </summary>
        public static int ParseInt(string text, int defaultValue)
        {
            NumberStyles style = NumberStyles.Integer;

            if (text.StartsWith("0x"))
            {
                text = text.Substring(2);
                style = NumberStyles.HexNumber;
            }
            else if (text.StartsWith("0b"))
            {
                text = text.Substring(2);
                style = NumberStyles.HexNumber;

                return Convert.ToInt32(text, 2);
            }

            int nextSpace = text.IndexOfAny(new char[] { ' ', ',' });

            if (nextSpace != -1)
                text = text.Substring(0, nextSpace);

            int value = defaultValue;

            if (!int.TryParse(text, style, CultureInfo.InvariantCulture, out value))
                throw new Exception("Error parsing int '" + text + "'");

            return value;
        }
        /// <summary>
        /// Each pass of the loop drops two characters and then parses the next two. The first two
        /// characters, normally the "0x" prefix, are therefore never parsed. Odd-length text ends
        /// with a one-digit byte: "0xABC" gives { 0xAB, 0x0C }.
        /// </summary>
        public static byte[] ParseBytes(string text, byte defaultValue)
        {
            List<byte> bytes = new List<byte>();

            NumberStyles style = NumberStyles.Integer;

            if (text.StartsWith("0x"))
            {
                style = NumberStyles.HexNumber;
            }

            // (length + 5) / 8 rounds the bit count up to whole bytes, because the length includes
            // the two prefix characters. Doubling that gives the number of hex digits: 18
            // characters give "X4".
            if (text.StartsWith("0b"))
            {
                // Binary text is rewritten as hex text of whole bytes, so "0b0000101000011011"
                // gives { 0x0A, 0x1B }.
                text = "0x" + Convert.ToUInt64(text.Substring(2), 2).ToString("X" + (text.Length + 5) / 8 * 2);
                style = NumberStyles.HexNumber;
            }
            while (text.Length > 2)
            {
                byte value = defaultValue;
                text = text.Substring(2);

                // byte.TryParse sets value to 0 when a pair fails to parse, so that entry is 0.
                byte.TryParse(text.Substring(0, text.Length > 1 ? 2 : 1), style, CultureInfo.InvariantCulture, out value);

                bytes.Add(value);
            }
            return bytes.ToArray();
        }
        /// <summary>
        /// Cuts and prefixes are handled as in ParseInt, with 64-bit range. A failed parse throws,
        /// so defaultValue is never returned from this path.
        /// </summary>
        public static long ParseLong(string text, long defaultValue)
        {
            NumberStyles style = NumberStyles.Integer;

            if (text.StartsWith("0x"))
            {
                text = text.Substring(2);
                style = NumberStyles.HexNumber;
            }
            else if (text.StartsWith("0b"))
            {
                text = text.Substring(2);
                style = NumberStyles.HexNumber;

                return Convert.ToInt64(text, 2);
            }

            int nextSpace = text.IndexOfAny(new char[] { ' ', ',' });

            if (nextSpace != -1)
                text = text.Substring(0, nextSpace);

            long value = defaultValue;

            if (!long.TryParse(text, style, CultureInfo.InvariantCulture, out value))
                throw new Exception("Error parsing long '" + text + "'");

            return value;
        }
    }
}
