using System.Collections.ObjectModel;

namespace MileBex.Modules.Kernel.Network
{
    /// <summary>
    /// A list of network nodes that tells its viewers when it changes.
    /// </summary>
    public class NodesCollection : ObservableCollection<NetworkNode>
    {
    }
}
