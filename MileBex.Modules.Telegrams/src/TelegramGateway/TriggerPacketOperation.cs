/*
 * Waits, across repeated Execute calls, for a received ESP3 packet equal to PacketToTrigger.
 * Execute subscribes OnEventReceived to DolphinEventReceivedEvent when no token is held and
 * returns false. A match sets a flag and unsubscribes, and the next Execute returns true once and
 * clears the flag. Stop cancels a pending wait.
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
    public class TriggerPacketOperation : Operation
    {
        bool _telegramOk = false;
        PacketESP3 _packetToTrigger;

        public TriggerPacketOperation()
        {
        }

        public PacketESP3 PacketToTrigger
        {
            get { return _packetToTrigger; }
            set { _packetToTrigger = value; }
        }

        /// <summary>
        /// Type, Length and the first Length data bytes must be equal. The optional data only has
        /// to start with the template's bytes, so expected 01 02 matches received 01 02 FF but not
        /// 01.
        /// </summary>
        private void OnEventReceived(DolphinEvent dEvent)
        {
            var p = dEvent as PacketESP3;
            if (p == null)
                return;

            if (p.Type != PacketToTrigger.Type)
                return;

            if (p.Length != PacketToTrigger.Length)
                return;

            for (int i = 0; i < p.Length; i++)
                if (p.Data[i] != PacketToTrigger.Data[i])
                    return;

            if (p.OptionalData.Length < PacketToTrigger.OptionalData.Length)
                return;

            for (int i = 0; i < PacketToTrigger.OptionalData.Length; i++)
                if (p.OptionalData[i] != PacketToTrigger.OptionalData[i])
                    return;

            _telegramOk = true;
            // Dropping the subscription stops further packets from being checked until Execute
            // reports this match and subscribes again.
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
            TriggerPacketOperation newObj = (TriggerPacketOperation)base.Clone();
            // PacketToTrigger must be non-null when cloning; the copy gets the packet's own Clone
            // instead of the shared reference.
            newObj.PacketToTrigger = (PacketESP3)PacketToTrigger.Clone();
            return newObj;
        }
    }
}
