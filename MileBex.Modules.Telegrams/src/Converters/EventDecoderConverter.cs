using System;
using System.Globalization;
using System.Windows.Data;
using MileBex.Infrastructure.Helpers;
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.Telegrams.Converters
{
    /// <summary>
    /// Turns a DolphinEvent into its one-line text in the telegram log: time, direction, then the
    /// telegram's RORG, IDs, payload, status and dBm, the remote-management message's function code,
    /// IDs and data, or the packet's type, data and optional data.
    /// </summary>
    public class EventDecoderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DolphinEvent ev = value as DolphinEvent;
            if (ev == null)
                return null;

            string head = string.Format("{0:HH:mm:ss.fff} {1} ", ev.Timestamp, ev.EventDirection);
            Telegram telegram = ev as Telegram;
            if (telegram != null)
                return head + string.Format("RORG {0:X2} ID {1:X8} -> {2:X8} Data {3} Status {4:X2} {5} dBm",
                    telegram.Choice, telegram.ID, telegram.DestinationID, HexUtility.ByteToHex(telegram.Data), telegram.Status, telegram.dBm);

            RemanMessage message = ev as RemanMessage;
            if (message != null)
                return head + string.Format("Function {0:X3} ID {1:X8} -> {2:X8} Data {3} {4}",
                    message.FunctionCode, message.SourceID, message.DestinationID, HexUtility.ByteToHex(message.Data), message.DecodedMessage);

            PacketESP3 packet = ev as PacketESP3;
            if (packet == null)
                return head;
            return head + string.Format("Packet type {0} Data {1} Optional {2}",
                packet.Type, HexUtility.ByteToHex(packet.Data), HexUtility.ByteToHex(packet.OptionalData));
        }

        /// <summary>
        /// One-way: the text is not turned back into an event.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
