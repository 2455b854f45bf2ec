/*
 * Address-control modes stored as a byte, each given a readable label by its EnumDisplayName
 * attribute through the EnumTypeConverter.
 */
using System.ComponentModel;
using MileBex.Infrastructure.Converters;
using MileBex.Modules.Telegrams.Converters;

namespace MileBex.Modules.Telegrams.Models
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum AddressCtrlEnum : byte
    {
        [EnumDisplayName("SourceID 24-bit, Broadcast")]
        SrcID24 = 0,
        [EnumDisplayName("SourceID 32-bit, Broadcast")]
        SrcID32 = 1,
        [EnumDisplayName("SourceID 32-bit, DestinationID 32-bit")]
        SrcID32_Dst32 = 2,
        [EnumDisplayName("SourceID 48-bit, Broadcast")]
        SrcID48 = 3
    }
}
