using System;
using System.Collections.Generic;

namespace MileBex.Modules.Kernel.Protocol
{
    /// <summary>
    /// A remote-management message: function code, data and the IDs it goes between.
    /// </summary>
    public class RemanMessage : DolphinEvent
    {
        /// <summary>
        /// The manufacturer ID sent with every message: 0x7FF, the one for all manufacturers.
        /// </summary>
        private const uint AllManufacturers = 0x7FF;

        private RemanMessage()
        {
            DecodedMessage = string.Empty;
        }

        /// <summary>
        /// A message with the given data to the device destinationID.
        /// </summary>
        public RemanMessage(uint functionCode, byte[] data, uint destinationID)
            : this()
        {
            FunctionCode = functionCode;
            Data = data;
            DestinationID = destinationID;
        }

        /// <summary>
        /// A message whose data is value packed big-endian into length bytes.
        /// </summary>
        public RemanMessage(uint functionCode, int value, int length, uint destinationID)
            : this(functionCode, WriteUInt((uint)value, length), destinationID)
        {
        }

        public uint FunctionCode { get; set; }

        public byte[] Data { get; set; }

        public uint SourceID { get; set; }

        public uint DestinationID { get; set; }

        /// <summary>
        /// The text the remote-management log decodes the message to.
        /// </summary>
        public string DecodedMessage { get; set; }

        /// <summary>
        /// A REMOTE_MAN_COMMAND packet: function code and manufacturer (two bytes each) and the
        /// data; the optional data holds destination and source ID, dBm and send-with-delay.
        /// </summary>
        internal override PacketESP3 ToPacket()
        {
            List<byte> data = new List<byte>(WriteUInt(FunctionCode, 2));
            data.AddRange(WriteUInt(AllManufacturers, 2));
            data.AddRange(Data);
            List<byte> optional = new List<byte>(WriteUInt(DestinationID, 4));
            optional.AddRange(WriteUInt(SourceID, 4));
            optional.Add(0xFF);
            optional.Add(0);
            return new PacketESP3(PacketType.RemoteManCommand, data.ToArray(), optional.ToArray());
        }

        internal static new RemanMessage FromPacket(PacketESP3 packet)
        {
            RemanMessage message = new RemanMessage();
            message.FunctionCode = ReadUInt(packet.Data, 0, 2);
            message.Data = packet.Data.AsSpan(4).ToArray();
            if (packet.OptionalData.Length >= 8)
            {
                message.DestinationID = ReadUInt(packet.OptionalData, 0, 4);
                message.SourceID = ReadUInt(packet.OptionalData, 4, 4);
            }
            return message;
        }
    }
}
