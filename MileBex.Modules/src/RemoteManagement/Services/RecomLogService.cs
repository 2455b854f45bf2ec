/*
 * Keeps a bounded, observable log of remote management messages, both received and sent, and fills
 * in a readable decoding for each one. The constructor subscribes two handlers on the UI thread.
 * Each handler decodes the message text through AddMessage, drops the oldest entry once the log
 * holds MaximalEventCount items, and appends the message. For received messages the sender's
 * RecomInfo is passed along, so a query function answer also refreshes that node's function list.
 */
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Kernel.Services;
using MileBex.Modules.RemoteCommissioning.Models;
using MileBex.Modules.RemoteCommissioning.Services;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using MileBex.Modules.Kernel.Network;
using MileBex.Customization;

namespace MileBex.Modules.RemoteManagement.Services
{
    public class RecomLogService : IRecomLogService
    {
        private readonly IEventAggregator eventAggregator;
        private readonly INetworkNodesService nodeService;
        private readonly ITelegramService telegramService;

        #region Public Methods
        /// <summary>
        /// Initializes a new instance of the <see cref="RecomLogService"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="nodeService">The network nodes service.</param>
        /// <param name="telegramService">The telegram service.</param>
        public RecomLogService(IEventAggregator eventAggregator, INetworkNodesService nodeService, ITelegramService telegramService)
        {
            // The subscriptions below run both handlers on the UI thread, so the log is only
            // changed on that thread, and they pass true to keep a strong reference to this
            // service's handlers.
            this.eventAggregator = eventAggregator;
            this.nodeService = nodeService;
            this.telegramService = telegramService;

            // subscribe the communication events
            eventAggregator.GetEvent<DolphinEventReceivedEvent>().Subscribe(DolphinEventReceived, ThreadOption.UIThread, true);

            // subscribe the telegram events
            eventAggregator.GetEvent<DolphinEventSendEvent>().Subscribe(DolphinEventSend, ThreadOption.UIThread, true);

            // The log is created only here and never replaced, so GetMessageLog always returns
            // this same instance.
            eventList = new System.Collections.ObjectModel.ObservableCollection<RemanMessage>();
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Processes the Dolphin Event
        /// </summary>
        /// <param name="ev">The Dolphin Event of an RCOMM incomming telegram</param>
        private void DolphinEventReceived(DolphinEvent ev)
        {
            // Only RemanMessage events are logged; other DolphinEvent types are ignored.
            RemanMessage rm = ev as RemanMessage;
            if (rm != null)
            {
                // The returned node's RecomInfo is what a query function answer updates during
                // decoding.
                NetworkNode node = nodeService.GetNetworkNode(rm.SourceID, true);
                RecomInfo recomInfo = node.GetRecomInfo();
                DecodeRemanMessage(rm, recomInfo);

                // Trimming before adding keeps the count at MaximalEventCount at most: with a
                // limit of 3 and 3 entries, the first entry is removed and the new one becomes the
                // third.
                if (eventList.Count >= telegramService.MaximalEventCount)
                    eventList.RemoveAt(0);

                eventList.Add(rm);
            }
        }

        /// <summary>
        /// Processes the Dolphin Event
        /// </summary>
        /// <param name="ev">The Dolphin Event of an RCOMM outgoing telegram.</param>
        private void DolphinEventSend(DolphinEvent ev)
        {
            RemanMessage rm = ev as RemanMessage;
            if (rm != null)
            {
                // Sent messages carry no node context, so decoding them only produces text and
                // never touches a function list.
                DecodeRemanMessage(rm, null);

                if (eventList.Count >= telegramService.MaximalEventCount)
                    eventList.RemoveAt(0);

                eventList.Add(rm);
            }
        }
        #endregion Event Handler

        #region Interpreter

        /// <summary>
        /// Rebuilds DecodedMessage from the function code and data bytes, starting from the empty
        /// string set below, with AddMessage joining lines by newlines. Codes with 0x600 added are
        /// the answers to the matching request codes. Any exception, such as an index past the end
        /// of a short data array, is swallowed, leaving whatever lines were already added.
        /// </summary>
        private void DecodeRemanMessage(RemanMessage rm, RecomInfo recomInfo)
        {
            byte[] data = rm.Data;

            rm.DecodedMessage = "";

            try
            {
                switch (rm.FunctionCode)
                {
                    case 0x01: // unlock
                        // The four data bytes form a big-endian code, e.g. bytes 12 34 56 78 print
                        // 12345678.
                        rm.AddMessage(string.Format("UNLOCK: SecurityCode={0:X8} ", (data[0] << 24) | data[1] << 16 | data[2] << 8 | data[3]));
                        break;
                    case 0x02: // lock
                        rm.AddMessage(string.Format("LOCK: SecurityCode={0:X8} ", (data[0] << 24) | data[1] << 16 | data[2] << 8 | data[3]));
                        break;
                    case 0x03: // code set
                        rm.AddMessage(string.Format("SET CODE: SecurityCode={0:X8} ", (data[0] << 24) | data[1] << 16 | data[2] << 8 | data[3]));
                        break;
                    case 0x04: // qeury ID
                        int rorg = data[0];
                        // The EEP is packed across three bytes: RORG is byte 0, Func is the top
                        // six bits of byte 1, and Type is the low two bits of byte 1 followed by
                        // the top five bits of byte 2, e.g. bytes 08 28 give Func 0x2 and Type
                        // 0x5.
                        int func = (data[1] >> 2) & 0x3F;
                        int type = ((data[1] << 5) | (data[2] >> 3)) & 0x7F;
                        rm.AddMessage(string.Format("QUERY ID: EEP: RORG=0x{0:X}, Func=0x{1:X}, Type=0x{2:X}", rorg, func, type));
                        break;
                    case 0x604: // qeury ID answer
                        rorg = data[0];
                        func = (data[1] >> 2) & 0x3F;
                        type = ((data[1] << 5) | (data[2] >> 3)) & 0x7F;
                        rm.AddMessage(string.Format("QUERY ID ANSWER: EEP: RORG=0x{0:X}, Func=0x{1:X}, Type=0x{2:X}", rorg, func, type));
                        break;
                    case 0x05: // action
                        rm.AddMessage(string.Format("ACTION"));
                        break;
                    case 0x06: // ping
                        rm.AddMessage(string.Format("PING"));
                        break;
                    case 0x606: // ping
                        rorg = data[0];
                        func = (data[1] >> 2) & 0x3F;
                        type = ((data[1] << 5) | (data[2] >> 3)) & 0x7F;
                        // The RSSI byte is shown negated, e.g. 0x4B prints -75 dBm.
                        int rssi = data[3];
                        rm.AddMessage("PING ANSWER:");
                        rm.AddMessage(string.Format("  EEP: RORG=0x{0:X}, Func=0x{1:X}, Type=0x{2:X}", rorg, func, type));
                        rm.AddMessage(string.Format("  RSSI: {0} dBm", -rssi));
                        break;
                    case 0x804: // query config area answer
                        break;
                    case 0x08: // query status
                        rm.AddMessage(string.Format("QUERY STATUS"));
                        break;
                    case 0x608: // query status answer
                        // Code set keeps the top bit in place, so it prints 128 or 0. Sequence is
                        // the low two bits of byte 0, and the last function is twelve bits from
                        // the low nibble of byte 1 plus byte 2, e.g. bytes 06 04 give 0x0604.
                        int codeSet = (data[0] & 0x80);
                        int sequence = (data[0] & 0x03);
                        int function = ((data[1] & 0x0F) << 8) | data[2];
                        int status = data[3];

                        rm.AddMessage(string.Format("QUERY STATUS ANSWER"));
                        rm.AddMessage(string.Format("  Code set: {0}", codeSet));
                        rm.AddMessage(string.Format("  Last SEQ: {0}", sequence));
                        rm.AddMessage(string.Format("  Last function: 0x{0:X4}", function));
                        rm.AddMessage(string.Format("  Last return code: {0}", GetStatus(status)));
                        break;
                    case 0x07: // query function
                        rm.AddMessage(string.Format("QUERY FUNCTION"));
                        break;
                    case 0x607: // query function answer
                        // RecomInfo is null for sent messages, so only received answers replace
                        // the node's function list.
                        if (recomInfo != null)
                            recomInfo.FunctionList.Clear();
                        rm.AddMessage("QUERY FUNCTION ANSWER:");
                        // Records are 4 bytes, but only the first two hold the function number, so
                        // a last record with at least those two bytes is read too.
                        for (int i = 0; i + 1 < data.Length; i += 4)
                        {
                            // Each record's first two bytes form a big-endian function number,
                            // e.g. 02 01 is 0x0201.
                            uint functionNumber = ((uint)data[i]) << 8 | (uint)data[i + 1];
                            if (recomInfo != null)
                                recomInfo.FunctionList.Add(functionNumber);
                            rm.AddMessage("  RPC: " + GetRpcName(functionNumber));
                        }
                        // Raised once after the list is rebuilt, not once per entry.
                        if (recomInfo != null)
                            recomInfo.OnPropertyChanged("FunctionList");
                        break;
                    case 0x605: // query learn not supported
                        break;
                    default: // unknown
                        break;
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Numbers of 0x600 or more are named by subtracting 0x600 and appending " answer",
        /// recursively, e.g. 0x0801 becomes "Remote learn answer". Unknown numbers print as four
        /// hex digits.
        /// </summary>
        private string GetRpcName(uint num)
        {
            if (num >= 0x600)
                return string.Format(GetRpcName(num - 0x600) + " answer");

            switch (num)
            {
                case 0x0201:
                    return string.Format("Remote learn");
                case 0x0203:
                    return string.Format("Remote flash write");
                case 0x0204:
                    return string.Format("Remote flash read");
                case 0x0205:
                    return string.Format("SMACK read settings");
                case 0x0206:
                    return string.Format("SMACK write settings");
                default:
                    return string.Format("0x{0:X4}", num);
            }
        }

        /// <summary>
        /// Maps a status byte to its text; unlisted values print as two hex digits, e.g. 0x1F.
        /// </summary>
        private string GetStatus(int num)
        {
            switch (num)
            {
                case 0x00:
                    return string.Format("OK");
                case 0x01:
                    return string.Format("Wrong target ID");
                case 0x02:
                    return string.Format("Wrong unlock code");
                case 0x03:
                    return string.Format("Wrong EEP");
                case 0x04:
                    return string.Format("Wrong manufacturer ID");
                case 0x05:
                    return string.Format("Wrong data size");
                case 0x06:
                    return string.Format("No code set");
                case 0x07:
                    return string.Format("Not send");
                case 0x08:
                    return string.Format("RPC failed");
                case 0x09:
                    return string.Format("Message time out");
                case 0x0A:
                    return string.Format("Too long message");
                case 0x0B:
                    return string.Format("Message part already received");
                case 0x0C:
                    return string.Format("Message part not received");
                case 0x0D:
                    return string.Format("Address out of range");
                case 0x0E:
                    return string.Format("Data size exceeded");
                case 0x0F:
                    return string.Format("Wrong data");
                default:
                    return string.Format("0x{0:X2}", num);
            }
        }

        public bool IsParseConfigArea { get; set; }

        /// <summary>
        /// Copies bytes from idx as characters, stopping at a 0 or 0xFF byte or after maxLength
        /// bytes, e.g. 41 42 00 gives "AB". Setting i to maxLength ends the loop from inside the
        /// switch. raw must hold idx + maxLength bytes unless a terminator comes first.
        /// </summary>
        private string GetString(byte[] raw, int idx, int maxLength)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < maxLength; i++)
                switch (raw[idx + i])
                {
                    case 0:
                    case 0xFF:
                        i = maxLength;
                        break;
                    default:
                        sb.Append((char)raw[idx + i]);
                        break;
                }
            return sb.ToString();
        }

        /// <summary>
        /// Reads fixed byte offsets, so cfg must hold at least 119 bytes to reach offset 118. The
        /// application name is up to 16 bytes at offset 12, and its version is bytes 8 to 11. A
        /// clear bit 0 in byte 1 reports Locked, and a radio code other than the three listed
        /// reports N/A MHz.
        /// </summary>
        private string ParseConfigArea(byte[] cfg)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(2048);
            sb.AppendFormat("Application: {0} v{1}.{2}.{3}.{4}", GetString(cfg, 12, 16), cfg[8], cfg[9], cfg[10], cfg[11]);
            sb.AppendLine();
            sb.AppendFormat("Codeprotect bit: {0}", ((cfg[1] & 0x01) == 0) ? "Locked" : "Unlocked");
            sb.AppendLine();
            sb.AppendFormat("Program size: {0} pages", cfg[0]);
            sb.AppendLine();
            sb.AppendFormat("EO3000I API version: {0}.{1}.{2}.{3}", cfg[4], cfg[5], cfg[6], cfg[7]);
            sb.AppendLine();
            string frequency = "N/A MHz";
            switch (cfg[103])
            {
                case 0x03: frequency = "315 MHz"; break;
                case 0x08: frequency = "868.3 MHz"; break;
                case 0x09: frequency = "902.875 MHz"; break;
            }
            sb.AppendFormat("Radio settings: v{0}.{1} for {2}", cfg[104], cfg[105], frequency);
            sb.AppendLine();
            sb.AppendFormat("Stepcode: {0:X2}", cfg[118]);
            sb.AppendLine();
            return sb.ToString();
        }
        #endregion Interpreter

        #region Logging
        /// <summary>
        /// Gets or sets the logged remote management messages.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<RemanMessage> eventList { get; set; }
        #endregion Logging

        #region Interface Implementation
        /// <summary>
        /// Returns the live collection, not a snapshot; as an explicit implementation it is
        /// reachable only through IRecomLogService.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<RemanMessage> IRecomLogService.GetMessageLog()
        {
            return eventList;
        }
        #endregion Interface Implementation
    }
}
