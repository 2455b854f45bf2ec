namespace MileBex.Modules.Kernel.Protocol
{
    /// <summary>
    /// An EEP: RORG, FUNC and TYPE. Two are equal when all three are.
    /// </summary>
    public class EEPType
    {
        public EEPType(byte rorg, byte func, byte type)
        {
            Rorg = rorg;
            Func = func;
            Type = type;
        }

        public byte Rorg { get; set; }

        public byte Func { get; set; }

        public byte Type { get; set; }

        public override bool Equals(object obj)
        {
            EEPType other = obj as EEPType;
            return other != null && other.Rorg == Rorg && other.Func == Func && other.Type == Type;
        }

        public override int GetHashCode()
        {
            return Rorg << 16 | Func << 8 | Type;
        }
    }
}
