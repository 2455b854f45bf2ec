using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Network;
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.Kernel.Services
{
    /// <summary>
    /// Keeps the selected node and its telegrams: those in the log when it is selected and those
    /// received or sent after.
    /// </summary>
    public class SelectedNodeService : ISelectedNodeService
    {
        private readonly IEventAggregator eventAggregator;
        private readonly ITelegramService telegramService;
        private readonly object telegramListLock = new object();
        private NetworkNode selectedNode;
        private List<Telegram> telegramList;

        public event PropertyChangedEventHandler PropertyChanged;

        public SelectedNodeService(IEventAggregator eventAggregator, ITelegramService telegramService)
        {
            this.eventAggregator = eventAggregator;
            this.telegramService = telegramService;
            // Both received and sent telegrams are added, on the UI thread.
            eventAggregator.GetEvent<DolphinEventReceivedEvent>().Subscribe(AddTelegram, ThreadOption.UIThread, true);
            eventAggregator.GetEvent<DolphinEventSendEvent>().Subscribe(AddTelegram, ThreadOption.UIThread, true);
        }

        public NetworkNode SelectedNode
        {
            get { return selectedNode; }
            set
            {
                selectedNode = value;
                lock (telegramListLock)
                {
                    // The list is rebuilt from the event log under the lock, and is null while
                    // nothing is selected. Readers enumerating it should hold TelegramListLock.
                    telegramList = value == null ? null : telegramService.GetEventLog().OfType<Telegram>().Where(t => t.ID == value.ID).ToList();
                }
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    // Only TelegramList is announced, not SelectedNode.
                    handler(this, new PropertyChangedEventArgs("TelegramList"));
                }
                // Published after the list is rebuilt, so subscribers already see the new node's
                // telegrams.
                eventAggregator.GetEvent<NetworkNodeSelectedEvent>().Publish(value);
            }
        }

        public List<Telegram> TelegramList
        {
            get { return telegramList; }
        }

        public object TelegramListLock
        {
            get { return telegramListLock; }
        }

        private void AddTelegram(DolphinEvent ev)
        {
            Telegram telegram = ev as Telegram;
            lock (telegramListLock)
            {
                // telegramList is non-null only while a node is selected, so selectedNode is set
                // whenever this check reaches it.
                if (telegram != null && telegramList != null && telegram.ID == selectedNode.ID)
                    telegramList.Add(telegram);
            }
        }
    }
}
