/*
 * Waits, across repeated Execute calls, for any received telegram whose Choice and ID equal those
 * of TelegramToTrigger, with no check of packet type or address mode. Execute subscribes to
 * DolphinEventReceivedEvent when it holds no token and returns false. On a match, the handler sets
 * a flag and unsubscribes, and the next Execute returns true once and clears the flag.
 */
using System;
using Microsoft.Practices.Composite.Events;
using MileBex.Modules.Telegrams.Models;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Operations;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Infrastructure;

namespace MileBex.Modules.Telegrams.TelegramGateway
{
    [Serializable]
    public class TriggerTelegramOperation : Operation
    {
        /// <summary>
        /// Kept true until Execute reports it, so a match between two polls is not lost.
        /// </summary>
        bool _telegramOk = false;
        Telegram _telegramToTrigger;

        public TriggerTelegramOperation()
        {
        }

        public Telegram TelegramToTrigger
        {
            get { return _telegramToTrigger; }
            set { _telegramToTrigger = value; }
        }

        private void OnEventReceived(DolphinEvent ev)
        {
            Telegram tel = ev as Telegram;
            if (tel == null)
                return;

            if (tel.Choice != TelegramToTrigger.Choice)
                return;

            if (tel.ID != TelegramToTrigger.ID)
                return;

            _telegramOk = true;
            eventAggregator.GetEvent<DolphinEventReceivedEvent>().Unsubscribe(eventReceivedToken);
            eventReceivedToken = null;
        }

        public override bool Execute()
        {
            if (_telegramOk)
            {
                _telegramOk = false;
                return true;
            }
            // The token check keeps repeated polling from subscribing the handler twice.
            if (eventReceivedToken == null)
                eventReceivedToken = eventAggregator.GetEvent<DolphinEventReceivedEvent>().Subscribe(OnEventReceived);
            return false;            
        }

        public override void Stop()
        {
            if (eventReceivedToken != null)
            {
                eventAggregator.GetEvent<DolphinEventReceivedEvent>().Unsubscribe(eventReceivedToken);
                eventReceivedToken = null;
            }
        }

        public override object Clone()
        {
            TriggerTelegramOperation newObj = (TriggerTelegramOperation)base.Clone();
            // TelegramToTrigger must be non-null here; the copy gets the telegram's own Clone, not
            // the same reference.
            newObj.TelegramToTrigger = (Telegram)TelegramToTrigger.Clone();
            return newObj;
        }
    }
}
