/*
 * Chooses the byte source for an item's value: status-flagged numeric items read the status bytes,
 * and all others read the data bytes.
 */
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.GP.Services {
    public static class GenericItemExtensions {
        public static object GetValue(this GenericItem item, byte[] rawData, byte[] status) {
            return item is NumericItem && ((NumericItem)item).IsStatus ? item.GetValue(status) : item.GetValue(rawData);
        }
    }
}
