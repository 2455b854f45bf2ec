/*
 * Filters events by regular expressions matched against the text an EventDecoderConverter produces
 * for each event. SetFilter compiles the Text of every ticked item into a pattern. PredicateEvent
 * passes an event when any pattern matches or when no pattern is set, and Predicate routes
 * telegrams through the same check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Telegrams.Converters;
using MileBex.Modules.Telegrams.Models;

namespace MileBex.Modules.Telegrams.TelegramLog.Filters
{
   
	public class RegExFilter: IFilterProvider
	{
      private List<Models.FilterItem> _allItems = new FilterItemList();

      public List<Regex> patterns;

      
			private EventDecoderConverter _converter = new EventDecoderConverter();

		public RegExFilter()
		{
			_allItems.Add(new Models.FilterItem(0, Strings.HeaderContains, ""));
      _allItems.Add(new Models.FilterItem(0, Strings.InfoContains, ""));
      _allItems.Add(new Models.FilterItem(0, Strings.TextContains, ""));
      _allItems.Add(new Models.FilterItem(0, Strings.EventCodeMatch, ""));

			patterns = new List<Regex>();
		}
    public IEnumerable<Models.FilterItem> GetItems()
	  {
	    return _allItems;
	  }

		public bool SetFilter(IEnumerable<Models.FilterItem> items)
		{
			patterns.Clear();
      // An invalid pattern leaves the filter empty after the Clear, so it passes everything.
      try
      {
        // Each item's Text is used as the pattern itself, and which item was ticked does not
        // change how its pattern is matched.
        patterns = items.Where(i => i.IsSelected).Select(i => new Regex(i.Text)).ToList();
      }
      catch (ArgumentException)
      {
      }
      return patterns.Count != 0;
		}

		public void RemoveFilter()
		{
			patterns.Clear();
		}

		public bool Predicate(Telegram t)
		{
			return PredicateEvent( t );
		}

		public bool PredicateEvent(DolphinEvent ev)
		{
			if (patterns.Count == 0)
				return true;

			var s = _converter.Convert(ev, null, null, null) as string;

			// The patterns are combined with OR, so the first match ends the loop.
			foreach (var regex in patterns)
			{
				if (regex.IsMatch(s))
					return true;
			}

			return false;
			
		}
	}
}
