using System;
using System.Text;

namespace MileBex.Controls.HexEdit
{
    /// <summary>
    /// The bytes a HexTextBox edits, shown as upper-case digit pairs split by one space ("0A 1B");
    /// text index i is digit (i / 3) * 2 + i % 3, and every third index is a separator. The byte
    /// count stays between MinLength and MaxLength.
    /// </summary>
    public class HexString
    {
        private readonly StringBuilder _digits = new StringBuilder();
        private int _minLength;
        private int _maxLength;

        public HexString() : this(string.Empty, 0, 1024)
        {
        }

        public HexString(string text, int minLength, int maxLength)
        {
            _minLength = minLength;
            _maxLength = maxLength;
            // Hex text of any length is taken and then fitted into the limits.
            string digits = DigitsOf(text);
            if (digits != null && digits.Length % 2 == 0)
                _digits.Append(digits);
            Length = Length;
        }

        public int MinLength
        {
            get { return _minLength; }
        }

        public int MaxLength
        {
            get { return _maxLength; }
        }

        /// <summary>
        /// Number of bytes; a new length is clamped into MinLength..MaxLength, bytes added are 00
        /// and bytes removed go from the end.
        /// </summary>
        public int Length
        {
            get { return _digits.Length / 2; }
            set
            {
                int length = Math.Max(_minLength, Math.Min(_maxLength, value));
                if (length < Length)
                    _digits.Length = length * 2;
                else
                    _digits.Append('0', (length - Length) * 2);
            }
        }

        public void SetMin(int minLength)
        {
            _minLength = minLength;
            Length = Length;
        }

        public void SetMax(int maxLength)
        {
            _maxLength = maxLength;
            Length = Length;
        }

        public static bool IsValidInputChar(char c)
        {
            return (c >= '0' && c <= '9') || (c >= 'A' && c <= 'F');
        }

        /// <summary>
        /// Gives index if it is on a digit, the next digit if it is on a separator, and the text's
        /// end (where typing appends a byte) if it is past the last digit.
        /// </summary>
        public int GetNextEditableIndex(int index)
        {
            bool move;
            return GetNextEditableIndex(index, out move);
        }

        public int GetNextEditableIndex(int index, out bool move)
        {
            int next = Math.Min(Math.Max(index, 0), TextLength);
            if (next < TextLength && next % 3 == 2)
                next++;
            move = next != index;
            return next;
        }

        /// <summary>
        /// Writes c over the digit at the text index; a separator or the end is left alone.
        /// </summary>
        public void SetAt(int index, char c)
        {
            if (index >= 0 && index < TextLength && index % 3 != 2)
                _digits[index / 3 * 2 + index % 3] = char.ToUpper(c);
        }

        /// <summary>
        /// Backspace at the caret: the digit left of index (skipping a separator) becomes 0, the
        /// length stays.
        /// </summary>
        public void EraseAt(int index)
        {
            int digit = Math.Min(index, TextLength) - 1;
            if (digit >= 0 && digit % 3 == 2)
                digit--;
            SetAt(digit, '0');
        }

        public void RemoveLast()
        {
            Length = Length - 1;
        }

        /// <summary>
        /// Text is accepted when, spaces left out, it is whole digit pairs whose count lies in
        /// MinLength..MaxLength.
        /// </summary>
        public bool CanBeReplacedBy(string text)
        {
            string digits = DigitsOf(text);
            return digits != null && digits.Length % 2 == 0 && digits.Length / 2 >= _minLength && digits.Length / 2 <= _maxLength;
        }

        public void ReplaceBy(string text)
        {
            _digits.Clear();
            _digits.Append(DigitsOf(text));
        }

        /// <summary>
        /// Types the pasted digits over the string from index on, appending bytes at the end while
        /// MaxLength allows; digits past that are dropped. Text with anything but hex digits and
        /// spaces changes nothing. newIndex is the editable index after the last digit written.
        /// </summary>
        public bool TryToPaste(string text, int index, out int newIndex)
        {
            newIndex = index;
            string digits = DigitsOf(text);
            if (string.IsNullOrEmpty(digits))
                return false;
            int position = GetNextEditableIndex(index);
            foreach (char c in digits)
            {
                if (position == TextLength)
                {
                    if (Length >= _maxLength)
                        break;
                    Length = Length + 1;
                    position = GetNextEditableIndex(position);
                }
                SetAt(position, c);
                position = GetNextEditableIndex(position + 1);
            }
            newIndex = position;
            return true;
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < _digits.Length; i += 2)
            {
                if (i > 0)
                    text.Append(' ');
                text.Append(_digits[i]).Append(_digits[i + 1]);
            }
            return text.ToString();
        }

        private int TextLength
        {
            get { return Length == 0 ? 0 : Length * 3 - 1; }
        }

        /// <summary>
        /// The upper-case digits of text without its whitespace, or null if anything else is in it.
        /// </summary>
        private static string DigitsOf(string text)
        {
            StringBuilder digits = new StringBuilder();
            foreach (char c in (text ?? string.Empty).ToUpper())
            {
                if (IsValidInputChar(c))
                    digits.Append(c);
                else if (!char.IsWhiteSpace(c))
                    return null;
            }
            return digits.ToString();
        }
    }
}
