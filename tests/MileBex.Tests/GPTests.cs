using System;
using System.Linq;
using System.Threading;
using Microsoft.Practices.Composite.Events;
using MileBex.Modules.GP.GPViewer;
using MileBex.Modules.GP.Services;
using MileBex.Modules.Kernel;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Network;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Kernel.Protocol.GPChannel;
using MileBex.Modules.Kernel.Services;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace MileBex.Tests
{
    public class GPTests
    {
        /// <summary>
        /// Packs (value, bit count) fields MSB first into bytes, zero-padded.
        /// </summary>
        private static byte[] Bits(params long[] fields)
        {
            var bits = "";
            for (int i = 0; i < fields.Length; i += 2)
                bits += Convert.ToString(fields[i], 2).PadLeft((int)fields[i + 1], '0');
            // Pads to whole bytes: 12 bits become 16, while 16 bits stay 16.
            bits = bits.PadRight((bits.Length + 7) / 8 * 8, '0');
            return Enumerable.Range(0, bits.Length / 8).Select(i => Convert.ToByte(bits.Substring(i * 8, 8), 2)).ToArray();
        }

        // header: manufacturer 0x00D, direction 1, purpose 0; product ID channel 0x1234;
        // data channel: temperature, 8 bits, 0..40 (x1); flag channel: on/off; enum channel: HVAC mode, 3 bits
        private static readonly byte[] TeachIn = Bits(0x00D, 11, 1, 1, 0, 4,
            0, 2, 2, 8, 2, 8, 0x1234, 16,
            1, 2, 0x18, 8, 0, 2, 6, 4, 0, 8, 1, 4, 40, 8, 1, 4,
            2, 2, 0x0A, 8, 0, 2,
            3, 2, 0x04, 8, 0, 2, 2, 4);

        /// <summary>
        /// All four dependencies are null; the calls made on this service here do not need them.
        /// </summary>
        private readonly GPXMLService service = new GPXMLService(null, null, null, null);
        private readonly NetworkNode node = new NetworkNode(0x01020304, "");

        private GPProfile TeachInNode()
        {
            service.InterpretTeachInMsg(TeachIn, node);
            return node.GetExtension<GPProfile>();
        }

        [Fact]
        public void ATeachInMessageGivesTheNodesProfileWithItsChannels()
        {
            GPProfile profile = TeachInNode();
            Assert.Equal(0x00D, profile.Manufacturer);
            Assert.True(profile.DataDir);
            Assert.Equal(0x1234, profile.ProductID);
            Assert.Equal(new[] { "Temperature", "On/Off", "HVAC Mode" }, profile.Profile.Children.Select(c => c.Name));
            var data = Assert.IsType<GpNumericItem>(profile.Profile.Children[0]);
            Assert.Equal(new[] { 0, 8, 0, 40 }, new[] { data.offset, data.size, (int)data.scaleMin, (int)data.scaleMax });
            // The temperature fills bits 0 to 7, so the 1-bit flag sits at 8 and the 3-bit enum
            // starts at 9.
            Assert.Equal(new[] { 8, 9 }, profile.Profile.Children.Skip(1).Select(c => c.offset));
            // A second teach-in with equal bytes, passed as a separate array, must keep the same
            // profile instance.
            service.InterpretTeachInMsg((byte[])TeachIn.Clone(), node);
            Assert.Same(profile, node.GetExtension<GPProfile>());
        }

        [Fact]
        public void CompleteDataDecodesEveryChannelWithScaling()
        {
            GPProfile profile = TeachInNode();
            // Temperature 0x80 = 128, flag 1 and enum 2, 12 bits padded to 2 bytes.
            var telegram = new Telegram { Choice = ERP2.Explorative, Data = Bits(0x80, 8, 1, 1, 2, 3) };
            service.InterpretData(profile, profile.Profile, telegram, true);
            // 128 on the 0 to 255 raw range scales to 128 * 40 / 255 on 0 to 40.
            Assert.Equal(128 * 40 / 255.0, profile.Profile.Children[0].val, 6);
            Assert.Equal(new[] { "On", "Standby" }, profile.Profile.Children.Skip(1).Select(c => c.Value));
            Assert.Equal(3, profile.Items.Count);
            // A single decode adds a single value to the list.
            Assert.Single(profile.Profile.Children[2].ValueList);
        }

        [Fact]
        public void SelectiveDataDecodesOnlyTheListedChannels()
        {
            GPProfile profile = TeachInNode();
            // Only the channel at index 2 gets a value; the others must show no new value.
            var telegram = new Telegram { Choice = ERP2.Type3, Data = Bits(1, 4, 2, 6, 1, 3) };
            service.InterpretSelectiveData(profile, profile.Profile, telegram, true);
            Assert.Equal("Comfort", profile.Profile.Children[2].Value);
            // The offset taken from the teach-in is left as it was by the selective decode.
            Assert.Equal(9, profile.Profile.Children[2].offset);
            Assert.False(profile.Profile.Children[0].HasNewValue);
            Assert.Same(profile.Profile.Children[2], Assert.Single(profile.Items));
        }

        [Fact]
        public void AnEnumValueWithNoEntryGivesItsRawNumberAfterALabelledOne()
        {
            // Decoding the labelled value first checks that its name does not carry over to an
            // unlabelled value.
            var item = new EnumItem { offset = 0, size = 8 };
            item.Children.Add(new EnumValueItem { min = 1, max = 1, Name = "One" });
            Assert.Equal("One", service.InterpretData(item, new byte[] { 1 }, new byte[1], true, DateTime.Now));
            Assert.Equal(2L, service.InterpretData(item, new byte[] { 2 }, new byte[1], true, DateTime.Now));
        }

        [Fact]
        public void TheDownAndAlarmFlagsNameTheirClearedValue()
        {
            Assert.Equal(new[] { "No Change", "Down" }, new[] { ChannelTable.GetFlagVal0(0x05), ChannelTable.GetFlagVal1(0x05) });
            Assert.Equal(new[] { "No Alarm", "Alarm" }, new[] { ChannelTable.GetFlagVal0(0x06), ChannelTable.GetFlagVal1(0x06) });
        }

        /// <summary>
        /// A view that ignores its model, so the presentation model resolves without a window.
        /// </summary>
        private class NoGPView : IGPView
        {
            public void SetModel(IGPViewPresentationModel model) { }
        }

        [Fact]
        public void DeselectingTheNodeDropsItsProfileSoOtherDevicesTelegramsAndClearLeaveIt()
        {
            // the model subscribes on the UI thread: with no context there, it is called in order
            SynchronizationContext.SetSynchronizationContext(null);
            IUnityContainer container = Bootstrapper.CreateContainer();
            new KernelModule(container).Initialize();
            container.RegisterType<IGPXMLService, GPXMLService>(new ContainerControlledLifetimeManager());
            container.RegisterInstance<IGPView>(new NoGPView());
            var model = container.Resolve<GPViewPresentationModel>();
            IEventAggregator events = container.Resolve<IEventAggregator>();
            // Creates node 0x01020304 in the container's node service, so the model can look it
            // up.
            NetworkNode learned = container.Resolve<INetworkNodesService>().GetNetworkNode(node.ID, true);
            container.Resolve<IGPXMLService>().InterpretTeachInMsg(TeachIn, learned);
            GPProfile profile = learned.GetExtension<GPProfile>();

            events.GetEvent<NetworkNodeSelectedEvent>().Publish(learned);
            Assert.Same(profile, model.SelectedProfile);
            events.GetEvent<NetworkNodeSelectedEvent>().Publish(null);
            Assert.Null(model.SelectedProfile);
            // Another device sends the same bits; with nothing selected, they must not reach the
            // learned profile.
            events.GetEvent<DolphinEventReceivedEvent>().Publish(new Telegram { Choice = ERP2.Explorative, ID = 0x0A0B0C0D, Data = Bits(0x80, 8, 1, 1, 2, 3) });
            Assert.Empty(profile.Profile.Children[0].ValueList);
            // With no node selected, clearing must leave the learned node's profile.
            model.GPCommand.Execute("clearProfile");
            Assert.Same(profile, learned.GetExtension<GPProfile>());
        }

        [Fact]
        public void ATruncatedTeachInKeepsTheChannelsReadSoFar()
        {
            // 12 bytes are 96 bits. The header (16), product ID channel (34) and data channel (40)
            // take 90, so the 12-bit flag channel is cut off.
            service.InterpretTeachInMsg(TeachIn.Take(12).ToArray(), node);
            Assert.Equal("Temperature", Assert.Single(node.GetExtension<GPProfile>().Profile.Children).Name);
        }

        [Fact]
        public void BitValReadsMsbFirstAcrossBytesAndThrowsPastTheEnd()
        {
            var data = new byte[] { 0x0F, 0xF0 };
            // 0x0F 0xF0 is 00001111 11110000: bits 4 to 11 give 0xFF, and bits 6 to 8 give 111 =
            // 7.
            Assert.Equal(0xFF, BitVal.GetRawValue(4, 8, data));
            Assert.Equal(7, BitVal.GetRawValue(6, 3, data));
            // Bits 12 to 16 run past the 16 bits that exist.
            Assert.Throws<ArgumentOutOfRangeException>(() => BitVal.GetRawValue(12, 5, data));
        }

        [Fact]
        public void GPConverterGivesTheResolutionsBitCount()
        {
            Assert.Equal(10, GPConverter.FromGPResolution(GpResolutionTypeEnum.BIT_10));
        }
    }
}
