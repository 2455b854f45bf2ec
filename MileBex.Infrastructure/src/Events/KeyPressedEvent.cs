using Microsoft.Practices.Composite.Presentation.Events;

namespace MileBex.Infrastructure.Events
{
    /// <summary>
    /// Define the event type
    /// </summary>
    public class KeyPressedEvent : CompositePresentationEvent<string>
    {

    }
}
