using System.Windows.Controls;

namespace MileBex.Modules.CertificationTool.SimpleView
{
    /// <summary>
    /// The certification tool's page: its commands and the loaded file's test tree with each status.
    /// </summary>
    public partial class CertificationView : UserControl, ICertificationView
    {
        public CertificationView()
        {
            InitializeComponent();
        }

        public void SetModel(ICertificationPresentationModel model)
        {
            DataContext = model;
        }
    }
}
