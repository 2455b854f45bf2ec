/*
 * Filters telegrams by direction. The selectable items carry direction codes, SetFilter stores the
 * codes of the ticked ones, and Predicate lets a telegram through when its EventDirection is among
 * them or when nothing is selected.
 */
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

		public List<byte> selectedDirections;

      public DirectionFilter()
		{
			_allItems.Add( new Models.FilterItem(1, Strings.IncomingOutgoing, Strings.IncomingOutgoing_Description) );
			_allItems.Add( new Models.FilterItem(3, Strings.IncomingOnly, Strings.IncomingOnly_Description) );
			_allItems.Add( new Models.FilterItem(0, Strings.OutgoingOnly, Strings.OutgoingOnly_Description) );
        _allItems.Add( new Models.FilterItem(2, Strings.OutgoingDiscarded, Strings.OutgoingDiscarded_Description) );

			selectedDirections = new List<byte>();
		}
	  public IEnumerable<Models.FilterItem> GetItems()
	  {
	    return _allItems;
	  }

		public bool SetFilter(IEnumerable<Models.FilterItem> items)
		{
			// Replaces the previous selection outright, and each item's Value is narrowed to a
			// byte so it can be compared with the telegram's direction.
			selectedDirections = items.Where(i => i.IsSelected).Select(i => (byte)i.Value).ToList(); 
			return selectedDirections.Count != 0;
		}
		public void RemoveFilter()
		{
			selectedDirections.Clear();
		}
		public bool Predicate(Telegram ev)
		{
			if (selectedDirections.Count == 0)
				return true;
			return selectedDirections.Contains((byte)ev.EventDirection);
		}

    /// <summary>
    /// Events that are not telegrams are never filtered out by direction.
    /// </summary>
    public bool PredicateEvent(DolphinEvent ev)
    {
      return true;
		}
	}
}
