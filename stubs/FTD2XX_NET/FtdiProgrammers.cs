// Stand-in for FTDI's D2XX driver (FTD2XX_NET), which no registry serves: it answers which serial
// port has an FTDI programmer. Without the driver no programmer is found.
namespace FTD2XX_NET
{
    /// <summary>
    /// The FTDI programmers attached, by the serial port they sit on.
    /// </summary>
    public static class FtdiProgrammers
    {
        /// <summary>
        /// The programmer on the port, "" when there is none.
        /// </summary>
        public static string GetProgrammerPort(string port)
        {
            return "";
        }
    }
}
