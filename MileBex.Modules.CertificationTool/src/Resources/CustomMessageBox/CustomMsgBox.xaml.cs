/*
 * Code-behind for a dialog window that shows a message and, optionally, a second text in its stack
 * element; its button closes the window.
 */
using MileBex.Modules.CertificationTool.SimpleView;
using System.Windows;
using System.Windows.Controls;
using TextBlock = System.Windows.Controls.TextBlock;

namespace MileBex.Modules.CertificationTool.Resources.CustomMessageBox
{
    /// <summary>
    /// Interaction logic for CustomMsgBox.xaml
    /// </summary>
    public partial class CustomMsgBox : Window
    {
        public CustomMsgBox(string message)
        {
            InitializeComponent();
            label.Text = message;

        }
        /// <summary>
        /// InitializeComponent must run before the named elements label and stack are set, since it
        /// creates them.
        /// </summary>
        public CustomMsgBox(string message, string stackText)
        {
            InitializeComponent();
            label.Text = message;
            stack.Text = stackText;
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            CustomBox.Close();
        }

       
    }
}
