/*
 * Filters telegrams by bits of their status. Each ticked item becomes a mask and an expected
 * value. Predicate passes a telegram when the masked status equals the value for at least one of
 * them, or when nothing is ticked.
 */
using System.Collections.Generic;
using System.Linq;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Telegrams.Models;

namespace MileBex.Modules.Telegrams.TelegramLog.Filters

{
   
	public class StatusFilter : IFilterProvider
	{
      private List<Models.FilterItem> _allItems = new FilterItemList();
		/// <summary>
		/// A bit test in which only the bits set in Mask are compared with Value.
		/// </summary>
		struct Status
		{
			public byte Mask;
			public byte Value;

			public Status(byte mask, byte value)
			{
				Mask = mask;
				Value = value;
			}
		}

		private List<Status> _selectedStatuses;

		public StatusFilter()
		{
			_allItems.Add(new Models.FilterItem(0, 0xf,Strings.RepeatingTelegram_Yes, ""));
			_allItems.Add(new Models.FilterItem(1, 0xf,Strings.RepeatingTelegram_No, ""));
			_allItems.Add(new Models.FilterItem(2, 0xf,Strings.RepeatingTelegram_Second, "")); 
			_allItems.Add(new Models.FilterItem(0, 0x10, Strings.ACD_Request, Strings.ACD_Request_Description )); 
			_allItems.Add(new Models.FilterItem(0x10,0x10, Strings.ACD_Confirm, Strings.ACD_Confirm_Description)); 
			_allItems.Add(new Models.FilterItem(0,0x80, Strings.UserAttention_No, "")); 
			_allItems.Add(new Models.FilterItem(0x80, 0x80, Strings.UserAttention_Yes, "")); 

			_selectedStatuses = new List<Status>();

		}
	  public IEnumerable<Models.FilterItem> GetItems()
	  {
	    return _allItems;
	  }
		public bool SetFilter(IEnumerable<Models.FilterItem> items)
		{
			// Mask and Value are both narrowed to bytes when the selection is replaced.
			_selectedStatuses = items.Where(i => i.IsSelected).Select(i => new Status((byte)i.Mask, (byte)i.Value)).ToList();
			return _selectedStatuses.Count != 0;
		}

		public void RemoveFilter()
		{
			_selectedStatuses.Clear();
		}

		public bool Predicate(Telegram ev)
		{
			if (_selectedStatuses.Count == 0)
				return true;

			var status = ev.Status;

			foreach (var s in _selectedStatuses)
			{
				// Example: with Mask 0x10 and Value 0x10, a status of 0x13 gives 0x13 & 0x10 =
				// 0x10, which is a match, while a status of 0x03 gives 0, which is not.
				if ((status & s.Mask) == s.Value)
					return true;
			}

			return false;
		}

    public bool PredicateEvent(DolphinEvent ev)
    {
      return true;
    }
	}
}
