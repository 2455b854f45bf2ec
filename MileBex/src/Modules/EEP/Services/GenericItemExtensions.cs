/*
 * Adds an extension that picks which byte array a GenericItem reads its value from.
 */
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.EEP.Services
{
    public static class GenericItemExtensions
    {
        public static object GetValue(this GenericItem item, byte[] rawData, byte[] status)
        {
            // Only a NumericItem flagged IsStatus reads from status; every other item, including a
            // non-status NumericItem, reads rawData.
            if(item is NumericItem && ((NumericItem)item).IsStatus)
                return item.GetValue(status);
            else
                return item.GetValue(rawData);
        }
    }
}
