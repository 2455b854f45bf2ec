/*
 * A TextBox that accepts only text forming a valid 32-bit signed integer. OnPreviewTextInput
 * records its verdict on each input in NewTextIsOk, and OnTextInput lets the TextBox apply
 * accepted input, then restores the previous text and caret when the result no longer parses.
 * Pastes are checked against the text they would produce.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace MileBex.Controls.HexEdit
{
    public class IntegerBox : TextBox
    {
        private bool _stayInFocusUntilValid = true;
        private bool _NewTextIsOk = false;
        public IntegerBox() : base()
        {
            DataObject.AddPastingHandler(this, PasteCommand);
        }

        /// <summary>
        /// A paste does not pass the text-input events, so it is cancelled here unless the text
        /// with the pasted text in place of the selection is still a valid number.
        /// </summary>
        private void PasteCommand(Object sender, DataObjectPastingEventArgs e)
        {
            String pastedText = e.DataObject.GetData(typeof(String)) as String;
            if (pastedText == null || !IsValidNumber(Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, pastedText)))
                e.CancelCommand();
        }
        

        // The TextBox receives the user input
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Space and OemAttn are swallowed before the TextBox acts on them.
            if (e.Key == Key.OemAttn  || e.Key == Key.Space)
            {
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }



        /// <summary>
        /// A single character must be a digit, so a sign cannot be typed on its own; longer input
        /// must itself be a valid number.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (e.Text.Length == 1)
                _NewTextIsOk = Char.IsDigit(e.Text[0]);
            else
                _NewTextIsOk = IsValidNumber(e.Text);
            base.OnPreviewTextInput(e);
        }

        /// <summary>
        /// The old text is saved before base.OnTextInput edits it, e.g. "214748364" plus "8" gives
        /// "2147483648", which overflows and is restored.
        /// </summary>
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            int selectionIndex = this.CaretIndex;
            string oldText = this.Text;
            if (NewTextIsOk)
            {
                base.OnTextInput(e);
                if (!IsValidNumber(Text))
                {
                    Text = oldText;
                    CaretIndex = selectionIndex;
                }

            }
            else
                e.Handled = true;
        }



        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            if (StayInFocusUntilValid)
            {
            }
            base.OnPreviewLostKeyboardFocus(e);
        }

        /// <summary>
        /// The pattern lets through "" and a lone sign, but those fail in StrToInt, so only strings
        /// Convert.ToInt32 parses count as valid.
        /// </summary>
        protected bool IsValidNumber(string text)
        {
            Regex numberPattern = new Regex("^[-+]?\\d*$");
            if (numberPattern.IsMatch(text))
            {
                int val;
                return StrToInt(text, out val);
            }
            else
                return false;
        }

        /// <summary>
        /// Both format and overflow failures return false, with numVal left at 0.
        /// </summary>
        protected bool StrToInt(String text, out int numVal)
        {
            numVal = 0;
            bool retVal = true;
            try
            {
                numVal = System.Convert.ToInt32(text);
            }
            catch (FormatException)
            {
                retVal = false;
            }
            catch (OverflowException)
            {
                retVal = false;
            }
            finally
            {
                if (retVal && (numVal < Int32.MaxValue && numVal > Int32.MinValue))
                    retVal = true;
            }
            return retVal;
        }

        public bool StayInFocusUntilValid
        {
            get
            {
                return _stayInFocusUntilValid;
            }
            set
            {
                _stayInFocusUntilValid = value;
            }
        }

        public bool NewTextIsOk
        {
            get
            {
                return _NewTextIsOk;
            }
            set
            {
                _NewTextIsOk = value;
            }
        }
    }
}
