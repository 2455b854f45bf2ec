using System.Collections.Generic;
using System.ComponentModel;
using MileBex.Modules.Kernel.Network;
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.Kernel.Services
{
    /// <summary>
    /// The node the user selected and its telegrams.
    /// </summary>
    public interface ISelectedNodeService : INotifyPropertyChanged
    {
        /// <summary>
        /// The selected node; setting it fills TelegramList and publishes NetworkNodeSelectedEvent.
        /// </summary>
        NetworkNode SelectedNode { get; set; }

        /// <summary>
        /// The selected node's telegrams, oldest first; null with no node selected.
        /// </summary>
        List<Telegram> TelegramList { get; }

        /// <summary>
        /// Held while TelegramList is read or changed.
        /// </summary>
        object TelegramListLock { get; }
    }
}
