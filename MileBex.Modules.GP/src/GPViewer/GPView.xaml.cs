using System.Windows.Controls;

namespace MileBex.Modules.GP.GPViewer
{
    /// <summary>
    /// Shows the selected node's generic profile: the teach-in message with the commands that set
    /// and clear the profile, its header and its channel items.
    /// </summary>
    public partial class GPView : UserControl, IGPView
    {
        public GPView()
        {
            InitializeComponent();
        }

        public void SetModel(IGPViewPresentationModel model)
        {
            DataContext = model;
        }
    }
}
