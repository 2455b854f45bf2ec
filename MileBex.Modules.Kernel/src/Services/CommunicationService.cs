using System;
using System.Collections.Generic;
using System.IO.Ports;
using FTD2XX_NET;
using Microsoft.Practices.Composite.Events;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.Kernel.Services
{
    /// <summary>
    /// Keeps a connection per serial port, sends over the one opened active and publishes what
    /// it sends and receives.
    /// </summary>
    public class CommunicationService : ICommunicationService
    {
        private readonly IEventAggregator eventAggregator;
        private readonly Dictionary<string, SerialConnection> connections = new Dictionary<string, SerialConnection>();

        public CommunicationService(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// The open link to the gateway, null when none is open.
        /// </summary>
        internal SerialConnection ActiveConnection { get; set; }

        /// <summary>
        /// A port keeps its connection from one call to the next, so an open one stays as it is.
        /// </summary>
        public List<Connection> GetConnectionList()
        {
            List<Connection> list = new List<Connection>();
            foreach (string port in SerialPort.GetPortNames())
            {
                SerialConnection connection;
                if (!connections.TryGetValue(port, out connection))
                {
                    connection = new SerialConnection { Port = port, Service = this };
                    connections[port] = connection;
                }
                connection.PortFTDI = FtdiProgrammers.GetProgrammerPort(port);
                list.Add(connection);
            }
            return list;
        }

        /// <summary>
        /// A copy of the event is published as sent once the gateway has answered; it is marked
        /// OutgoingDiscarded when the gateway does not answer RET_OK.
        /// </summary>
        public DolphinEvent Write(DolphinEvent dolphinEvent)
        {
            SerialConnection connection = ActiveConnection;
            if (connection == null)
                return null;
            DolphinEvent sent = (DolphinEvent)dolphinEvent.Clone();
            sent.Timestamp = DateTime.Now;
            sent.EventDirection = EventDirection.Outgoing;
            PacketESP3 response = connection.SendPacket(dolphinEvent.ToPacket());
            if (response == null || response.Length == 0 || response.Data[0] != (byte)ReturnType.RET_OK)
                sent.EventDirection = EventDirection.OutgoingDiscarded;
            eventAggregator.GetEvent<DolphinEventSendEvent>().Publish(sent);
            return response;
        }

        internal void Receive(PacketESP3 packet)
        {
            eventAggregator.GetEvent<DolphinEventReceivedEvent>().Publish(DolphinEvent.FromPacket(packet));
        }
    }

    /// <summary>
    /// Sends remote-management messages through the communication service.
    /// </summary>
    public class RemoteManagementService : IRemoteManagementService
    {
        private readonly ICommunicationService communicationService;

        public RemoteManagementService(ICommunicationService communicationService)
        {
            this.communicationService = communicationService;
        }

        public DolphinEvent Write(RemanMessage message)
        {
            return communicationService.Write(message);
        }
    }
}
