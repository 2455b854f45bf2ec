using System.Collections.Generic;
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.Kernel.Services
{
    /// <summary>
    /// The link to the gateway: the connections to choose from and sending over the open one.
    /// </summary>
    public interface ICommunicationService
    {
        /// <summary>
        /// A connection for each serial port of the machine.
        /// </summary>
        List<Connection> GetConnectionList();

        /// <summary>
        /// Sends the event over the open connection and returns the gateway's response, or null
        /// when none came in time or no connection is open.
        /// </summary>
        DolphinEvent Write(DolphinEvent dolphinEvent);
    }

    /// <summary>
    /// Sends remote-management commands.
    /// </summary>
    public interface IRemoteManagementService
    {
        DolphinEvent Write(RemanMessage message);
    }

    /// <summary>
    /// What a probe found on a port: a gateway, a device that does not answer as one, or nothing
    /// that could be opened.
    /// </summary>
    public enum ConnectionState
    {
        GATEWAY,
        REPEATER,
        DISABLED
    }
}
