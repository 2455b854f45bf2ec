using System.Resources;
using System.Runtime.CompilerServices;

namespace MileBex.Modules.Telegrams.Properties
{
    /// <summary>
    /// The texts of the choice filter, read from Resources.resx.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// The base name must match the namespace-qualified name of the embedded Resources.resx. If
        /// it does not, lookups throw MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager resourceManager = new ResourceManager("MileBex.Modules.Telegrams.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// Each read looks the text up again for the current UI culture; nothing is cached.
        /// </summary>
        public static string RPS { get { return Get(); } }
        public static string RPS_Desc { get { return Get(); } }
        public static string Ppl1BS { get { return Get(); } }
        public static string Ppl1BS_Desc { get { return Get(); } }
        public static string Ppl4BS { get { return Get(); } }
        public static string Ppl4BS_Desc { get { return Get(); } }
        public static string DPL4BS { get { return Get(); } }
        public static string DPL4BS_Desc { get { return Get(); } }
        public static string UPL4BS { get { return Get(); } }
        public static string UPL4BS_Desc { get { return Get(); } }
        public static string SmartAck { get { return Get(); } }
        public static string SmartAck_Desc { get { return Get(); } }
        public static string MSC7c { get { return Get(); } }
        public static string MSC7c_Desc { get { return Get(); } }
        public static string MSC7c6 { get { return Get(); } }
        public static string MSC7c6_Desc { get { return Get(); } }
        public static string VLD { get { return Get(); } }
        public static string VLD_Desc { get { return Get(); } }
        public static string UTE_Query { get { return Get(); } }
        public static string UTE_Query_Desc { get { return Get(); } }
        public static string UTE_Resp { get { return Get(); } }
        public static string UTE_Resp_Desc { get { return Get(); } }
        public static string ChoiceD2 { get { return Get(); } }
        public static string ChoiceD2_Desc { get { return Get(); } }
        public static string ChoiceD4 { get { return Get(); } }
        public static string ChoiceD4_Desc { get { return Get(); } }
        public static string CMD_Write { get { return Get(); } }
        public static string CMD_Write_Desc { get { return Get(); } }
        public static string CMD_Query { get { return Get(); } }
        public static string CMD_Query_Desc { get { return Get(); } }
        public static string CMD_Resp { get { return Get(); } }
        public static string CMD_Resp_Desc { get { return Get(); } }
        public static string Choice32 { get { return Get(); } }
        public static string Choice32_Desc { get { return Get(); } }
        public static string Choice35 { get { return Get(); } }
        public static string Choice35_Desc { get { return Get(); } }
        public static string RPSPhy_Data { get { return Get(); } }
        public static string RPSPhy_Data_Desc { get { return Get(); } }
        public static string Ppl1BSPhy_Data { get { return Get(); } }
        public static string Ppl1BSPhy_Data_Desc { get { return Get(); } }
        public static string Ppl4BSPhy_Data { get { return Get(); } }
        public static string PPl4BSPhy_Desc { get { return Get(); } }
        public static string DPP_Data { get { return Get(); } }
        public static string DPP_Data_Desc { get { return Get(); } }

        /// <summary>
        /// CallerMemberName makes the calling property's own name the resource key. Renaming a
        /// property therefore changes which entry it reads, and a name with no entry returns null.
        /// </summary>
        private static string Get([CallerMemberName] string name = null)
        {
            return resourceManager.GetString(name);
        }
    }
}
