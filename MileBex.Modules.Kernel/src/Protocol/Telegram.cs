using System;
using System.Collections.Generic;

namespace MileBex.Modules.Kernel.Protocol
{
    /// <summary>
    /// A radio telegram: its RORG (Choice), sender and destination, payload, status and signal
    /// strength.
    /// </summary>
    public class Telegram : DolphinEvent
    {
        /// <summary>
        /// The RORG of each ERP2 telegram type; type 15 has the RORG in a byte of its own.
        /// </summary>
        private static readonly byte[] ERP2Types = { 0xF6, 0xD5, 0xA5, 0xD0, 0xD2, 0xD4, 0xD1, 0x30, 0x31, 0x35, 0xB3 };

        public Telegram()
        {
            Data = new byte[0];
            DestinationID = 0xFFFFFFFF;
            SubtelegramList = new List<Subtelegram>();
        }

        public byte Choice { get; set; }

        public uint ID { get; set; }

        public uint DestinationID { get; set; }

        public byte[] Data { get; set; }

        public int DataLength
        {
            get { return Data == null ? 0 : Data.Length; }
        }

        public byte Status { get; set; }

        public int dBm { get; set; }

        public List<Subtelegram> SubtelegramList { get; set; }

        /// <summary>
        /// The ESP3 packet the telegram came in.
        /// </summary>
        public PacketESP3 DataPacket { get; set; }

        public override object Clone()
        {
            Telegram clone = (Telegram)base.Clone();
            clone.Data = (byte[])Data.Clone();
            clone.SubtelegramList = new List<Subtelegram>(SubtelegramList);
            return clone;
        }

        /// <summary>
        /// An ERP1 radio packet: RORG, payload, sender ID and status; the optional data holds the
        /// destination ID and dBm, and for a RADIO_SUB_TEL packet the subtelegrams.
        /// </summary>
        internal override PacketESP3 ToPacket()
        {
            List<byte> data = new List<byte> { Choice };
            data.AddRange(Data);
            data.AddRange(WriteUInt(ID, 4));
            data.Add(Status);
            List<byte> optional = new List<byte> { 3 };
            optional.AddRange(WriteUInt(DestinationID, 4));
            optional.Add(0xFF);
            optional.Add(0);
            return new PacketESP3(PacketType.RadioERP1, data.ToArray(), optional.ToArray());
        }

        internal static Telegram FromERP1(PacketESP3 packet)
        {
            byte[] data = packet.Data;
            byte[] optional = packet.OptionalData;
            Telegram telegram = new Telegram();
            telegram.DataPacket = packet;
            telegram.Choice = data[0];
            telegram.Data = packet.Data.AsSpan(1, data.Length - 6).ToArray();
            telegram.ID = ReadUInt(data, data.Length - 5, 4);
            telegram.Status = data[data.Length - 1];
            if (optional.Length >= 6)
            {
                telegram.DestinationID = ReadUInt(optional, 1, 4);
                telegram.dBm = -optional[5];
            }
            // RADIO_SUB_TEL: after security level and time stamp come tick, dBm and status of each subtelegram
            if (packet.Type == (byte)PacketType.RadioSubTel)
            {
                for (int i = 9; i + 2 < optional.Length; i += 3)
                    telegram.SubtelegramList.Add(new Subtelegram { Tick = optional[i], dBm = -optional[i + 1], Status = optional[i + 2] });
            }
            return telegram;
        }

        /// <summary>
        /// An ERP2 radio packet: header (address control, extended-header flag, telegram type),
        /// the extended header (status in the high nibble, optional length in the low one), the RORG
        /// when the type is 15, the addresses, payload, optional data and a closing byte; the
        /// packet's optional data holds the subtelegram number and dBm.
        /// </summary>
        internal static Telegram FromERP2(PacketESP3 packet)
        {
            byte[] data = packet.Data;
            Telegram telegram = new Telegram();
            telegram.DataPacket = packet;
            int index = 1;
            int optionalLength = 0;
            if ((data[0] & 0x10) != 0)
            {
                telegram.Status = (byte)(data[index] >> 4);
                optionalLength = data[index] & 0x0F;
                index++;
            }
            int type = data[0] & 0x0F;
            telegram.Choice = type < ERP2Types.Length ? ERP2Types[type] : data[index++];
            switch (data[0] >> 5)
            {
                case 0:
                    telegram.ID = ReadUInt(data, index, 3);
                    index += 3;
                    break;
                case 1:
                    telegram.ID = ReadUInt(data, index, 4);
                    index += 4;
                    break;
                case 2:
                    telegram.ID = ReadUInt(data, index, 4);
                    telegram.DestinationID = ReadUInt(data, index + 4, 4);
                    index += 8;
                    break;
                case 3:
                    telegram.ID = ReadUInt(data, index + 2, 4);
                    index += 6;
                    break;
            }
            telegram.Data = data.AsSpan(index, data.Length - index - optionalLength - 1).ToArray();
            if (packet.OptionalData.Length >= 2)
                telegram.dBm = -packet.OptionalData[1];
            return telegram;
        }
    }

    /// <summary>
    /// One subtelegram of a RADIO_SUB_TEL packet: its tick relative to the first, dBm and status.
    /// </summary>
    public class Subtelegram
    {
        public byte Tick { get; set; }

        public int dBm { get; set; }

        public byte Status { get; set; }
    }
}
