using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GatewayStandIn;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using MileBex.Infrastructure.Converters;
using MileBex.Modules.Kernel;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Operations;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Kernel.Services;
using MileBex.Modules.Telegrams.Converters;
using MileBex.Modules.Telegrams.Models;
using MileBex.Modules.Telegrams.TelegramGateway;
using MileBex.Modules.Telegrams.TelegramLog.Filters;
using Unity;
using Xunit;

namespace MileBex.Tests
{
    /// <summary>
    /// The telegram log's filters and the telegram gateway's operations, the send operations
    /// through the gateway stand-in.
    /// </summary>
    public class TelegramsTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor, so PortName exists when the connection
        /// opens on it.
        /// </summary>
        private readonly Gateway gateway = new Gateway();
        private readonly IUnityContainer container;
        private readonly IEventAggregator events;
        private readonly CommunicationService service;
        private readonly SerialConnection connection;

        public TelegramsTests()
        {
            // With no synchronization context, nothing is posted to a UI context that this test
            // never runs.
            SynchronizationContext.SetSynchronizationContext(null);
            container = Bootstrapper.CreateContainer();
            // Initialize registers the kernel services that are resolved next.
            new KernelModule(container).Initialize();
            events = container.Resolve<IEventAggregator>();
            service = (CommunicationService)container.Resolve<ICommunicationService>();
            connection = new SerialConnection { Port = gateway.PortName, Service = service };
            // Each test starts with the port open to its own gateway. Dispose closes the port
            // before the gateway goes away.
            connection.OpenCommand.Execute(null);
        }

        public void Dispose()
        {
            connection.CloseCommand.Execute(null);
            gateway.Dispose();
        }

        /// <summary>
        /// An operation on this test's services: another test's KernelModule may have handed
        /// Operation its container since.
        /// </summary>
        private T Make<T>() where T : Operation, new()
        {
            T operation = new T();
            operation.communicationService = service;
            operation.eventAggregator = events;
            return operation;
        }

        /// <summary>
        /// Sets every item's tick from the predicate. It returns what SetFilter returns, which is
        /// false for an invalid RegEx pattern.
        /// </summary>
        private static bool Tick(IFilterProvider filter, Func<FilterItem, bool> ticked)
        {
            List<FilterItem> items = filter.GetItems().ToList();
            items.ForEach(i => i.IsSelected = ticked(i));
            return filter.SetFilter(items);
        }

        [Theory]
        [InlineData(0xA5, false, true)]
        [InlineData(0xF6, false, false)]
        [InlineData(0xF6, true, true)]
        public void ChoiceFilterKeepsTheTickedRorgsUntilRemoved(int choice, bool removed, bool passes)
        {
            ChoiceFilter filter = new ChoiceFilter();
            Assert.True(Tick(filter, i => i.Value == 0xA5));
            if (removed)
                filter.RemoveFilter();
            Assert.Equal(passes, filter.Predicate(new Telegram { Choice = (byte)choice }));
        }

        /// <summary>
        /// The telegram log's rows as its view makes them when the kernel's log takes in a
        /// telegram: whether the filter keeps it, and its text.
        /// </summary>
        private BlockingCollection<Tuple<bool, string>> Rows(IFilterProvider filter)
        {
            BlockingCollection<Tuple<bool, string>> rows = new BlockingCollection<Tuple<bool, string>>();
            EventDecoderConverter decoder = new EventDecoderConverter();
            // The handler runs on whatever thread changes the log. The serial reader is on another
            // thread, so rows are handed over through a BlockingCollection.
            container.Resolve<ITelegramService>().GetEventLog().CollectionChanged += (sender, e) =>
            {
                foreach (Telegram telegram in e.NewItems.OfType<Telegram>())
                    rows.Add(Tuple.Create(filter.Predicate(telegram), (string)decoder.Convert(telegram, null, null, null)));
            };
            return rows;
        }

        private static readonly byte[] Rocker = { 0xF6, 0x30, 0, 0, 0, 1, 0x30 };

        [Fact]
        public void IncomingOnlyKeepsTheTelegramsReceivedAndNotThoseSent()
        {
            DirectionFilter filter = new DirectionFilter();
            Tick(filter, i => i.Value == 3);
            BlockingCollection<Tuple<bool, string>> rows = Rows(filter);

            // Packet type 1 is read on the connection's thread, so the row is awaited for up to 5
            // s.
            gateway.Send(1, Rocker);
            Tuple<bool, string> received;
            Assert.True(rows.TryTake(out received, 5000));
            Assert.True(received.Item1);
            // The write is logged as outgoing, and a filter set to value 3 rejects it.
            service.Write(new Telegram { Choice = 0xF6, Data = new byte[] { 0x30 }, ID = 2 });
            Assert.False(rows.Take().Item1);
        }

