using System;
using System.Collections.Concurrent;
using System.Text;
using GatewayStandIn;
using Microsoft.Practices.Composite.Events;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Kernel.Services;
using Xunit;

namespace MileBex.Tests
{
    /// <summary>
    /// The kernel calls of the connections bar (ConnectionsPresentationModel loads WPF, which does
    /// not run here), made as it makes them, on the gateway stand-in.
    /// </summary>
    public class CommunicationTests : IDisposable
    {
        private readonly Gateway gateway = new Gateway();

        public void Dispose()
        {
            gateway.Dispose();
        }

        /// <summary>
        /// UpdateFirmwareInformation's calls: a fresh private channel on the port asks CO_RD_VERSION.
        /// </summary>
        private static PacketESP3 Probe(string port)
        {
            SerialConnection backChannel = new SerialConnection();
            Assert.NotEqual("", backChannel.PortFTDI);
            backChannel.Port = port;
            backChannel.Open(false);
            try
            {
                return backChannel.SendPacket(new PacketESP3(PacketType.CommonCommand, new byte[] { 3 }, null));
            }
            finally
            {
                backChannel.Close();
            }
        }

        [Fact]
        public void AProbedGatewayGivesNameVersionAndChipIDAndThenOpensThroughItsCommand()
        {
            gateway.AppVersion = new byte[] { 2, 6, 3, 0 };
            gateway.ChipID = 0x0181F00D;
            gateway.AppDescription = "GATEWAYCTRL";
            byte[] data = Probe(gateway.PortName).Data;

            Assert.Equal((byte)ReturnType.RET_OK, data[0]);
            Assert.Equal("GATEWAYCTRL", Encoding.ASCII.GetString(data, 17, Array.IndexOf(data, (byte)0, 17, 16) - 17));
            Assert.Equal("2.6.3.0", string.Format("{0}.{1}.{2}.{3}", data[1], data[2], data[3], data[4]));
            Assert.Equal(" ID: 0181F00D", string.Format(" ID: {0:X2}{1:X2}{2:X2}{3:X2}", data[9], data[10], data[11], data[12]));

            // OnOpenExecuted then opens the selection through its own command; DolphinEventReceived
            // looks at the first telegram's subtelegrams.
            EventAggregator aggregator = new EventAggregator();
            BlockingCollection<DolphinEvent> received = new BlockingCollection<DolphinEvent>();
            aggregator.GetEvent<DolphinEventReceivedEvent>().Subscribe(received.Add);
            SerialConnection selected = new SerialConnection { Port = gateway.PortName, Service = new CommunicationService(aggregator) };
            selected.OpenCommand.Execute("");
            gateway.Send(1, new byte[] { 0xF6, 0x30, 0, 0, 0, 1, 0x30 });
            DolphinEvent ev;
            Assert.True(received.TryTake(out ev, 2000));
            Assert.Empty(((Telegram)ev).SubtelegramList);
            selected.CloseCommand.Execute(null);
            Assert.False(selected.IsConnected);
        }

        [Fact]
        public void APortWithNoGatewayGivesRepeaterOrDisabled()
        {
            gateway.Answering = false;
            // no answer: REPEATER
            Assert.Null(Probe(gateway.PortName));
            // the open throws: DISABLED
            Assert.ThrowsAny<Exception>(() => Probe(gateway.PortName + "-gone"));
        }
    }
}
