using MileBex.Modules.GP.Services;
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.EEP.Services
{
    public partial class EEPXMLService
    {
        private GPXMLService itemInterpreter;

        /// <summary>
        /// Decodes one item of the current telegram, as GPXMLService decodes its items.
        /// </summary>
        private object InterpretData(GenericItem item)
        {
            if (itemInterpreter == null)
                itemInterpreter = new GPXMLService(m_EventAggregator, m_renlezoService, m_CommunicationService, m_NodeService);
            return itemInterpreter.InterpretData(item, data, status, addValues, time);
        }
    }
}
