using System.ComponentModel;
using MileBex.Modules.GP.Services;

namespace MileBex.Modules.Kernel.Protocol.GPChannel
{
    /// <summary>
    /// The 2-bit channel type that opens each channel description of a Generic Profiles teach-in.
    /// </summary>
    public enum GpChannelTypeEnum
    {
        TEACH_IN = 0,
        DATA = 1,
        STATUS = 2,
        ENUM = 3
    }

    /// <summary>
    /// The 2-bit value type of a channel: what its value stands for.
    /// </summary>
    public enum GpValueTypeEnum
    {
        [Description("Current value")]
        CURRENT_VALUE = 0,
        [Description("Setpoint absolute")]
        SETPOINT_ABSOLUTE = 1,
        [Description("Setpoint relative")]
        SETPOINT_RELATIVE = 2,
        [Description("Not used")]
        NOT_USED = 3
    }

    /// <summary>
    /// The 4-bit resolution code of a channel: the number of bits its value takes.
    /// </summary>
    public enum GpResolutionTypeEnum
    {
        BIT_1 = 0,
        BIT_2 = 1,
        BIT_3 = 2,
        BIT_4 = 3,
        BIT_5 = 4,
        BIT_6 = 5,
        BIT_8 = 6,
        BIT_10 = 7,
        BIT_12 = 8,
        BIT_16 = 9,
        BIT_20 = 10,
        BIT_24 = 11,
        BIT_32 = 12
    }

    /// <summary>
    /// The 4-bit scaling code of a data channel: the factor its engineering limits are multiplied by.
    /// </summary>
    public enum GpScalingTypeEnum
    {
        NOT_USED = 0,
        X1 = 1,
        X10 = 2,
        X100 = 3,
        X1000 = 4,
        X10000 = 5,
        X100000 = 6,
        X1000000 = 7,
        X10000000 = 8,
        X0_1 = 9,
        X0_01 = 10,
        X0_001 = 11,
        X0_000001 = 12,
        X0_000000001 = 13
    }

    /// <summary>
    /// Converts the resolution and scaling codes to bit counts and factors, from ChannelTable's tables.
    /// </summary>
    public static class GPConverter
    {
        public static double FromGPResolution(GpResolutionTypeEnum resolution)
        {
            return ChannelTable.GetResolution(resolution);
        }

        public static double FromGPScaling(GpScalingTypeEnum scaling)
        {
            return ChannelTable.GetScalingValue(scaling);
        }
    }
}
