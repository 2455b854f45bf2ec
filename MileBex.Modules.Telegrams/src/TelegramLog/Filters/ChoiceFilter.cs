/*
 * Filters logged telegrams by their Choice byte. The constructor builds a fixed list of filter
 * items, each pairing a Choice value with a display name and a description from resources.
 * GetItems hands that list out for selection, SetFilter reads back which items are selected, and
 * Predicate tests each telegram against those values. RemoveFilter empties the selection, so
 * Predicate lets every telegram through again.
 */
using System;
using MileBex.Modules.Telegrams.Models;
using MileBex.Modules.Telegrams.Properties;
using MileBex.Modules.Kernel.Protocol;
using System.Collections.Generic;
using System.Linq;

namespace MileBex.Modules.Telegrams.TelegramLog.Filters
{
    public class ChoiceFilter : IFilterProvider
    {
        List<FilterItem> _items = new FilterItemList();
        /// <summary>
        /// Holds the Choice bytes that pass; an empty list means no filtering, not that nothing
        /// passes.
        /// </summary>
        public List<byte> selectedChoices;

        public ChoiceFilter()
        {
            _items.Add(new FilterItem(0xf6, Resources.RPS, Resources.RPS_Desc));
            _items.Add(new FilterItem(0xd5, Resources.Ppl1BS, Resources.Ppl1BS_Desc));
            _items.Add(new FilterItem(0xa5, Resources.Ppl4BS, Resources.Ppl4BS_Desc));
            _items.Add(new FilterItem(0xa3, Resources.DPL4BS, Resources.DPL4BS_Desc));
            _items.Add(new FilterItem(0xa4, Resources.UPL4BS, Resources.UPL4BS_Desc));
            _items.Add(new FilterItem(0xc5, Resources.SmartAck, Resources.SmartAck_Desc));
            _items.Add(new FilterItem(0xc7, Resources.MSC7c, Resources.MSC7c_Desc));
            _items.Add(new FilterItem(0xc6, Resources.MSC7c6, Resources.MSC7c6_Desc));
            _items.Add(new FilterItem(0xa7, Resources.VLD, Resources.VLD_Desc));
            _items.Add(new FilterItem(0xd0, Resources.UTE_Query, Resources.UTE_Query_Desc));
            _items.Add(new FilterItem(0xd1, Resources.UTE_Resp, Resources.UTE_Resp_Desc));
            _items.Add(new FilterItem(0xd2, Resources.ChoiceD2, Resources.ChoiceD2_Desc));
            _items.Add(new FilterItem(0xd4, Resources.ChoiceD4, Resources.ChoiceD4_Desc));
            _items.Add(new FilterItem(0x40, Resources.CMD_Write, Resources.CMD_Write_Desc));
            _items.Add(new FilterItem(0x30, Resources.CMD_Query, Resources.CMD_Query_Desc));
            _items.Add(new FilterItem(0x31, Resources.CMD_Resp, Resources.CMD_Resp_Desc));            
            _items.Add(new FilterItem(0x32, Resources.Choice32, Resources.Choice32_Desc));
            _items.Add(new FilterItem(0x35, Resources.Choice35, Resources.Choice35_Desc));
            _items.Add(new FilterItem(0xB0, Resources.RPSPhy_Data, Resources.RPSPhy_Data_Desc));
            _items.Add(new FilterItem(0xB1, Resources.Ppl1BSPhy_Data, Resources.Ppl1BSPhy_Data_Desc));
            _items.Add(new FilterItem(0xB2, Resources.Ppl4BSPhy_Data, Resources.PPl4BSPhy_Desc));
            _items.Add(new FilterItem(0xB3, Resources.DPP_Data, Resources.DPP_Data_Desc));
            selectedChoices = new List<byte>();
        }

        public IEnumerable<FilterItem> GetItems()
        {
            return _items;
        }

        public bool SetFilter(IEnumerable<FilterItem> items)
        {
            // Each selected item's Value is cast to byte. The return value reports whether
            // anything was selected, so an empty selection gives false and leaves the filter
            // passing everything.
            selectedChoices = items.Where(c => c.IsSelected).Select(c => (byte)c.Value).ToList();
            return selectedChoices.Count != 0;
        }

        public void RemoveFilter()
        {
            selectedChoices.Clear();
        }

        public bool Predicate(MileBex.Modules.Kernel.Protocol.Telegram ev)
        {
            if (selectedChoices.Count == 0)
                return true;

            // A null telegram is rejected only when a selection is active; with no selection, the
            // check above has already returned true.
            if (ev == null)
                return false;

            return selectedChoices.Contains(ev.Choice);
        }

        /// <summary>
        /// Events are not filtered by choice here, so every event passes.
        /// </summary>
        public bool PredicateEvent(MileBex.Modules.Kernel.Protocol.DolphinEvent ev)
        {
            return true;
        }
    }
}
