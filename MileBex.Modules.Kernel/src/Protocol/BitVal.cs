using System;

namespace MileBex.Modules.Kernel.Protocol
{
    /// <summary>
    /// Reads bit fields from telegram data, bit 0 being the most significant bit of the first byte.
    /// </summary>
    public static class BitVal
    {
        /// <summary>
        /// The size bits from bit offset on as an unsigned number; a field past the end of data
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public static long GetRawValue(int offset, int size, byte[] data)
        {
            if (offset < 0 || size < 0 || size > 64 || offset + size > data.Length * 8)
                throw new ArgumentOutOfRangeException("size", "The bit field lies outside the data");
            ulong value = 0;
            for (int bit = offset; bit < offset + size; bit++)
                value = (value << 1) | (uint)((data[bit / 8] >> (7 - bit % 8)) & 1);
            return (long)value;
        }
    }
}
