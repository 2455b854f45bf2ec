using System.Collections.Generic;
using System.Collections.ObjectModel;
using MileBex.Modules.Kernel.Network;

namespace MileBex.Modules.Kernel.Protocol
{
    /// <summary>
    /// A node's EEP as its teach-in told it: RORG, FUNC, TYPE, manufacturer, the matching profile
    /// description and the items its telegrams gave values to.
    /// </summary>
    public class EEPProfile : NodeExtensionBase
    {
        public EEPProfile()
        {
            Name = "EEP";
            Items = new ObservableCollection<GenericItem>();
            ItemSet = new HashSet<int>();
        }

        public GenericItem Profile { get; set; }

        public int RORG { get; set; }

        public int Func { get; set; }

        public int Type { get; set; }

        public int Manufacturer { get; set; }

        public string LearnTelegramInfo { get; set; }

        public ObservableCollection<GenericItem> Items { get; private set; }

        /// <summary>
        /// The idents of the items in Items.
        /// </summary>
        public HashSet<int> ItemSet { get; private set; }
    }
}
