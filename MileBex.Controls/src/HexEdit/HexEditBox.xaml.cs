/*
 * Declares a WPF user control whose string Value and length settings are dependency properties, so
 * markup can bind or style them; the code-behind adds no editing logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace MileBex.Controls.HexEdit
{
    /// <summary>
    /// Interaction logic for HexEditBox.xaml
    /// </summary>
    public partial class HexEditBox : UserControl
    {

        /// <summary>
        /// Registered without metadata, so Value stays null until it is set or bound.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(HexEditBox));
        public static readonly DependencyProperty MinLengthProperty = DependencyProperty.Register("MinLength", typeof(int), typeof(HexEditBox), new FrameworkPropertyMetadata(0));
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(HexEditBox), new FrameworkPropertyMetadata(1024));
        public static readonly DependencyProperty IsLengthChangeEnabledProperty = DependencyProperty.Register("IsLengthChangeEnabled", typeof(bool), typeof(HexEditBox), new FrameworkPropertyMetadata(false));
        /// <summary>
        /// These wrappers only forward to GetValue and SetValue, and bindings and styles set the
        /// property directly, so logic added here would be skipped.
        /// </summary>
        public string Value { get { return (string)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public int MinLength { get { return (int)GetValue(MinLengthProperty); } set { SetValue(MinLengthProperty, value); } }
        public int MaxLength { get { return (int)GetValue(MaxLengthProperty); } set { SetValue(MaxLengthProperty, value); } }
        public bool IsLengthChangeEnabled { get { return (bool)GetValue(IsLengthChangeEnabledProperty); } set { SetValue(IsLengthChangeEnabledProperty, value); } }

        public HexEditBox()
        {
            // Loads this control's XAML, and named elements in it cannot be used until this runs.
            InitializeComponent();
        }
    }
}
