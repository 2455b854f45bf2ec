using System.Collections.Generic;

namespace MileBex.Modules.Kernel.Protocol
{
    /// <summary>
    /// A device description file: the device's parameters and, per EEP it links, the parameters
    /// of each incoming and outgoing link.
    /// </summary>
    public class DeviceDescriptionItem
    {
        public DeviceDescriptionItem()
        {
            DeviceParameters = new List<ConfigParameterItem>();
            LinkedParametersIncoming = new Dictionary<EEPType, List<ConfigParameterItem>>();
            LinkedParametersOutgoing = new Dictionary<EEPType, List<ConfigParameterItem>>();
        }

        public uint ProductID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public List<ConfigParameterItem> DeviceParameters { get; private set; }

        public Dictionary<EEPType, List<ConfigParameterItem>> LinkedParametersIncoming { get; private set; }

        public Dictionary<EEPType, List<ConfigParameterItem>> LinkedParametersOutgoing { get; private set; }
    }
}