        [Fact]
        public void ASendTheGatewayDoesNotConfirmIsLoggedAndFilteredAsDiscarded()
        {
            DirectionFilter filter = new DirectionFilter();
            Tick(filter, i => i.Value == 2);
            BlockingCollection<Tuple<bool, string>> rows = Rows(filter);
            // The gateway sends no response, so the write is logged as OutgoingDiscarded, which
            // the filter set to value 2 keeps.
            gateway.Answering = false;

            service.Write(new Telegram { Choice = 0xF6, Data = new byte[] { 0x30 }, ID = 2 });
            Tuple<bool, string> sent = rows.Take();
            Assert.True(sent.Item1);
            Assert.Contains(" OutgoingDiscarded RORG F6", sent.Item2);
        }

        [Fact]
        public void TheRegExFilterKeepsWhatTheTypedPatternMatchesAndAnInvalidOneKeepsAll()
        {
            RegExFilter filter = new RegExFilter();
            List<FilterItem> items = filter.GetItems().ToList();
            // Only the first item is used, and its Text is the pattern.
            items[0].IsSelected = true;
            items[0].Text = "RORG F6";
            Assert.True(filter.SetFilter(items));
            BlockingCollection<Tuple<bool, string>> rows = Rows(filter);
            Tuple<bool, string> row;

            gateway.Send(1, Rocker);
            Assert.True(rows.TryTake(out row, 5000));
            Assert.True(row.Item1);
            // A D5 telegram does not match "RORG F6", so the filter rejects it.
            gateway.Send(1, new byte[] { 0xD5, 0x08, 0, 0, 0, 1, 0 });
            Assert.True(rows.TryTake(out row, 5000));
            Assert.False(row.Item1);

            // "RORG [" has an unclosed bracket and is not a valid regex. SetFilter returns false,
            // and the filter then keeps everything.
            items[0].Text = "RORG [";
            Assert.False(filter.SetFilter(items));
            gateway.Send(1, new byte[] { 0xD5, 0x08, 0, 0, 0, 1, 0 });
            Assert.True(rows.TryTake(out row, 5000));
            Assert.True(row.Item1);
        }

        [Theory]
        [InlineData(0x0101u, true)]
        [InlineData(0x0202u, true)]
        [InlineData(0x0303u, false)]
        public void IDFilterOffersUngroupedNodesAndKeepsTheTickedAndTheSelectedNode(uint id, bool passes)
        {
            NetworkNodesService nodes = new NetworkNodesService(events);
            // 0x0303 is in a group, so only the ungrouped 0x0101 is offered. The selected node
            // 0x0202 passes without being offered, and 0x0303 fails even though every item is
            // ticked.
            nodes.GetNetworkNode(0x0101, true);
            nodes.GetNetworkNode(0x0303, true).Group = "Lights";
            IDFilter filter = new IDFilter(nodes) { SelectedNodeID = 0x0202 };

            Assert.Equal(new long[] { -1, 0x0101 }, filter.GetItems().Select(i => i.Value));
            Tick(filter, i => true);
            Assert.Equal(passes, filter.Predicate(new Telegram { ID = id }));
        }

        [Theory]
        [InlineData(0x92, true)]
        [InlineData(0x82, false)]
        public void StatusFilterKeepsAStatusAnyTickedMaskMatches(int status, bool passes)
        {
            StatusFilter filter = new StatusFilter();
            // This keeps a status where status & 0x10 == 0x10 or status & 0x0F == 1. 0x92 passes
            // on the first mask. 0x82 has bit 4 clear and low nibble 2, so it fails.
            Tick(filter, i => (i.Mask == 0x10 && i.Value == 0x10) || (i.Mask == 0xF && i.Value == 1));
            Assert.Equal(passes, filter.Predicate(new Telegram { Status = (byte)status }));
        }

        [Fact]
        public void SendTelegramOperationSendsTheDataTypedAsHex()
        {
            // as the gateway view's Data box reads what is typed in it
            HexBytesConverter hexBytes = new HexBytesConverter();
            SendTelegramOperation operation = Make<SendTelegramOperation>();
            operation.TelegramToSend = new Telegram { Choice = 0xA5, ID = 0xFF800002 };
            // Lowercase hex is accepted. A non-hex digit such as G throws a FormatException.
            operation.TelegramToSend.Data = (byte[])hexBytes.ConvertBack("08 1f 00 80", typeof(byte[]), null, null);
            Assert.ThrowsAny<FormatException>(() => hexBytes.ConvertBack("08 1G", typeof(byte[]), null, null));

            Assert.True(operation.Execute());
            Packet packet = gateway.Received.Single();
            Assert.Equal(1, packet.Type);
            // The bytes are the choice A5, then the data 08 1F 00 80, then the ID FF800002 high
            // byte first, then status 00.
            Assert.Equal(new byte[] { 0xA5, 0x08, 0x1F, 0x00, 0x80, 0xFF, 0x80, 0x00, 0x02, 0x00 }, packet.Data);
        }

