using System;
using System.Collections.Generic;
using System.Linq;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Telegrams.Models;

namespace MileBex.Modules.Telegrams.TelegramLog.Filters
{
	public class DirectionFilter : IFilterProvider
	{
      private List<Models.FilterItem> _allItems = new FilterItemList();

		public List<byte> list;

      public DirectionFilter()
		{
			_allItems.Add( new Models.FilterItem(1, Strings.IncomingOutgoing, Strings.IncomingOutgoing_Description) );
			_allItems.Add( new Models.FilterItem(3, Strings.IncomingOnly, Strings.IncomingOnly_Description) );
			_allItems.Add( new Models.FilterItem(0, Strings.OutgoingOnly, Strings.OutgoingOnly_Description) );
        _allItems.Add( new Models.FilterItem(2, Strings.OutgoingDiscarded, Strings.OutgoingDiscarded_Description) );

			list = new List<byte>();
		}
	  public IEnumerable<Models.FilterItem> GetItems()
	  {
	    return _allItems;
	  }

		public bool SetFilter(IEnumerable<Models.FilterItem> items)
		{
			// Replaces the selection with the chosen values. Returns false when nothing is chosen,
			// which leaves the filter passing everything.
			list = items.Where(i => i.IsSelected).Select(i => (byte)i.Value).ToList(); 
			return list.Count != 0;
		}
		public void RemoveFilter()
		{
			list.Clear();
		}
		public bool Predicate(Telegram ev)
		{
			// An empty selection disables the filter rather than hiding every telegram.
			if (list.Count == 0)
				return true;
			// The direction is cast to byte and compared with the item values 1, 3, 0 and 2.
			return list.Contains((byte)ev.EventDirection);
		}

    public bool PredicateEvent(DolphinEvent ev)
    {
      return true;
		}
	}
}
