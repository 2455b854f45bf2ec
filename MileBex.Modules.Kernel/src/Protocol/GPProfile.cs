using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MileBex.Modules.Kernel.Network;

namespace MileBex.Modules.Kernel.Protocol
{
    /// <summary>
    /// A node's Generic Profile as its teach-in message described it: manufacturer, product ID,
    /// direction, the channel items and the items its telegrams gave values to.
    /// </summary>
    public class GPProfile : NodeExtensionBase
    {
        public GPProfile()
        {
            Name = "GP";
            Items = new ObservableCollection<GenericItem>();
            ItemSet = new HashSet<int>();
        }

        public GenericItem Profile { get; set; }

        public byte[] TeachInData { get; set; }

        public int RORG { get; set; }

        public int Manufacturer { get; set; }

        public int ProductID { get; set; }

        /// <summary>
        /// The direction bit of the teach-in header.
        /// </summary>
        public bool DataDir { get; set; }

        public ObservableCollection<GenericItem> Items { get; private set; }

        /// <summary>
        /// The idents of the items in Items.
        /// </summary>
        public HashSet<int> ItemSet { get; private set; }

        /// <summary>
        /// Two profiles are equal when they come from the same teach-in message.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as GPProfile;
            if (other == null || TeachInData == null || other.TeachInData == null)
                return false;
            return RORG == other.RORG && TeachInData.SequenceEqual(other.TeachInData);
        }

        public override int GetHashCode()
        {
            return TeachInData == null ? 0 : TeachInData.Aggregate(RORG, (hash, b) => hash * 31 + b);
        }
    }
}
