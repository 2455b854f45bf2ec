using System;
using System.Collections.Generic;

namespace MileBex.Modules.Kernel.Protocol
{
    /// <summary>
    /// One ESP3 packet: its type, data and optional data.
    /// </summary>
    public class PacketESP3 : DolphinEvent
    {
        public const byte SyncByte = 0x55;

        public PacketESP3()
        {
            Data = new byte[0];
            OptionalData = new byte[0];
        }

        public PacketESP3(PacketType type, byte[] data, byte[] optionalData = null)
        {
            Type = (byte)type;
            Data = data;
            OptionalData = optionalData ?? new byte[0];
        }

        public byte Type { get; set; }

        public byte[] Data { get; set; }

        public byte[] OptionalData { get; set; }

        /// <summary>
        /// The length of Data.
        /// </summary>
        public int Length
        {
            get { return Data == null ? 0 : Data.Length; }
        }

        public override object Clone()
        {
            PacketESP3 clone = (PacketESP3)base.Clone();
            clone.Data = (byte[])Data.Clone();
            clone.OptionalData = (byte[])OptionalData.Clone();
            return clone;
        }

        internal override PacketESP3 ToPacket()
        {
            return this;
        }

        /// <summary>
        /// The frame on the wire: sync byte, header (data length, optional length, type), its
        /// CRC8, data, optional data and their CRC8.
        /// </summary>
        internal byte[] ToFrame()
        {
            List<byte> frame = new List<byte> { SyncByte, (byte)(Length >> 8), (byte)Length, (byte)OptionalData.Length, Type };
            frame.Add(Crc8(frame, 1, 4));
            frame.AddRange(Data);
            frame.AddRange(OptionalData);
            frame.Add(Crc8(frame, 6, frame.Count - 6));
            return frame.ToArray();
        }

        /// <summary>
        /// CRC8 with the polynomial x^8 + x^2 + x + 1 (0x07), as ESP3 uses.
        /// </summary>
        internal static byte Crc8(IList<byte> bytes, int offset, int count)
        {
            byte crc = 0;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= bytes[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (byte)((crc & 0x80) != 0 ? (crc << 1) ^ 0x07 : crc << 1);
            }
            return crc;
        }

        /// <summary>
        /// Takes the first whole frame with good CRCs out of buffer and returns its packet, or null
        /// when no whole frame is there yet. Bytes before a sync byte and frames with a bad CRC are
        /// dropped; the search then goes on from the next sync byte.
        /// </summary>
        internal static PacketESP3 ReadFrame(List<byte> buffer)
        {
            while (true)
            {
                int sync = buffer.IndexOf(SyncByte);
                if (sync < 0)
                {
                    buffer.Clear();
                    return null;
                }
                buffer.RemoveRange(0, sync);
                if (buffer.Count < 6)
                    return null;
                if (Crc8(buffer, 1, 4) != buffer[5])
                {
                    buffer.RemoveAt(0);
                    continue;
                }
                int dataLength = buffer[1] << 8 | buffer[2];
                int optionalLength = buffer[3];
                int total = 6 + dataLength + optionalLength + 1;
                if (buffer.Count < total)
                    return null;
                if (Crc8(buffer, 6, dataLength + optionalLength) != buffer[total - 1])
                {
                    buffer.RemoveAt(0);
                    continue;
                }
                PacketESP3 packet = new PacketESP3((PacketType)buffer[4],
                    buffer.GetRange(6, dataLength).ToArray(), buffer.GetRange(6 + dataLength, optionalLength).ToArray());
                buffer.RemoveRange(0, total);
                return packet;
            }
        }
    }
}
