using System.Windows;

namespace MileBex.Modules.CertificationTool.SimpleView
{
    /// <summary>
    /// The dialog that picks the device to test from the network's nodes or by its ID.
    /// </summary>
    public partial class SelectDeviceView : Window
    {
        public SelectDeviceView()
        {
            InitializeComponent();
        }
    }
}
