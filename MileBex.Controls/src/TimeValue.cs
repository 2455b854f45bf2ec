/*
 * Holds one numeric value paired with its timestamp, as a serializable struct.
 */
using System;

namespace MileBex.Controls
{
    [Serializable]
    public struct TimeValue
    {
        public DateTime Timestamp;
        public double Value;
    }
}
