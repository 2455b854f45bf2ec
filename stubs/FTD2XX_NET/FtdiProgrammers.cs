// Stand-in for FTDI's D2XX driver (FTD2XX_NET), which no registry serves: it answers which serial
// port has an FTDI programmer. Without the driver no programmer is found, unless a device
// stand-in (the gateway stand-in) declares itself one.
using System.Collections.Generic;

namespace FTD2XX_NET
{
    /// <summary>
    /// The FTDI programmers attached, by the serial port they sit on.
    /// </summary>
    public static class FtdiProgrammers
    {
        private static readonly Dictionary<string, string> programmers = new Dictionary<string, string>();

        /// <summary>
        /// Declares an FTDI programmer named programmerPort on the serial port port.
        /// </summary>
        public static void Attach(string port, string programmerPort)
        {
            lock (programmers)
                programmers[port] = programmerPort;
        }

        public static void Detach(string port)
        {
            lock (programmers)
                programmers.Remove(port);
        }

        /// <summary>
        /// The programmer on the port, "" when there is none.
        /// </summary>
        public static string GetProgrammerPort(string port)
        {
            string programmerPort;
            lock (programmers)
                return programmers.TryGetValue(port, out programmerPort) ? programmerPort : "";
        }
    }
}
