using System.Collections.ObjectModel;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.Kernel.Services
{
    /// <summary>
    /// Logs every event received or sent, keeping the newest MaximalEventCount.
    /// </summary>
    public class TelegramService : ITelegramService
    {
        private readonly ObservableCollection<DolphinEvent> eventList = new ObservableCollection<DolphinEvent>();

        public TelegramService(IEventAggregator eventAggregator)
        {
            // Handled on the UI thread, so the collection's change notifications reach bound views
            // there.
            eventAggregator.GetEvent<DolphinEventReceivedEvent>().Subscribe(AddEvent, ThreadOption.UIThread, true);
            eventAggregator.GetEvent<DolphinEventSendEvent>().Subscribe(AddEvent, ThreadOption.UIThread, true);
        }

        public int MaximalEventCount
        {
            get { return 1000; }
        }

        public ObservableCollection<DolphinEvent> GetEventLog()
        {
            return eventList;
        }

        private void AddEvent(DolphinEvent ev)
        {
            // When the log is full the oldest entry goes first, so the count never exceeds 1000.
            // The 1001st event removes index 0.
            if (eventList.Count >= MaximalEventCount)
                eventList.RemoveAt(0);

            eventList.Add(ev);
        }
    }
}
