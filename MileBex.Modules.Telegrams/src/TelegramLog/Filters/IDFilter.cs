/*
 * Filters telegrams by sender ID. GetItems offers one item for each network node whose group is
 * undefined, plus a leading -1 item that stands for whichever node SelectedNodeID currently names.
 * SetFilter records the ticked IDs, and Predicate passes a telegram whose ID is recorded, or whose
 * ID equals SelectedNodeID when -1 is recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MileBex.Modules.Kernel.Network;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Kernel.Services;
using MileBex.Modules.Telegrams.Models;

namespace MileBex.Modules.Telegrams.TelegramLog.Filters
{

	public class IDFilter : IFilterProvider
	{
		private INetworkNodesService _networkNodesService;

		public HashSet<long> selectedIDs = new HashSet<long>();

		/// <summary>
		/// Starts at -1 and is read only when -1 is among selectedIDs.
		/// </summary>
		public long SelectedNodeID { get; set; }

    public IDFilter( INetworkNodesService nodesService )
		{
			_networkNodesService = nodesService;
			SelectedNodeID = -1;
		}

	  public IEnumerable<Models.FilterItem> GetItems()
	  {
      var nodes = _networkNodesService.GetNetworkNodes().Cast<NetworkNode>().Where(d => (d.Group == Strings.NotDefined)).ToList();
	    var list = nodes.Select(d => new Models.FilterItem(d.ID, d.Name, d.ID.ToString("X4"))).ToList();
      list.Insert(0, new Models.FilterItem(-1, Strings.SelectedNode, Strings.SelectedNode_Description));
	    // The ticks are restored from the last SetFilter choice, so a rebuilt list shows the
	    // current selection.
	    foreach (var filterItem in list)
	      filterItem.IsSelected = selectedIDs.Contains(filterItem.Value);

	    return list;
    }

    public bool SetFilter(IEnumerable<Models.FilterItem> items)
    {
      selectedIDs.Clear();
      foreach (var filterItem in items)
      {
        if (!filterItem.IsSelected)
          continue;
        selectedIDs.Add(filterItem.Value);
      }

      return selectedIDs.Count != 0;
		}

		public void RemoveFilter()
		{
			selectedIDs.Clear();
		}

		public bool IsSelectedNodeFilter()
		{
			return selectedIDs.Contains(-1);
		}

	  public bool Predicate(Telegram tel)
	  {
	    if (this.selectedIDs.Count == 0)
	      return true;
	    if (this.selectedIDs.Contains(tel.ID))
	      return true;
	    // Example: with selectedIDs holding only -1 and SelectedNodeID set to 0x1A2B, only
	    // telegrams with ID 0x1A2B pass.
	    if (this.selectedIDs.Contains(-1) && tel.ID == SelectedNodeID)
	      return true;
	    return false;
    }

    public bool PredicateEvent(DolphinEvent ev)
    {
      return true;
    }
	}
}
