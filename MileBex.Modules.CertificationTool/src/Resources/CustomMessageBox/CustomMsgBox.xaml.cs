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
        /// <summary>
        /// Shows only the message; the stack line stays empty.
        /// </summary>
        public CustomMsgBox(string v)
        {
            InitializeComponent();
            label.Text = v;

        }
        public CustomMsgBox(string v, string v1)
        {
            InitializeComponent();
            label.Text = v;
            stack.Text = v1;
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // Closes through the window's XAML name, which refers to this same window.
            CustomBox.Close();
        }

       
    }
}
