using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.RemoteManagement.Services
{
    /// <summary>
    /// This static class is storing extensions for the remote management message class
    /// </summary>
    public static class RecomMessageExtension
    {
        /// <summary>
        /// This metod extends the remote management messages for RCOMM
        /// </summary>
        /// <param name="rm">Remote management message</param>
        /// <param name="msg">Decoded message string</param>
        public static void AddMessage(this RemanMessage rm, string msg)
        {
            // The first message is stored as is; later ones are appended on new lines so a decode
            // builds up a multi-line text.
            if (rm.DecodedMessage == string.Empty)
                rm.DecodedMessage = msg;
            else
                rm.DecodedMessage = rm.DecodedMessage + '\n' + msg;
        }
    }
}
