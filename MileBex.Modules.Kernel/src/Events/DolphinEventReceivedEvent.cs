using Microsoft.Practices.Composite.Presentation.Events;
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.Kernel.Events
{
    /// <summary>
    /// Published for every packet the active connection receives from the gateway.
    /// </summary>
    public class DolphinEventReceivedEvent : CompositePresentationEvent<DolphinEvent>
    {
    }

    /// <summary>
    /// Published for every event the communication service sends to the gateway.
    /// </summary>
    public class DolphinEventSendEvent : CompositePresentationEvent<DolphinEvent>
    {
    }
}
