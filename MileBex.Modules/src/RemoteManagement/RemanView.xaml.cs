using System.Windows.Controls;
using MileBex.Modules.RemoteCommissioning.Services;

namespace MileBex.Modules.RemoteManagement
{
    /// <summary>
    /// The remote-management log: every message sent and received, decoded.
    /// </summary>
    public partial class RemanView : UserControl
    {
        public RemanView(IRecomLogService logService)
        {
            InitializeComponent();
            DataContext = logService.GetMessageLog();
        }
    }
}
