using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Microsoft.Practices.Composite.Events;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Kernel.Services;
using MileBex.Modules.Statistics;
using MileBex.Modules.Statistics.Subtelegrams;
using Xunit;

namespace MileBex.Tests
{
    /// <summary>
    /// What the statistics views show, computed from the kernel's telegram log.
    /// </summary>
    public class StatisticsTests
    {
        /// <summary>
        /// A received rocker telegram from 01020304 with dBm -dbm; subtelegrams as (tick, dBm, status).
        /// </summary>
        private static DolphinEvent Received(byte dbm, params byte[] subtelegrams)
        {
            // The sender bytes 01 02 03 04 are what the tooltip prints as 01020304.
            byte[] data = { 0xF6, 0x30, 0x01, 0x02, 0x03, 0x04, 0x30 };
            // Each (tick, dBm, status) triple is appended after this fixed nine-byte part.
            byte[] optional = new byte[] { 3, 0xFF, 0xFF, 0xFF, 0xFF, dbm, 0, 0x12, 0x34 }.Concat(subtelegrams).ToArray();
            // RadioSubTel is used only when triples are given; a plain ERP1 packet carries none.
            PacketType type = subtelegrams.Length > 0 ? PacketType.RadioSubTel : PacketType.RadioERP1;
            return DolphinEvent.FromPacket(new PacketESP3(type, data, optional));
        }

        [Fact]
        public void TheHistogramAndTheTimeSeriesGetTheReceivedTelegramsDbm()
        {
            // With no synchronization context, nothing is posted to a UI context that this test
            // never runs.
            SynchronizationContext.SetSynchronizationContext(null);
            var aggregator = new EventAggregator();
            ObservableCollection<DolphinEvent> log = new TelegramService(aggregator).GetEventLog();
            foreach (byte dbm in new byte[] { 50, 70, 50 })
                aggregator.GetEvent<DolphinEventReceivedEvent>().Publish(Received(dbm));
            // A response and a sent telegram are logged too, but they add no dBm value, so only
            // the three received telegrams count below.
            aggregator.GetEvent<DolphinEventReceivedEvent>().Publish(DolphinEvent.FromPacket(new PacketESP3(PacketType.ResponseResponse, new byte[] { 0 })));
            aggregator.GetEvent<DolphinEventSendEvent>().Publish(new Telegram { EventDirection = EventDirection.Outgoing });

            // dBm byte 50 is shown as -50. Bins run from lowest to highest: -70 once, then -50
            // twice.
            Assert.Equal(new[] { new KeyValuePair<double, int>(-70, 1), new KeyValuePair<double, int>(-50, 2) }, LogStatistics.DbmHistogram(log));
            Assert.Equal(new double[] { -50, -70, -50 }, LogStatistics.DbmOverTime(log).Select(v => v.Value));
            // A point keeps the timestamp of its log entry.
            Assert.Equal(log[1].Timestamp, LogStatistics.DbmOverTime(log)[1].Timestamp);
        }

        [Fact]
        public void EachSubtelegramBecomesABoxWithItsTimeLengthAndRepeaterLevel()
        {
            // Ticks 0, 10 and 25 ms, dBm 45, 64 and 80, and statuses 0x30 to 0x32, which give the
            // repeater levels 0, 1 and 2 asserted below.
            DolphinEvent telegram = Received(45, 0, 45, 0x30, 10, 64, 0x31, 25, 80, 0x32);
            // Received(40) has no subtelegrams, so it adds no box; only the three of telegram
            // count.
            List<SubtelegramModel> models = LogStatistics.Subtelegrams(new List<DolphinEvent> { Received(40), telegram });

            // A box starts its tick in milliseconds after the telegram's own timestamp.
            Assert.Equal(new double[] { 0, 10, 25 }, models.Select(m => (m.Timestamp - telegram.Timestamp).TotalMilliseconds));
            Assert.Equal(new byte[] { 0, 1, 2 }, models.Select(m => m.RepeaterLevel));
            Assert.Equal(new[] { 0, 1, 2 }, models.Select(m => m.Index));
            // Every box is 0.512 ms long whatever its dBm, and its end is its start plus that
            // length.
            Assert.All(models, m => Assert.Equal(0.512, m.TimeLength, 6));
            Assert.All(models, m => Assert.Equal(m.Timestamp.AddMilliseconds(0.512), m.TimestampEnd));
            // The tooltip shows the subtelegram's own dBm (64), not the telegram's (45).
            Assert.Equal("01020304 -64 dBm", models[1].Tooltip);
        }

        [Fact]
        public void AnEmptyLogGivesNothingToShow()
        {
            var log = new List<DolphinEvent>();
            Assert.Empty(LogStatistics.DbmHistogram(log));
            Assert.Empty(LogStatistics.DbmOverTime(log));
            Assert.Empty(LogStatistics.Subtelegrams(log));
        }
    }
}
