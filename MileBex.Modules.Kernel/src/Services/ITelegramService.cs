using System.Collections.ObjectModel;
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.Kernel.Services
{
    /// <summary>
    /// The log of the events received from and sent to the gateway.
    /// </summary>
    public interface ITelegramService
    {
        /// <summary>
        /// The most events a log keeps; past it the oldest is dropped.
        /// </summary>
        int MaximalEventCount { get; }

        /// <summary>
        /// The logged events, oldest first.
        /// </summary>
        ObservableCollection<DolphinEvent> GetEventLog();
    }
}
