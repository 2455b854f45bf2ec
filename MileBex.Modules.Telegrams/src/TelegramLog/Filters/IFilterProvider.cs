using System.Collections.Generic;
using MileBex.Modules.Telegrams.Models;
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.Telegrams.TelegramLog.Filters
{
    /// <summary>
    /// Filter Provider
    /// </summary>
    public interface IFilterProvider
    {
        /// <summary>
        /// Gets the filter items.
        /// </summary>
        /// <returns>A sequence of filter items</returns>
        IEnumerable<FilterItem> GetItems();

        /// <summary>
        /// Sets the filter to block items in list.
        /// </summary>
        /// <param name="list">The list.</param>
        bool SetFilter(IEnumerable<FilterItem> list);

        /// <summary>
        /// Removes the filter.
        /// </summary>
        void RemoveFilter();

        /// <summary>
        /// Predicates the specified ev.
        /// </summary>
        /// <param name="ev">The ev.</param>
        bool Predicate(Telegram ev);

        /// <summary>
        /// Predicates the specified ev.
        /// </summary>
        /// <param name="ev">The ev.</param>
        bool PredicateEvent(DolphinEvent ev);
    }
}
