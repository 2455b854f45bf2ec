using System;
using System.Collections.Generic;

namespace MileBex.Modules.Kernel.Protocol.GPChannel
{
    /// <summary>
    /// A channel of a generic profile: a value carried in a telegram as a raw number. The signal and
    /// value types the constructors are given are not kept: nothing reads them.
    /// </summary>
    public abstract class GPChannel
    {
        /// <summary>
        /// Whether the value goes into the next telegram that sets parameters.
        /// </summary>
        public bool IncludedInTelegram { get; set; }

        /// <summary>
        /// The value as the number sent in a telegram.
        /// </summary>
        public abstract uint RawValue { get; }

        /// <summary>
        /// Sets the value from a received raw number; a number out of the channel's range throws
        /// ArgumentException.
        /// </summary>
        public abstract void ConvertFromRawValue(uint rawValue);

        /// <summary>
        /// A copy of the channel with its own value (ConfigParameterItem.Copy).
        /// </summary>
        public GPChannel Clone()
        {
            return (GPChannel)MemberwiseClone();
        }

        /// <summary>
        /// The highest raw number a resolution holds, e.g. 1023 for 10 bits.
        /// </summary>
        protected static uint MaxRawValue(GpResolutionTypeEnum resolution)
        {
            return (uint)(Math.Pow(2, GPConverter.FromGPResolution(resolution)) - 1);
        }
    }

    /// <summary>
    /// A measured value: the raw range 0..2^resolution-1 maps linearly onto the engineering
    /// minimum and maximum, each multiplied by its scaling factor.
    /// </summary>
    public class DataChannel : GPChannel
    {
        public DataChannel(byte signalType, GpValueTypeEnum valueType, GpResolutionTypeEnum resolution,
            GpScalingTypeEnum scaleMinimum, GpScalingTypeEnum scaleMaximum, sbyte engineeringMinimum, sbyte engineeringMaximum)
        {
            Resolution = resolution;
            Minimum = engineeringMinimum * GPConverter.FromGPScaling(scaleMinimum);
            Maximum = engineeringMaximum * GPConverter.FromGPScaling(scaleMaximum);
        }

        public GpResolutionTypeEnum Resolution { get; private set; }

        public double Minimum { get; private set; }

        public double Maximum { get; private set; }

        public double Value { get; set; }

        public bool IsValidValue(double value)
        {
            return value >= Math.Min(Minimum, Maximum) && value <= Math.Max(Minimum, Maximum);
        }

        public override uint RawValue
        {
            get
            {
                if (Maximum == Minimum) return 0;
                return (uint)Math.Round((Value - Minimum) * MaxRawValue(Resolution) / (Maximum - Minimum));
            }
        }

        public override void ConvertFromRawValue(uint rawValue)
        {
            if (rawValue > MaxRawValue(Resolution))
                throw new ArgumentException("The raw value exceeds the channel's resolution", "rawValue");
            Value = Minimum + rawValue * (Maximum - Minimum) / MaxRawValue(Resolution);
        }
    }

    /// <summary>
    /// One named value of an enumeration channel.
    /// </summary>
    public class EnumEntry
    {
        public EnumEntry(string description, byte value)
        {
            Description = description;
            Value = value;
        }

        public string Description { get; private set; }

        public byte Value { get; private set; }
    }

    /// <summary>
    /// An enumeration: a number of resolution bits, each value possibly named by an EnumEntry.
    /// </summary>
    public class EnumChannel : GPChannel
    {
        public EnumChannel(byte signalType, GpResolutionTypeEnum resolution, GpValueTypeEnum valueType)
        {
            Resolution = resolution;
            EnumValues = new List<EnumEntry>();
        }

        public GpResolutionTypeEnum Resolution { get; private set; }

        public List<EnumEntry> EnumValues { get; set; }

        public int Value { get; set; }

        public bool IsValidValue(int value)
        {
            return value >= 0 && (uint)value <= MaxRawValue(Resolution);
        }

        public override uint RawValue
        {
            get { return (uint)Value; }
        }

        public override void ConvertFromRawValue(uint rawValue)
        {
            if (rawValue > MaxRawValue(Resolution))
                throw new ArgumentException("The raw value exceeds the channel's resolution", "rawValue");
            Value = (int)rawValue;
        }
    }

    /// <summary>
    /// A flag: one bit, 0 or 1.
    /// </summary>
    public class FlagChannel : GPChannel
    {
        public FlagChannel(byte signalType, GpValueTypeEnum valueType)
        {
        }

        public int Value { get; set; }

        public bool IsValidValue(int value)
        {
            return value == 0 || value == 1;
        }

        public override uint RawValue
        {
            get { return (uint)Value; }
        }

        public override void ConvertFromRawValue(uint rawValue)
        {
            if (rawValue > 1)
                throw new ArgumentException("A flag is 0 or 1", "rawValue");
            Value = (int)rawValue;
        }
    }

    /// <summary>
    /// A manufacturer's own value: resolution bits with no meaning the profile tells.
    /// </summary>
    public class PrivateChannel : GPChannel
    {
        public GpResolutionTypeEnum Resolution { get; set; }

        public uint Value { get; set; }

        public override uint RawValue
        {
            get { return Value; }
        }

        public override void ConvertFromRawValue(uint rawValue)
        {
            if (rawValue > MaxRawValue(Resolution))
                throw new ArgumentException("The raw value exceeds the channel's resolution", "rawValue");
            Value = rawValue;
        }
    }
}
