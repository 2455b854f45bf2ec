/*
 * Serializable holder that pairs two observable lists of GPChannel objects, one outbound and one
 * inbound.
 */
using System.Collections.ObjectModel;
using MileBex.Modules.Kernel.Protocol.GPChannel;

namespace MileBex.Modules.GPSend.GPViewer
{
    [System.Serializable]
    class TeachInChannel
    {
        public ObservableCollection<GPChannel> outbound;
        public ObservableCollection<GPChannel> inbound;
    }
}
