using System.Windows;
using System.Windows.Input;

namespace MileBex
{
    /// <summary>
    /// The main window: hosts the regions the modules show their views in.
    /// </summary>
    public partial class Shell : Window, IShellView
    {
        private ShellPresenter model;

        public Shell()
        {
            InitializeComponent();
        }

        public void ShowView()
        {
            Show();
        }

        public void SetModel(ShellPresenter model)
        {
            this.model = model;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            model.KeyPressed(e.Key.ToString());
        }
    }
}
