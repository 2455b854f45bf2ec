/*
 * Edits a byte sequence as hex text in a TextBox that types in overwrite mode, keeping the visible
 * Text in step with a private HexString that holds the bytes. Key presses, text input, pastes and
 * outside Text changes are routed into _HexString first, and Text, CaretIndex and ByteCount are
 * then rebuilt from it. _HandlingTextChange is raised around the control's own Text writes so
 * OnTextChanged does not feed them back through ChangeText. The byte count can change only while
 * IsLengthChangeEnabled is true and between MinByteCount and MaxByteCount, which OnLoaded
 * reconciles once the control is loaded.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Diagnostics;

namespace MileBex.Controls.HexEdit
{
    public class HexTextBox : TextBox
    {
        public static readonly DependencyProperty MaxByteCountProperty = DependencyProperty.Register("MaxByteCount", typeof(Int32), typeof(HexTextBox), new FrameworkPropertyMetadata(1024));
        public static readonly DependencyProperty MinByteCountProperty = DependencyProperty.Register("MinByteCount", typeof(Int32), typeof(HexTextBox), new FrameworkPropertyMetadata(0));
        public static readonly DependencyProperty ByteCountProperty = DependencyProperty.Register("ByteCount", typeof(Int32), typeof(HexTextBox));


        public static readonly DependencyProperty IsLengthChangeEnabledProperty = DependencyProperty.Register("IsLengthChangeEnabled", typeof(bool), typeof(HexTextBox), new FrameworkPropertyMetadata(false));

        private HexString _HexString = new HexString();
        /// <summary>
        /// True while this class writes Text itself, so OnTextChanged skips reconciliation for
        /// those writes.
        /// </summary>
        private bool _HandlingTextChange = false;
        private bool _stayInFocusUntilValid = true;
        /// <summary>
        /// Per-keystroke verdict written in OnPreviewTextInput and read in OnTextInput.
        /// </summary>
        private bool _NewTextIsOk = false;
        private bool _ignoreSpace = true;
        /// <summary>
        /// Uppercased character typed at the end of the text that should append a new byte; '\0'
        /// means no append is pending.
        /// </summary>
        private char _InputedExtendChar = '\0';
        /// <summary>
        /// Makes the Min/Max change handlers do nothing until OnLoaded clears it.
        /// </summary>
        private bool _IsSetupPhase = true;

        public HexTextBox()
        {
            // Install command handlers for cut and paste.
            DataObject.AddPastingHandler(this, PasteCommand);
            // Cut is disabled by a CanExecute handler that always answers false, so it never
            // removes selected text.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, null, CancelCommand));

            Loaded += new RoutedEventHandler(OnLoaded);
            _HexString = new HexString(this.Text, MinByteCount, MaxByteCount);
            ValueChangedHandlers.AddWhileLoaded(this, HexTextBox.ByteCountProperty, delegate(object sender, EventArgs e)
            {
                ChangeLength(ByteCount);
            });
            ValueChangedHandlers.AddWhileLoaded(this, HexTextBox.MinByteCountProperty, delegate(object sender, EventArgs e)
            {
                if (_IsSetupPhase) return;
                if (IsLengthChangeEnabled)
                {
                    _HexString.SetMin(MinByteCount);
                    // Raising the minimum drags ByteCount up with it, e.g. ByteCount 2 and a new
                    // minimum of 4 gives 4 bytes; the length check below covers the case where
                    // ByteCount was not reassigned.
                    if (MinByteCount > ByteCount) ByteCount = MinByteCount;
                    if (_HexString.Length != ByteCount) _HexString.Length = ByteCount;
                }
            });
            ValueChangedHandlers.AddWhileLoaded(this, HexTextBox.MaxByteCountProperty, delegate(object sender, EventArgs e)
            {
                if (_IsSetupPhase) return;
                if (IsLengthChangeEnabled)
                {
                    _HexString.SetMax(MaxByteCount);
                    // Lowering the maximum below ByteCount truncates to it, e.g. 8 bytes and a new
                    // maximum of 6 gives 6.
                    if (MaxByteCount < ByteCount) ByteCount = MaxByteCount;
                    if (_HexString.Length != ByteCount) _HexString.Length = ByteCount;
                }
            });
        }

        /// <summary>
        /// The Min/Max handlers check both _IsSetupPhase and IsLengthChangeEnabled, so the
        /// fixed-length branch enables length change briefly to pin both bounds to ByteCount, e.g.
        /// ByteCount 4 gives MinByteCount = MaxByteCount = 4, then disables it again.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SetOverwriteMode(true);
            _IsSetupPhase = false;
            if (!IsLengthChangeEnabled)
            {
                IsLengthChangeEnabled = true;
                MinByteCount = ByteCount;
                MaxByteCount = ByteCount;
                IsLengthChangeEnabled = false;
            }
            else
            {
                // The bounds are made consistent before ByteCount is clamped into them, e.g. Min
                // 2, Max 8, ByteCount 10 ends at 8.
                if (MinByteCount > MaxByteCount) MinByteCount = MaxByteCount;
                if (MinByteCount > ByteCount) ByteCount = MinByteCount;
                if (MaxByteCount < ByteCount) ByteCount = MaxByteCount;
                if (_HexString.MinLength != MinByteCount) _HexString.SetMin(MinByteCount);
                if (_HexString.MaxLength != MaxByteCount) _HexString.SetMax(MaxByteCount);
                if (_HexString.Length != ByteCount) _HexString.Length = ByteCount;
            }
        }

        private static void CancelCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            e.Handled = true;
        }

        /// <summary>
        /// Cancels every paste, so the TextBox never inserts clipboard data itself; string data is
        /// merged into the hex string at the caret, and Text, ByteCount and the caret are rebuilt
        /// from the result, with the caret at the index TryToPaste reports.
        /// </summary>
        private static void PasteCommand(Object sender, DataObjectPastingEventArgs e)
        {
            // Try to paste text into the hex string.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                HexTextBox hexTextBox = sender as HexTextBox;
                String pastedText = e.DataObject.GetData(typeof(String)) as String;
                HexString hexString = hexTextBox.ToHexString();
                int initialIndex = hexTextBox.CaretIndex;
                int newIndex = 0;
                hexString.TryToPaste(pastedText, hexTextBox.CaretIndex, out newIndex);
                hexTextBox.Text = hexString.ToString();
                hexTextBox.ByteCount = hexString.Length;
                hexTextBox.CaretIndex = newIndex;
                hexTextBox.SelectionStart = newIndex;
                e.CancelCommand();
            }
            else
            {
                e.CancelCommand();
            }
        }


        /// <summary>
        /// Insert is swallowed so the overwrite mode set in OnLoaded cannot be toggled off; Delete
        /// is swallowed, and Space is swallowed while IgnoreSpace is true.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Insert || e.Key == Key.Delete || (e.Key == Key.Space && _ignoreSpace))
            {
                e.Handled = true;
            }
            // A backspace at the end, or one character before it, drops the whole last byte rather
            // than a character, but only while the length may change and stays above MinByteCount;
            // the caret goes to Length * 3, e.g. 4 bytes left put it at index 12.
            if (e.Key == Key.Back && IsLengthChangeEnabled && ByteCount > MinByteCount)
            {
                _HandlingTextChange = true;
                int selectionIndex = this.CaretIndex;
                int textLength = Text.Length;
                if (textLength == selectionIndex || textLength - 1 == selectionIndex)
                {
                    _HexString.RemoveLast();
                    Text = _HexString.ToString();
                    ByteCount = _HexString.Length;
                    CaretIndex = _HexString.Length * 3;
                    e.Handled = true;
                }
                _HandlingTextChange = false;
            }
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Backspace elsewhere erases at the caret through the hex string, puts the caret back and
        /// marks the key handled so the TextBox does not delete a character itself.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                _HandlingTextChange = true;
                /*
                    At this point the backspace must either be handled by us and "eaten" or left to the input
                    system to delete a single character.
                    We're going to erase at this CaretIndex and then move back the caret to where it was.
                */
                int tempIndex = this.CaretIndex;
                _HexString.EraseAt(tempIndex);
                Text = _HexString.ToString();
                CaretIndex = tempIndex;
                e.Handled = true;
                _HandlingTextChange = false;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// The typed character is uppercased before it is checked, and the caret moves to the index
        /// GetNextEditableIndex gives. If the caret then sits at the end, ByteCount is below
        /// MaxByteCount and the length may change, the character is kept for OnTextInput to append
        /// as a new byte.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            _NewTextIsOk = false;
            _InputedExtendChar = '\0';
            if (e.Text.Length == 0)
            {
                _NewTextIsOk = false;
            }
            else if (e.Text.Length == 1)
            {
                _NewTextIsOk = HexString.IsValidInputChar(e.Text.ToUpper()[0]);
                this.CaretIndex = _HexString.GetNextEditableIndex(this.CaretIndex);
                if (CaretIndex == Text.Length
                    && ByteCount < MaxByteCount
                    && HexString.IsValidInputChar(e.Text.ToUpper()[0])
                    && IsLengthChangeEnabled)
                    _InputedExtendChar = e.Text.ToUpper()[0];
            }
            else
            {
                // Multi-character input leaves _NewTextIsOk false, so OnTextInput drops it.
                Debug.Assert(false, "HexTextBox received unhelded text!");
            }
            base.OnPreviewTextInput(e);
        }

        /// <summary>
        /// A pending append grows the hex string by one byte and writes the character into it; a
        /// valid character is applied by the TextBox and then reconciled by ChangeText; anything
        /// else is dropped by marking the input handled.
        /// </summary>
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            _HandlingTextChange = true;
            if ((_InputedExtendChar != (char)0)
                && IsLengthChangeEnabled
                && HexString.IsValidInputChar(_InputedExtendChar))
            {
                int selectionIndex = this.CaretIndex;
                base.OnTextInput(e);
                // The byte is added before SetAt writes the character at the editable index found
                // from the caret saved before base.OnTextInput changed Text; the caret then lands
                // on the last character.
                _HexString.Length = _HexString.Length + 1;
                int tempIndex = _HexString.GetNextEditableIndex(selectionIndex);
                _HexString.SetAt(tempIndex, _InputedExtendChar);
                Text = _HexString.ToString();
                CaretIndex = _HexString.ToString().Length - 1;
                ByteCount = _HexString.Length;
                _InputedExtendChar = (char)0;
            }
            else if (NewTextIsOk)
            {
                int selectionIndex = this.CaretIndex;
                base.OnTextInput(e);

                // The ChangeText method needs the undecorated CaretIndex - it's smart enough to move it for us.
                ChangeText(Text, selectionIndex);
            }
            else
                e.Handled = true;
            _HandlingTextChange = false;
        }

        /// <summary>
        /// Text set from outside, such as by code or a binding, goes through ChangeText.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!_HandlingTextChange)
                ChangeText(Text, CaretIndex);
        }

        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            if (StayInFocusUntilValid)
            {
                ChangeText(Text, CaretIndex);
            }
            base.OnPreviewLostKeyboardFocus(e);
        }

        //This is an ugly way of getting WPF TextBox to overwrite rather than insert
        private void SetOverwriteMode(bool val)
        {
            // Reads the TextBox's non-public editor object by reflection and sets its overtype
            // flag, so this depends on member names inside WPF.
            PropertyInfo textEditorProperty = typeof(TextBox).GetProperty("TextEditor", BindingFlags.Instance | BindingFlags.NonPublic);
            Object textEditor = textEditorProperty.GetValue(this, null);
            PropertyInfo overTypeModeProperty = textEditor.GetType().GetProperty("_OvertypeMode", BindingFlags.Instance | BindingFlags.NonPublic);
            overTypeModeProperty.SetValue(textEditor, val, null);
        }

        /// <summary>
        /// Returns early when neither the uppercased text nor the caret differs. Text the hex
        /// string accepts replaces its content and the caret is recomputed from CaretIndex,
        /// discarding currentIndex; rejected text is overwritten with the hex string's text and the
        /// caret set to currentIndex, so invalid typing is reverted.
        /// </summary>
        protected void ChangeText(string newText, int currentIndex)
        {
            newText = newText.ToUpper();
            if (newText == _HexString.ToString() && currentIndex == CaretIndex)
                return;
            if (_HexString.CanBeReplacedBy(newText))
            {
                _HexString.ReplaceBy(newText);
                bool move;
                currentIndex = _HexString.GetNextEditableIndex(CaretIndex, out move);
            }

            Text = _HexString.ToString();
            CaretIndex = currentIndex;
            ByteCount = _HexString.Length;

            return;
        }

        /// <summary>
        /// Resizes the hex string, rebuilds Text and moves the caret to the first editable index
        /// from its old position.
        /// </summary>
        protected void ChangeLength(int newLength)
        {
            int caretIndex = CaretIndex;
            _HexString.Length = newLength;
            Text = _HexString.ToString();
            CaretIndex = _HexString.GetNextEditableIndex(caretIndex);
            ByteCount = _HexString.Length;
            return;
        }

        public HexString ToHexString()
        {
            return _HexString;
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

        public bool IgnoreSpace
        {
            get
            {
                return _ignoreSpace;
            }
            set
            {
                _ignoreSpace = value;
            }
        }

        public int MaxByteCount
        {
            get
            {
                return (int)GetValue(MaxByteCountProperty);
            }
            set
            {
                SetValue(MaxByteCountProperty, value);
            }
        }

        public int MinByteCount
        {
            get
            {
                return (int)GetValue(MinByteCountProperty);
            }
            set
            {
                SetValue(MinByteCountProperty, value);
            }
        }

        /// <summary>
        /// The setter resizes the hex string first and stores the length it then reports, so the
        /// property can differ from the value assigned.
        /// </summary>
        public int ByteCount
        {
            get
            {
                return (int)GetValue(ByteCountProperty);
            }
            set
            {
                _HexString.Length = value;
                SetValue(ByteCountProperty, _HexString.Length);
            }
        }

        public bool IsLengthChangeEnabled
        {
            get
            {
                return (bool)GetValue(IsLengthChangeEnabledProperty);
            }
            set
            {
                SetValue(IsLengthChangeEnabledProperty, value);
            }
        }
    }
}
