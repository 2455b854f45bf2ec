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
        public void ParseIntReadsDecimalHexBinaryAndCutsAtSpaceOrComma(string text, int expected)
        {
            Assert.Equal(expected, Utility.ParseInt(text, 0));
        }

        [Fact]
        public void BadTextGivesZeroForUnsignedAndThrowsForInt()
        {
            Assert.Equal(0u, Utility.ParseUInt("abc", 7));
            Assert.Equal(0ul, Utility.ParseUInt64("abc", 7));
            Assert.Throws<Exception>(() => Utility.ParseInt("abc", 7));
        }
    }
}
