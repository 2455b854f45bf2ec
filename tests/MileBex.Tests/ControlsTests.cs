using System;
using System.Collections.Generic;
using System.Linq;
using MileBex.Controls;
using MileBex.Controls.Analysis;
using MileBex.Controls.HexEdit;
using Xunit;

namespace MileBex.Tests
{
    public class ControlsTests
    {
        /// <summary>
        /// Lowercase is uppercased, and a paste past max is cut ("AB CD EF" at max 2 leaves "AB
        /// CD", caret 5). A caret on a separator writes the next digit. An invalid digit changes
        /// nothing and gives index 0.
        /// </summary>
        [Theory]
        [InlineData("00 00", 3, "ab cd ef", 0, true, "AB CD EF", 8)]
        [InlineData("00 00", 2, "AB CD EF", 0, true, "AB CD", 5)]
        [InlineData("00 00", 2, "1", 2, true, "00 10", 4)]
        [InlineData("00 00", 3, "12 zz", 0, false, "00 00", 0)]
        public void PasteTypesOverFromCaretAndGrowsUpToMax(string text, int max, string pasted, int caret, bool pastes, string expected, int expectedIndex)
        {
            var hex = new HexString(text, 0, max);
            int newIndex;
            Assert.Equal(pastes, hex.TryToPaste(pasted, caret, out newIndex));
            Assert.Equal(expected, hex.ToString());
            Assert.Equal(expectedIndex, newIndex);
        }

        /// <summary>
        /// Caret 3 sits after the space, so the separator is skipped and B is cleared; caret 0 has
        /// nothing to its left.
        /// </summary>
        [Theory]
        [InlineData(3, "A0 CD")]
        [InlineData(5, "AB C0")]
        [InlineData(0, "AB CD")]
        public void EraseClearsTheDigitLeftOfTheCaretAndKeepsTheLength(int caret, string expected)
        {
            var hex = new HexString("AB CD", 0, 4);
            hex.EraseAt(caret);
            Assert.Equal(expected, hex.ToString());
        }

        [Fact]
        public void LengthStaysBetweenMinAndMax()
        {
            // Min 2 pads "AB" with 00. Length 5 is capped at max 3, and RemoveLast stops at the
            // minimum.
            var hex = new HexString("AB", 2, 3);
            Assert.Equal("AB 00", hex.ToString());
            hex.Length = 5;
            Assert.Equal("AB 00 00", hex.ToString());
            hex.RemoveLast();
            hex.RemoveLast();
            Assert.Equal(2, hex.Length);
            // Rejected: more than max bytes, an odd digit count, a non-hex digit. Spaces are
            // optional.
            Assert.False(hex.CanBeReplacedBy("01 02 03 04"));
            Assert.False(hex.CanBeReplacedBy("01 0"));
            Assert.False(hex.CanBeReplacedBy("01 0G"));
            Assert.True(hex.CanBeReplacedBy("0a0b"));
            hex.ReplaceBy("0a0b");
            Assert.Equal("0A 0B", hex.ToString());
        }

        [Theory]
        [InlineData(0, 0)]
        [InlineData(2, 3)]
        [InlineData(9, 5)]
        public void NextEditableIndexSkipsSeparatorsAndStopsAtTheEnd(int index, int expected)
        {
            // Index 2 is the space and moves to 3; past the end gives 5, the text length.
            Assert.Equal(expected, new HexString("AB CD", 0, 4).GetNextEditableIndex(index));
        }

        /// <summary>
        /// Each value goes to the bin at the multiple of the granularity at or below it. At 1, -0.5
        /// falls in -1 and 1.2 and 1.9 in 1; at 2, 0.5, 1.2 and 1.9 share 0. At 0.1 the keys are
        /// rounded because multiples of 0.1 are inexact.
        /// </summary>
        [Fact]
        public void HistogramCountsBinsAndRebinsAfterGranularityChange()
        {
            var values = new[] { 0.5, 1.2, 1.9, 3.0, -0.5 };
            var histogram = new HistogramCollectionView<TimeValue>(values.Select(v => new TimeValue { Value = v }).ToList());
            histogram.SetXMapping(o => o.Value);
            histogram.Granularity = 1;
            histogram.Refresh();
            Assert.Equal(new Dictionary<double, int> { { -1, 1 }, { 0, 1 }, { 1, 2 }, { 3, 1 } }, histogram.ToDictionary(b => b.Key, b => b.Value));

            histogram.Granularity = 2;
            histogram.Refresh();
            Assert.Equal(new[] { -2.0, 0, 2 }, histogram.Select(b => b.Key));
            Assert.Equal(new[] { 1, 3, 1 }, histogram.Select(b => b.Value));

            histogram.Granularity = 0.1;
            histogram.Refresh();
            Assert.Equal(new[] { -0.5, 0.5, 1.2, 1.9, 3.0 }, histogram.Select(b => Math.Round(b.Key, 9)));
        }

        [Fact]
        public void HistogramOfAllZeroValuesWithStepZeroIsOneBin()
        {
            var histogram = new HistogramCollectionView<TimeValue>(new List<TimeValue> { new TimeValue(), new TimeValue() });
            histogram.SetXMapping(o => o.Value);
            // Granularity 0 still gives a single bin at key 0 holding both values.
            histogram.Granularity = 0;
            histogram.Refresh();
            Assert.Equal(new[] { new KeyValuePair<double, int>(0, 2) }, histogram);
        }
    }
}
