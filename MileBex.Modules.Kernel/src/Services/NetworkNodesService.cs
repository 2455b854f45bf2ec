using System.Linq;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Network;
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.Kernel.Services
{
    /// <summary>
    /// Keeps a node per device ID: every telegram received or sent updates the node of its ID,
    /// created on first sight.
    /// </summary>
    public class NetworkNodesService : INetworkNodesService
    {
        private readonly NodesCollection nodes = new NodesCollection();

        public NetworkNodesService(IEventAggregator eventAggregator)
        {
            // The third argument keeps this service subscribed even when nothing else holds it.
            // Handlers run on the UI thread, so the nodes collection only changes there.
            eventAggregator.GetEvent<DolphinEventReceivedEvent>().Subscribe(UpdateNode, ThreadOption.UIThread, true);
            eventAggregator.GetEvent<DolphinEventSendEvent>().Subscribe(UpdateNode, ThreadOption.UIThread, true);
        }

        public NodesCollection GetNetworkNodes()
        {
            return nodes;
        }

        public NetworkNode GetNetworkNode(uint id)
        {
            return GetNetworkNode(id, false);
        }

        /// <summary>
        /// With create false, an unknown ID returns null.
        /// </summary>
        public NetworkNode GetNetworkNode(uint id, bool create)
        {
            NetworkNode node = nodes.FirstOrDefault(n => n.ID == id);
            if (node == null && create)
            {
                // The name defaults to the ID as eight hex digits, e.g. 0x1A2B gives "00001A2B".
                node = new NetworkNode(id, id.ToString("X8"));
                nodes.Add(node);
            }
            return node;
        }

        private void UpdateNode(DolphinEvent ev)
        {
            // Events that are not telegrams are ignored.
            Telegram telegram = ev as Telegram;
            if (telegram == null)
                return;

            // Keeps only the latest signal strength for the node.
            GetNetworkNode(telegram.ID, true).dBm = telegram.dBm;
        }
    }
}
