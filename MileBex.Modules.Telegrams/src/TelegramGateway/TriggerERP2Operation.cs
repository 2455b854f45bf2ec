/*
 * Waits, across repeated Execute calls, for a received radio telegram that matches a stored ERP2
 * telegram. An Execute call with no match yet subscribes OnEventReceived to
 * DolphinEventReceivedEvent and returns false. A matching telegram sets a flag and drops the
 * subscription, and the next Execute then returns true once and clears the flag. Stop cancels a
 * pending wait.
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
    public class TriggerERP2Operation : Operation
    {
        /// <summary>
        /// Set by the event handler and read by Execute; it stays true until Execute reports it, so
        /// a match that arrives between two polls is not lost.
        /// </summary>
        bool _telegramOk = false;
        TelegramERP2 _telegramToTrigger;

        public TriggerERP2Operation()
        {
        }

        public TelegramERP2 TelegramToTrigger
        {
            get { return _telegramToTrigger; }
            set { _telegramToTrigger = value; }
        }

        /// <summary>
        /// A telegram matches when its packet is of RadioERP2 type, its Choice equals the
        /// template's, and its addresses agree in the way the template's AddressCtrl selects; any
        /// other address mode never matches.
        /// </summary>
        private void OnEventReceived(DolphinEvent ev)
        {
            Telegram tel = ev as Telegram;
            if (tel == null)
                return;
            PacketESP3 pack = tel.DataPacket as PacketESP3;
            if (pack == null || pack.Type != (byte)PacketType.RadioERP2) //only process RADIO_ERP2 packets
                return;

            if (tel.Choice != TelegramToTrigger.Choice)
                return;

            switch (TelegramToTrigger.AddressCtrl)
            {
                case Models.AddressCtrlEnum.SrcID24:
                    {
                        // Only the low 24 bits count: 0x01A2B3C4 and 0x00A2B3C4 both reduce to
                        // 0xA2B3C4 and match.
                        uint receivedID = tel.ID & 0x00FFFFFF;
                        uint wantedID = TelegramToTrigger.ID & 0x00FFFFFF;
                        if (receivedID != wantedID)
                            return;
                    }
                    break;

                // Source and destination must both be equal; a match on only one of them is
                // rejected.
                case Models.AddressCtrlEnum.SrcID32_Dst32:
                    {
                        uint receivedSrcID = tel.ID & 0xFFFFFFFF;
                        uint wantedSrcID = TelegramToTrigger.ID & 0xFFFFFFFF;
                        if (receivedSrcID != wantedSrcID)
                            return;
                        uint receivedDstID = tel.DestinationID;
                        uint wantedDstID = TelegramToTrigger.DestinationID;
                        if(receivedDstID != wantedDstID)
                            return;
                    }
                    break;

                case Models.AddressCtrlEnum.SrcID32:
                    {
                        uint receivedSrcID = tel.ID & 0xFFFFFFFF;
                        uint wantedSrcID = TelegramToTrigger.ID & 0xFFFFFFFF;
                        if (receivedSrcID != wantedSrcID)
                            return;
                    }
                    break;

                case Models.AddressCtrlEnum.SrcID48:
                    {
                        uint receivedSrcID = tel.ID;
                        uint wantedSrcID = TelegramToTrigger.ID;
                        if( receivedSrcID != wantedSrcID)
                            return;
                    }
                    break;

                default:
                    return;
            }
            _telegramOk = true;
            // Unsubscribing on the first match makes later telegrams go unchecked until Execute
            // reports this one and subscribes again.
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
            // The token check keeps repeated polling from adding a second subscription.
            if(eventReceivedToken == null)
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
            TriggerERP2Operation newObj = (TriggerERP2Operation)base.Clone();
            // TelegramToTrigger must be non-null here; the copy gets the target's own Clone rather
            // than the same reference.
            newObj.TelegramToTrigger = (TelegramERP2)TelegramToTrigger.Clone();
            return newObj;
        }
    }
}
