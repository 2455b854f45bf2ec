using System;
using GatewayStandIn;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Kernel.Services;
using Xunit;

namespace MileBex.Tests
{
    /// <summary>
    /// The kernel calls of the connections bar (ConnectionsPresentationModel loads WPF, which does
    /// not run here), made as it makes them, on the gateway stand-in. A probe of a gateway (name,
    /// version, chip ID) and the open through the connection's command take the path of
    /// KernelCommunicationTests.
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
