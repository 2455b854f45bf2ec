using MileBex.Modules.Kernel.Services;

namespace MileBex.Modules.Kernel.Network
{
    /// <summary>
    /// Lists the network's nodes; choosing one makes it the selected node.
    /// </summary>
    public partial class NodeListView
    {
        public NodeListView(INetworkNodesService nodesService, ISelectedNodeService selectedNodeService)
        {
            InitializeComponent();
            nodeList.ItemsSource = nodesService.GetNetworkNodes();
            DataContext = selectedNodeService;
        }
    }
}