        [Theory]
        [InlineData("Read", false, 0xFF800080u)]
        [InlineData("Chip", false, 0x0180ABCDu)]
        [InlineData("Read", true, 0x11u)]
        public void SetIDCommandTakesTheIDFromTheGatewaysReply(string message, bool shortReply, uint expected)
        {
            // "Read" takes the base ID and "Chip" takes the chip ID, so the two are given
            // different values.
            gateway.BaseID = 0xFF800080;
            gateway.ChipID = 0x0180ABCD;
            ManualResetEventSlim replied = new ManualResetEventSlim();
            // The handler runs on the publisher's thread, and true keeps it alive while the test
            // waits.
            events.GetEvent<DolphinEventReceivedEvent>().Subscribe(e => replied.Set(), ThreadOption.PublisherThread, true);
            if (shortReply)
            {
                // The gateway does not answer by itself. The task waits until the command has
                // arrived, then sends a response of only three bytes. That reply leaves the ID at
                // 0x11.
                gateway.Answering = false;
                Task.Run(() =>
                {
                    while (gateway.Received.Count == 0)
                        Thread.Sleep(5);
                    gateway.Send(2, new byte[] { 0, 0xFF, 0x80 });
                });
            }
            SendTelegramOperation operation = Make<SendTelegramOperation>();
            operation.TelegramToSend = new Telegram { ID = 0x11 };

            operation.SetIDCommand.Execute(message);
            // the reply, short or not, has been read before the ID is checked
            Assert.True(replied.Wait(5000));
            Assert.Equal(expected, operation.TelegramToSend.ID);
        }

        [Theory]
        [InlineData(AddressCtrlEnum.SrcID24, 0xF6, 0, 0x00, new byte[] { 0x00, 0xA1, 0xB2, 0xC3, 0x30, 0x00 })]
        [InlineData(AddressCtrlEnum.SrcID32, 0xA5, 2, 0xAA, new byte[] { 0x32, 0x21, 0x01, 0xA1, 0xB2, 0xC3, 0x30, 0xAA, 0x00 })]
        [InlineData(AddressCtrlEnum.SrcID32_Dst32, 0xD2, 0, 0x00, new byte[] { 0x44, 0x01, 0xA1, 0xB2, 0xC3, 0x05, 0x06, 0x07, 0x08, 0x30, 0x00 })]
        [InlineData(AddressCtrlEnum.SrcID48, 0xD5, 0, 0x00, new byte[] { 0x61, 0x00, 0x00, 0x01, 0xA1, 0xB2, 0xC3, 0x30, 0x00 })]
        [InlineData(AddressCtrlEnum.SrcID32, 0xB0, 0, 0x00, new byte[] { 0x2F, 0xB0, 0x01, 0xA1, 0xB2, 0xC3, 0x30, 0x00 })]
        public void TelegramToPacketERP2EncodesWhatTheKernelDecodesBack(AddressCtrlEnum mode, int choice, int status, int optional, byte[] expected)
        {
            TelegramERP2 telegram = new TelegramERP2
            {
                AddressCtrl = mode, Choice = (byte)choice, ID = mode == AddressCtrlEnum.SrcID24 ? 0xA1B2C3u : 0x01A1B2C3u,
                Data = new byte[] { 0x30 }, Status = (byte)status, OptionalData = optional == 0 ? null : new byte[] { (byte)optional }
            };
            if (mode == AddressCtrlEnum.SrcID32_Dst32)
                telegram.DestinationID = 0x05060708;

            PacketESP3 packet = Make<SendTelegramERP2Operation>().TelegramToPacketERP2(telegram);
            Assert.Equal((byte)PacketType.RadioERP2, packet.Type);
            Assert.Equal(expected, packet.Data);

            // Round trip: the kernel's ERP2 decoder has to give back the choice, IDs, status and
            // data that were encoded. Optional data is not compared.
            Telegram decoded = Telegram.FromERP2(packet);
            Assert.Equal(telegram.Choice, decoded.Choice);
            Assert.Equal(telegram.ID, decoded.ID);
            Assert.Equal(telegram.DestinationID, decoded.DestinationID);
            Assert.Equal(telegram.Status, decoded.Status);
            Assert.Equal(telegram.Data, decoded.Data);
        }

        [Fact]
        public void ATriggerAnswersTrueOnceAfterItsTelegram()
        {
            TriggerTelegramOperation trigger = Make<TriggerTelegramOperation>();
            trigger.TelegramToTrigger = new Telegram { Choice = 0xF6, ID = 0x0101 };
            DolphinEventReceivedEvent received = events.GetEvent<DolphinEventReceivedEvent>();

            // Nothing has been received yet, and a telegram from another ID does not count. A
            // match answers true once, then false until the next match.
            Assert.False(trigger.Execute());
            received.Publish(new Telegram { Choice = 0xF6, ID = 0x0202 });
            Assert.False(trigger.Execute());
            received.Publish(new Telegram { Choice = 0xF6, ID = 0x0101 });
            Assert.True(trigger.Execute());
            Assert.False(trigger.Execute());
            trigger.Stop();
        }
    }
}
