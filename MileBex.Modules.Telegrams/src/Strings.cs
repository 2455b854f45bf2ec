using System.Resources;
using System.Runtime.CompilerServices;

namespace MileBex.Modules.Telegrams
{
    /// <summary>
    /// The texts the telegram-log filters show, read from Strings.resx.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// This must match the namespace-qualified name of the embedded Strings.resx, or every
        /// lookup throws.
        /// </summary>
        private static readonly ResourceManager resourceManager = new ResourceManager("MileBex.Modules.Telegrams.Strings", typeof(Strings).Assembly);

        public static string IncomingOutgoing { get { return Get(); } }
        public static string IncomingOutgoing_Description { get { return Get(); } }
        public static string IncomingOnly { get { return Get(); } }
        public static string IncomingOnly_Description { get { return Get(); } }
        public static string OutgoingOnly { get { return Get(); } }
        public static string OutgoingOnly_Description { get { return Get(); } }
        public static string OutgoingDiscarded { get { return Get(); } }
        public static string OutgoingDiscarded_Description { get { return Get(); } }
        public static string NotDefined { get { return Get(); } }
        public static string SelectedNode { get { return Get(); } }
        public static string SelectedNode_Description { get { return Get(); } }
        public static string HeaderContains { get { return Get(); } }
        public static string InfoContains { get { return Get(); } }
        public static string TextContains { get { return Get(); } }
        public static string EventCodeMatch { get { return Get(); } }
        public static string RepeatingTelegram_Yes { get { return Get(); } }
        public static string RepeatingTelegram_No { get { return Get(); } }
        public static string RepeatingTelegram_Second { get { return Get(); } }
        public static string ACD_Request { get { return Get(); } }
        public static string ACD_Request_Description { get { return Get(); } }
        public static string ACD_Confirm { get { return Get(); } }
        public static string ACD_Confirm_Description { get { return Get(); } }
        public static string UserAttention_No { get { return Get(); } }
        public static string UserAttention_Yes { get { return Get(); } }

        /// <summary>
        /// The key is the calling property's name, so property names must stay equal to the resx
        /// entry names. A missing entry yields null.
        /// </summary>
        private static string Get([CallerMemberName] string name = null)
        {
            return resourceManager.GetString(name);
        }
    }
}
