using System;
using System.ComponentModel;

namespace MileBex.Modules.Kernel.Protocol
{
    /// <summary>
    /// Whatever the gateway sends or is sent: a radio telegram, a remote-management message or
    /// another ESP3 packet.
    /// </summary>
    public class DolphinEvent : INotifyPropertyChanged, ICloneable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime Timestamp { get; set; }

        public EventDirection EventDirection { get; set; }

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// A copy without the original's listeners.
        /// </summary>
        public virtual object Clone()
        {
            DolphinEvent clone = (DolphinEvent)MemberwiseClone();
            clone.PropertyChanged = null;
            return clone;
        }

        /// <summary>
        /// The ESP3 packet that carries this event.
        /// </summary>
        internal virtual PacketESP3 ToPacket()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The event a packet from the gateway stands for: a Telegram for radio packets, a
        /// RemanMessage for remote management, else (or when it is too short for its type) the packet
        /// itself.
        /// </summary>
        internal static DolphinEvent FromPacket(PacketESP3 packet)
        {
            DolphinEvent ev = packet;
            try
            {
                switch ((PacketType)packet.Type)
                {
                    case PacketType.RadioERP1:
                    case PacketType.RadioSubTel:
                        ev = Telegram.FromERP1(packet);
                        break;
                    case PacketType.RadioERP2:
                        ev = Telegram.FromERP2(packet);
                        break;
                    case PacketType.RemoteManCommand:
                        ev = RemanMessage.FromPacket(packet);
                        break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentOutOfRangeException)
            {
                // too short for its type: it stays a packet
            }
            ev.Timestamp = DateTime.Now;
            ev.EventDirection = EventDirection.Incoming;
            return ev;
        }

        /// <summary>
        /// Reads n bytes big-endian from data at offset.
        /// </summary>
        internal static uint ReadUInt(byte[] data, int offset, int n)
        {
            uint value = 0;
            for (int i = 0; i < n; i++)
                value = (value << 8) | data[offset + i];
            return value;
        }

        /// <summary>
        /// Writes value big-endian into n bytes.
        /// </summary>
        internal static byte[] WriteUInt(uint value, int n)
        {
            byte[] bytes = new byte[n];
            for (int i = n - 1; i >= 0; i--, value >>= 8)
                bytes[i] = (byte)value;
            return bytes;
        }
    }
}
