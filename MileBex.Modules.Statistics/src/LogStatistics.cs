using System;
using System.Collections.Generic;
using System.Linq;
using MileBex.Controls;
using MileBex.Controls.Analysis;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Statistics.Subtelegrams;

namespace MileBex.Modules.Statistics
{
    /// <summary>
    /// What the statistics views show, computed from the kernel's telegram log.
    /// </summary>
    public static class LogStatistics
    {
        /// <summary>
        /// The telegrams of the log that came from the gateway, oldest first.
        /// </summary>
        public static List<Telegram> ReceivedTelegrams(IEnumerable<DolphinEvent> log)
        {
            return log.OfType<Telegram>().Where(t => t.EventDirection == EventDirection.Incoming).ToList();
        }

        /// <summary>
        /// The received telegrams counted by their dBm, one bin per dBm.
        /// </summary>
        public static HistogramCollectionView<Telegram> DbmHistogram(IEnumerable<DolphinEvent> log)
        {
            var histogram = new HistogramCollectionView<Telegram>(ReceivedTelegrams(log)) { Granularity = 1 };
            histogram.SetXMapping(t => t.dBm);
            histogram.Refresh();
            return histogram;
        }

        /// <summary>
        /// Each received telegram's dBm at its time.
        /// </summary>
        public static List<TimeValue> DbmOverTime(IEnumerable<DolphinEvent> log)
        {
            return ReceivedTelegrams(log).Select(t => new TimeValue { Timestamp = t.Timestamp, Value = t.dBm }).ToList();
        }

        /// <summary>
        /// One box per sub-telegram of each received telegram: it starts its tick (ms) after the
        /// telegram's time and lasts as long as the telegram's bytes on air (RORG, data, ID, status,
        /// checksum) take at 125 kbit/s; the n-th sub-telegram of a telegram has index and row n,
        /// its repeater level is the low nibble of its status.
        /// </summary>
        public static List<SubtelegramModel> Subtelegrams(IEnumerable<DolphinEvent> log)
        {
            var models = new List<SubtelegramModel>();
            foreach (Telegram telegram in ReceivedTelegrams(log))
            {
                double length = (telegram.DataLength + 7) * 8 / 125.0;
                for (int i = 0; i < telegram.SubtelegramList.Count; i++)
                {
                    Subtelegram subtelegram = telegram.SubtelegramList[i];
                    DateTime start = telegram.Timestamp.AddMilliseconds(subtelegram.Tick);
                    models.Add(new SubtelegramModel
                    {
                        Timestamp = start,
                        TimestampEnd = start.AddMilliseconds(length),
                        TimeLength = length,
                        Index = i,
                        PosY = i,
                        RepeaterLevel = (byte)(subtelegram.Status & 0x0F),
                        Tooltip = string.Format("{0:X8} {1} dBm", telegram.ID, subtelegram.dBm)
                    });
                }
            }
            return models;
        }
    }
}
