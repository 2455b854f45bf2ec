using System.Windows;

namespace MileBex.Modules.CertificationTool.SimpleView
{
    /// <summary>
    /// The dialog for the tester's and the device's details, which chooses the run.
    /// </summary>
    public partial class TestDetailsView : Window
    {
        public TestDetailsView()
        {
            InitializeComponent();
        }
    }
}
