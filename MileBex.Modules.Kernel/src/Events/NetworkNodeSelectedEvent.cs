using Microsoft.Practices.Composite.Presentation.Events;
using MileBex.Modules.Kernel.Network;

namespace MileBex.Modules.Kernel.Events
{
    /// <summary>
    /// Published with the node the user selected.
    /// </summary>
    public class NetworkNodeSelectedEvent : CompositePresentationEvent<NetworkNode>
    {
    }
}
