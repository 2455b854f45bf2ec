using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Microsoft.Practices.Composite.Events;
using MileBex.Modules.Kernel;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Network;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Kernel.Services;
using Unity;
using Xunit;

namespace MileBex.Tests
{
    public class Kernel2Tests
    {
        private readonly IUnityContainer container;
        private readonly IEventAggregator events;

        public Kernel2Tests()
        {
            // Subscribers are then called in order on the publishing thread, so each assertion
            // sees the effects of the publish before it.
            SynchronizationContext.SetSynchronizationContext(null);
            container = Bootstrapper.CreateContainer();
            new KernelModule(container).Initialize();
            events = container.Resolve<IEventAggregator>();
        }

        private void Receive(uint id, int dBm)
        {
            // A telegram with only an ID and a dBm is enough to create or update a node.
            events.GetEvent<DolphinEventReceivedEvent>().Publish(new Telegram { ID = id, dBm = dBm });
        }

        [Fact]
        public void AReceivedTelegramCreatesItsNodeAndTheNextUpdatesIt()
        {
            INetworkNodesService nodes = container.Resolve<INetworkNodesService>();
            Receive(0x0180A1B2, -70);
            Assert.Equal(-70, nodes.GetNetworkNode(0x0180A1B2).dBm);
            Receive(0x0180A1B2, -55);
            // A second telegram from the same ID updates the node rather than adding another.
            Assert.Equal(-55, Assert.Single(nodes.GetNetworkNodes()).dBm);
        }

        [Fact]
        public void AnUnknownNodeIsNullUnlessCreated()
        {
            INetworkNodesService nodes = container.Resolve<INetworkNodesService>();
            // Without the create flag, an unknown ID gives null.
            Assert.Null(nodes.GetNetworkNode(7));
            NetworkNode node = nodes.GetNetworkNode(7, true);
            Assert.Same(node, nodes.GetNetworkNode(7));
        }

        [Fact]
        public void SetExtensionRaisesNodeExtensionsAndNullRemovesIt()
        {
            NetworkNode node = new NetworkNode(1, "");
            List<string> changed = new List<string>();
            node.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            string extension = "profile";
            node.SetExtension(extension);
            Assert.Same(extension, node.GetExtension<string>());
            // The type argument must be explicit, since null gives nothing to infer it from.
            node.SetExtension<string>(null);
            Assert.Null(node.GetExtension<string>());
            // Setting and removing each raise NodeExtensions once.
            Assert.Equal(new[] { "NodeExtensions", "NodeExtensions" }, changed);
        }

        [Fact]
        public void TheLogDropsTheOldestPastMaximalEventCount()
        {
            ITelegramService log = container.Resolve<ITelegramService>();
            // Sends MaximalEventCount + 1 telegrams with IDs 0 to the maximum; ID 0 is the oldest
            // and must be the one dropped.
            for (uint i = 0; i <= log.MaximalEventCount; i++)
                Receive(i, 0);
            Assert.Equal(log.MaximalEventCount, log.GetEventLog().Count);
            Assert.Equal(1u, ((Telegram)log.GetEventLog()[0]).ID);
        }

        [Fact]
        public void SelectingANodePublishesItAndFillsItsTelegramList()
        {
            // the service subscribes on the UI thread: with no context there, it is called in order
            SynchronizationContext.SetSynchronizationContext(null);
            ISelectedNodeService selected = container.Resolve<ISelectedNodeService>();
            object published = null;
            events.GetEvent<NetworkNodeSelectedEvent>().Subscribe(node => published = node);
            Receive(0xA, -60);
            Receive(0xB, -61);
            // Telegrams from A before selection must be in its list, and B's must not.
            Receive(0xA, -62);
            NetworkNode a = container.Resolve<INetworkNodesService>().GetNetworkNode(0xA);
            selected.SelectedNode = a;
            // A telegram arriving after selection is appended too, giving -60, -62, -63.
            Receive(0xA, -63);
            Assert.Same(a, published);
            Assert.Equal(new[] { -60, -62, -63 }, selected.TelegramList.ConvertAll(t => t.dBm));
        }

        [Theory]
        [InlineData(0x00B, "EnOcean")]
        [InlineData(0x555, "Unknown manufacturer")]
        public void GetManufacturerNamesTheID(int id, string name)
        {
            Assert.Equal(name, container.Resolve<IRenleZoService>().GetManufacturer(id));
        }
    }
}
