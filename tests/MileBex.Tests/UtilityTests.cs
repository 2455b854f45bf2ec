using System;
using MileBex.Infrastructure.Helpers;
using Xunit;

namespace MileBex.Tests
{
    public class UtilityTests
    {
        [Theory]
        [InlineData("42", 42)]
        [InlineData("0b101", 5)]
        [InlineData("0x1F,2", 31)]
        [InlineData("0x0b1", 0xB1)]
        public void ParseIntReadsDecimalHexBinaryAndCutsAtSpaceOrComma(string text, int expected)
        {
            Assert.Equal(expected, Utility.ParseInt(text, 0));
        }

        [Fact]
        public void BadTextGivesTheDefaultForUnsignedAndThrowsForInt()
        {
            Assert.Equal(7u, Utility.ParseUInt("abc", 7));
            Assert.Equal(7ul, Utility.ParseUInt64("abc", 7));
            // Bad text makes ParseInt throw, while the unsigned parsers return the default.
            // Assert.Throws needs exactly Exception.
            Assert.Throws<Exception>(() => Utility.ParseInt("abc", 7));
        }

        [Fact]
        public void HexDigitsBeginningWithZeroBAreReadAsHex()
        {
            Assert.Equal(0xB1u, Utility.ParseUInt("0x0b1", 0));
            Assert.Equal(0xB1ul, Utility.ParseUInt64("0x0b1", 0));
            Assert.Equal(0xB1L, Utility.ParseLong("0x0b1", 0));
        }

        [Fact]
        public void BinaryTextGivesItsBytes()
        {
            // Sixteen binary digits make two bytes, highest first: 00001010 is 0x0A and 00011011
            // is 0x1B.
            Assert.Equal(new byte[] { 0x0A, 0x1B }, Utility.ParseBytes("0b0000101000011011", 0));
        }

        [Fact]
        public void ByteToHexFormatsCountBytesFromTheIndex()
        {
            byte[] bytes = { 0x01, 0x02, 0x03, 0x04 };
            // Index 2 and count 2 select 03 and 04, joined by a space. Both helpers give the same
            // text.
            Assert.Equal("03 04", HexUtility.ByteToHex(bytes, 2, 2));
            Assert.Equal("03 04", HexUtils.ByteToHex(bytes, 2, 2));
        }
    }
}
