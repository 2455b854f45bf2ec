using System;

namespace MileBex.Modules.Statistics.Subtelegrams
{
    /// <summary>
    /// Class that represents Subtelegram for visualisation.
    /// </summary>
    public class SubtelegramModel
    {
        /// <summary>
        /// timestamp where box starts
        /// </summary>
        public DateTime Timestamp;

        /// <summary>
        /// bottom where box is drawn
        /// </summary>
        public double PosY;

        /// <summary>
        /// index of its draw position
        /// </summary>
        public int Index;

        /// <summary>
        /// aproximate length of time
        /// </summary>
        public double TimeLength;

        /// <summary>
        /// max repeater level
        /// </summary>
        public byte RepeaterLevel;


        /// <summary>
        /// timestamp where box ends
        /// </summary>
        public DateTime TimestampEnd;

        /// <summary>
        /// one data tooltip
        /// </summary>
        public string Tooltip;
    }
}
