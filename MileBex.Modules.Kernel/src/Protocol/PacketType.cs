namespace MileBex.Modules.Kernel.Protocol
{
    /// <summary>
    /// ESP3 packet types.
    /// </summary>
    public enum PacketType : byte
    {
        RadioERP1 = 1,
        ResponseResponse = 2,
        RadioSubTel = 3,
        CommonCommand = 5,
        SmartAckCommand = 6,
        RemoteManCommand = 7,
        RadioERP2 = 10
    }

    /// <summary>
    /// The return code in byte 0 of an ESP3 response.
    /// </summary>
    public enum ReturnType : byte
    {
        RET_OK = 0
    }

    /// <summary>
    /// Whether an event came from the gateway or was sent to it; a sent event the gateway did not
    /// confirm is OutgoingDiscarded. The values are those the telegram log's direction filter
    /// compares.
    /// </summary>
    public enum EventDirection : byte
    {
        Outgoing = 0,
        OutgoingDiscarded = 2,
        Incoming = 3
    }

    /// <summary>
    /// The RORGs of the Generic Profiles telegrams.
    /// </summary>
    public static class ERP2
    {
        public const byte Data = 0xB0;
        public const byte CmdNotification = 0xB1;
        public const byte Explorative = 0xB2;
        public const byte Type3 = 0xB3;
    }
}
