using System;
using System.Reflection;
using System.Threading;
using GatewayStandIn;
using Microsoft.Practices.Composite.Events;
using MileBex.Infrastructure.Events;
using MileBex.Modules.Communication.Connections;
using MileBex.Modules.Kernel;
using MileBex.Modules.Kernel.Services;
using Unity;
using Xunit;

namespace MileBex.Tests
{
    /// <summary>
    /// The connections bar (MileBex.Modules.Communication) and the connection it opens, on the gateway stand-in.
    /// </summary>
    public class CommunicationTests : IDisposable
    {
        private readonly Gateway gateway = new Gateway();

        public void Dispose()
        {
            gateway.Dispose();
        }

        /// <summary>
        /// The view the bar talks to; Scanned is set when a port scan ends.
        /// </summary>
        private class ConnectionsView : IConnectionsView
        {
            /// <summary>
            /// Set once SetWorking(false) reports that a port scan has ended.
            /// </summary>
            public readonly ManualResetEventSlim Scanned = new ManualResetEventSlim();

            public void SetModel(IConnectionsPresentationModel model)
            {
            }

            public void DropDownPort()
            {
            }

            public void SetWorking(bool isWorking)
            {
                if (!isWorking)
                    Scanned.Set();
            }
        }

        [Fact]
        public void OpeningAPortThatCannotBeOpenedLeavesItDisabled()
        {
            // No port of this name exists. OpenCommand absorbs the failure and leaves the
            // connection DISABLED; Open(false) throws it.
            SerialConnection connection = new SerialConnection { Port = gateway.PortName + "-gone" };
            connection.OpenCommand.Execute(null);
            Assert.Equal(ConnectionState.DISABLED, connection.State);
            Assert.False(connection.IsConnected);
            Assert.ThrowsAny<Exception>(() => connection.Open(false));
        }

        [Fact]
        public void AGatewayGoneUnderAnOpenConnectionEndsItsReaderAndCloseStillCloses()
        {
            // a gateway of its own, so that the fixture's is not disposed twice
            Gateway unplugged = new Gateway();
            SerialConnection connection = new SerialConnection { Port = unplugged.PortName };
            connection.OpenCommand.Execute(null);
            Assert.True(connection.IsConnected);
            // The private reader field is found by name; renaming it breaks this test.
            Thread reader = (Thread)typeof(SerialConnection).GetField("reader", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connection);

            unplugged.Dispose();
            // The reader must end on its own within 30 s once the port disappears; Close must
            // still succeed afterwards.
            Assert.True(reader.Join(30000));
            connection.Close();
            Assert.False(connection.IsConnected);
        }

        [Fact]
        public void F5ProbesAndOpensTheSelectedGatewayAndF6ClosesIt()
        {
            IUnityContainer container = Bootstrapper.CreateContainer();
            new KernelModule(container).Initialize();
            ConnectionsView view = new ConnectionsView();
            container.RegisterInstance<IConnectionsView>(view);
            container.RegisterType<IConnectionsPresentationModel, ConnectionsPresentationModel>();
            ConnectionsPresentationModel bar = (ConnectionsPresentationModel)container.Resolve<IConnectionsPresentationModel>();
            // the first scan, of this machine's ports, may choose a selection: it ends first
            Assert.True(view.Scanned.Wait(30000));
            // the bar's buttons do nothing while no connection is selected
            bar.SelectedConnection = null;
            bar.OpenCommand.Execute(null);
            bar.CloseCommand.Execute(null);
            gateway.AppVersion = new byte[] { 2, 11, 1, 0 };
            gateway.ChipID = 0x0180ABCD;
            gateway.AppDescription = "GATEWAYCTRL";
            // The service comes from the container so that the bar and the connection use the same
            // one.
            SerialConnection connection = new SerialConnection { Port = gateway.PortName, Service = (CommunicationService)container.Resolve<ICommunicationService>() };
            bar.SelectedConnection = connection;
            KeyPressedEvent keys = container.Resolve<IEventAggregator>().GetEvent<KeyPressedEvent>();

            // The asserts follow directly, so F5 must probe and open before Publish returns.
            keys.Publish("F5");
            Assert.Equal(new[] { "GATEWAYCTRL", "2.11.1.0", " ID: 0180ABCD" }, new[] { connection.AppName, connection.AppVersion, connection.ChipID });
            Assert.Equal(ConnectionState.GATEWAY, connection.State);
            Assert.True(connection.IsConnected);
            keys.Publish("F6");
            Assert.False(connection.IsConnected);
        }
    }
}
