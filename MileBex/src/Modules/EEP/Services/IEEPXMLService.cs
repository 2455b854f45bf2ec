using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.EEP.Services
{
    public interface IEEPXMLService
    {
        void InterpretData(EEPProfile profile, GenericItem type, Telegram t, bool addValues);
        /// <summary>
        /// Profiles are looked up by the rorg, func and type triple.
        /// </summary>
        GenericItem GetProfile(int rorg, int func, int type);

        // Load one single XML Configuration file into the complete configuration tree.
        GenericItem LoadXML(string xmlFile);
    }
}
