using MileBex.Modules.Kernel.Network;

namespace MileBex.Modules.Kernel.Services
{
    /// <summary>
    /// Keeps the nodes of the radio network, one per device ID seen.
    /// </summary>
    public interface INetworkNodesService
    {
        /// <summary>
        /// All known nodes.
        /// </summary>
        NodesCollection GetNetworkNodes();

        /// <summary>
        /// The node with the ID, or null when it is unknown.
        /// </summary>
        NetworkNode GetNetworkNode(uint id);

        /// <summary>
        /// The node with the ID; an unknown one is created when create is true, else null.
        /// </summary>
        NetworkNode GetNetworkNode(uint id, bool create);
    }
}
