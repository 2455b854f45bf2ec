using System.Linq;
using System.Threading;
using Microsoft.Practices.Composite.Events;
using MileBex.Modules.EEP.Services;
using MileBex.Modules.Kernel;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Kernel.Services;
using Unity;
using Xunit;

namespace MileBex.Tests
{
    /// <summary>
    /// Learning and decoding of EEP profiles, driven through the kernel's event aggregator as live
    /// telegrams would be.
    /// </summary>
    public class EEPTests
    {
        private const uint Sender = 0x0180A1B2;
        private readonly IUnityContainer container;

        public EEPTests()
        {
            // With no synchronization context, UI-thread subscribers run in order on the
            // publishing thread, so Receive can read the node as soon as Publish returns.
            SynchronizationContext.SetSynchronizationContext(null);
            container = Bootstrapper.CreateContainer();
            new KernelModule(container).Initialize();
            // as EEPModule makes it (its views do not load here)
            container.RegisterInstance<IEEPXMLService>(container.Resolve<EEPXMLService>());
        }

        /// <summary>
        /// Publishes a telegram from Sender, then returns that node's EEPProfile extension, which
        /// is null when the telegram set none.
        /// </summary>
        private EEPProfile Receive(byte choice, byte[] data)
        {
            container.Resolve<IEventAggregator>().GetEvent<DolphinEventReceivedEvent>().Publish(new Telegram { ID = Sender, Choice = choice, Data = data });
            return container.Resolve<INetworkNodesService>().GetNetworkNode(Sender).GetExtension<EEPProfile>();
        }

        [Theory]
        [InlineData(0xA5, new byte[] { 0x08, 0x28, 0x0B, 0x80 }, 0xA5, 2, 5, 0x00B)]
        [InlineData(0xD5, new byte[] { 0x00 }, 0xD5, 0, 1, 0x7FF)]
        [InlineData(0xD4, new byte[] { 0x80, 0xFF, 0x46, 0x00, 0x01, 0x02, 0xF6 }, 0xF6, 2, 1, 0x046)]
        public void ALearnTelegramSetsTheSendersEEPProfile(byte choice, byte[] data, int rorg, int func, int type, int manufacturer)
        {
            EEPProfile eep = Receive(choice, data);
            Assert.Equal(new[] { rorg, func, type, manufacturer }, new[] { eep.RORG, eep.Func, eep.Type, eep.Manufacturer });
        }

        /// <summary>
        /// Telegrams taken as data must leave the sender with no EEPProfile.
        /// </summary>
        [Theory]
        [InlineData(0xA5, new byte[] { 0x08, 0x28, 0x0B, 0x88 })]
        [InlineData(0xD5, new byte[] { 0x08 })]
        public void ADataTelegramSetsNoProfile(byte choice, byte[] data)
        {
            Assert.Null(Receive(choice, data));
        }

        [Fact]
        public void ADataTelegramIsDecodedIntoTheProfilesItems()
        {
            var temperature = new NumericItem { ident = 1, offset = 16, size = 8, rangeMin = 255, rangeMax = 0, scaleMin = 0, scaleMax = 40, Units = "°C" };
            var learn = new EnumItem { ident = 2, offset = 28, size = 1 };
            learn.Children.Add(new EnumValueItem { Name = "Teach-in", value = 0, mask = 0xffffffff });
            learn.Children.Add(new EnumValueItem { Name = "Data", value = 1, mask = 0xffffffff });
            var type = new ProfileItem();
            type.Children.Add(temperature);
            type.Children.Add(learn);
            var eep = new EEPProfile { RORG = 0xA5 };
            // Offset 16 with size 8 reads byte 2 (0x7F = 127). Offset 28 with size 1 reads bit 4
            // from the MSB of byte 3 (0x08 = 00001000), which is 1, so "Data".
            container.Resolve<IEEPXMLService>().InterpretData(eep, type, new Telegram { Choice = 0xA5, Data = new byte[] { 0, 0, 0x7F, 0x08 } }, true);
            // The range runs backwards from 255 to 0: (127 - 255) / (0 - 255) * 40 = 128 * 40 /
            // 255, about 20.08.
            Assert.Equal(128 * 40 / 255.0, temperature.val, 6);
            Assert.Equal("Data", learn.Value);
            Assert.Equal(new GenericItem[] { temperature, learn }, eep.Items.ToArray());
        }
    }
}
