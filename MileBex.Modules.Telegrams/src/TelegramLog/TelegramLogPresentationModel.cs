using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Network;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Kernel.Services;
using MileBex.Modules.Telegrams.Interfaces;
using MileBex.Modules.Telegrams.Models;
using MileBex.Modules.Telegrams.TelegramLog.Filters;

namespace MileBex.Modules.Telegrams.TelegramLog
{
    /// <summary>
    /// The telegram log: the kernel's received and sent events, shown through the filters.
    /// </summary>
    public class TelegramLogPresentationModel : ITelegramLogPresentationModel
    {
        private readonly List<IFilterProvider> _filters;

        public TelegramLogPresentationModel(ITelegramLogView view, ITelegramService telegramService, INetworkNodesService nodesService, IEventAggregator eventAggregator)
        {
            ChoiceFilter = new ChoiceFilter();
            DirectionFilter = new DirectionFilter();
            IDFilter = new IDFilter(nodesService);
            StatusFilter = new StatusFilter();
            RegExFilter = new RegExFilter();
            // Filters are checked in this order, and the first one that rejects a row stops the
            // check.
            _filters = new List<IFilterProvider> { ChoiceFilter, DirectionFilter, IDFilter, StatusFilter, RegExFilter };

            // A view over the shared kernel log; Passes is applied to each row.
            Events = new ListCollectionView(telegramService.GetEventLog());
            Events.Filter = Passes;
            // View is read when the log changes, not when subscribing, so scrolling follows
            // whatever view is set.
            telegramService.GetEventLog().CollectionChanged += (sender, e) => View.AutoscrollRefresh();
            // Without keepSubscriberReferenceAlive, the event holds this model only weakly.
            eventAggregator.GetEvent<NetworkNodeSelectedEvent>().Subscribe(OnNodeSelected, ThreadOption.UIThread);

            View = view;
            View.SetModel(this);
        }

        public ITelegramLogView View { get; private set; }

        public ICollectionView Events { get; private set; }

        public ChoiceFilter ChoiceFilter { get; private set; }

        public DirectionFilter DirectionFilter { get; private set; }

        public IDFilter IDFilter { get; private set; }

        public StatusFilter StatusFilter { get; private set; }

        public RegExFilter RegExFilter { get; private set; }

        /// <summary>
        /// Sets the filter to the items ticked and keeps the rows every active filter passes.
        /// </summary>
        public void ApplyFilter(IFilterProvider filter, IEnumerable<FilterItem> items)
        {
            filter.SetFilter(items);
            Events.Refresh();
        }

        public void RemoveFilter(IFilterProvider filter)
        {
            filter.RemoveFilter();
            Events.Refresh();
        }

        /// <summary>
        /// A row is shown only if every filter passes it.
        /// </summary>
        private bool Passes(object item)
        {
            Telegram telegram = item as Telegram;
            foreach (IFilterProvider filter in _filters)
            {
                // Telegrams go through Predicate; other kernel events go through PredicateEvent.
                if (telegram != null ? !filter.Predicate(telegram) : !filter.PredicateEvent((DolphinEvent)item))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The ID filter's "selected node" item follows the node selected in the node list.
        /// </summary>
        private void OnNodeSelected(NetworkNode node)
        {
            // -1 stands for no selection. The rows are refreshed only when the selected-node
            // filter is active, since no other filter depends on it.
            IDFilter.SelectedNodeID = node == null ? -1 : node.ID;
            if (IDFilter.IsSelectedNodeFilter())
                Events.Refresh();
        }
    }
}
