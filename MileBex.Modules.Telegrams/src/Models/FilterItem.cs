using System.Collections.Generic;

namespace MileBex.Modules.Telegrams.Models
{
    /// <summary>
    /// One choice of a telegram-log filter: the value (and mask) it stands for, its text and
    /// description, and whether it is ticked.
    /// </summary>
    public class FilterItem
    {
        public FilterItem(long value, string text, string description)
            : this(value, 0, text, description)
        {
        }

        public FilterItem(long value, long mask, string text, string description)
        {
            Value = value;
            Mask = mask;
            Text = text;
            Description = description;
        }

        public long Value { get; set; }

        public long Mask { get; set; }

        public string Text { get; set; }

        public string Description { get; set; }

        public bool IsSelected { get; set; }

        /// <summary>
        /// The filter popup shows the item by its text.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// The choices a filter offers.
    /// </summary>
    public class FilterItemList : List<FilterItem>
    {
    }
}
