using System;
using System.Collections.Concurrent;
using System.Linq;
using GatewayStandIn;
using Microsoft.Practices.Composite.Events;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Kernel.Services;
using Xunit;

namespace MileBex.Tests
{
    /// <summary>
    /// The kernel's link to the gateway, through the gateway stand-in on a pseudo-terminal.
    /// </summary>
    public class KernelCommunicationTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so every test gets its own gateway and port, and
        /// Dispose closes them.
        /// </summary>
        private readonly Gateway gateway = new Gateway();
        private readonly EventAggregator aggregator = new EventAggregator();
        private readonly CommunicationService service;
        private readonly SerialConnection connection;
        /// <summary>
        /// Events may be published off the test thread; BlockingCollection lets the test wait for
        /// them.
        /// </summary>
        private readonly BlockingCollection<DolphinEvent> received = new BlockingCollection<DolphinEvent>();
        private readonly BlockingCollection<DolphinEvent> sent = new BlockingCollection<DolphinEvent>();

        public KernelCommunicationTests()
        {
            service = new CommunicationService(aggregator);
            // Subscribed before the connection opens, so no early event is lost.
            aggregator.GetEvent<DolphinEventReceivedEvent>().Subscribe(e => received.Add(e));
            aggregator.GetEvent<DolphinEventSendEvent>().Subscribe(e => sent.Add(e));
            connection = new SerialConnection { Port = gateway.PortName, Service = service };
            connection.OpenCommand.Execute(null);
        }

        public void Dispose()
        {
            connection.CloseCommand.Execute(null);
            gateway.Dispose();
        }

        /// <summary>
        /// Skips events of other types. Each wait is up to 5 s, so the total can be longer while
        /// other events keep coming.
        /// </summary>
        private T Next<T>() where T : DolphinEvent
        {
            DolphinEvent ev;
            while (received.TryTake(out ev, 5000))
            {
                if (ev is T)
                    return (T)ev;
            }
            throw new TimeoutException();
        }

        [Fact]
        public void ASerialConnectionReadsTheGatewaysVersion()
        {
            // The test's own connection is closed before a second one opens the same port.
            connection.Close();
            gateway.AppVersion = new byte[] { 2, 11, 1, 0 };
            gateway.ChipID = 0x0180ABCD;
            gateway.AppDescription = "GATEWAYCTRL";
            SerialConnection probe = new SerialConnection { Port = gateway.PortName };
            probe.Open(false);
            PacketESP3 response = probe.SendPacket(new PacketESP3(PacketType.CommonCommand, new byte[] { 3 }));
            probe.Close();

            Assert.Equal(33, response.Length);
            Assert.Equal(new byte[] { 0, 2, 11, 1, 0 }, response.Data.Take(5));
            // The chip ID comes back big-endian from data offset 9: 0x0180ABCD becomes 01 80 AB
            // CD.
            Assert.Equal(new byte[] { 0x01, 0x80, 0xAB, 0xCD }, response.Data.Skip(9).Take(4));
            Assert.Equal("GATEWAYCTRL", System.Text.Encoding.ASCII.GetString(response.Data, 17, 11));
        }

        [Fact]
        public void AnERP1TelegramArrivesWithItsFields()
        {
            // The optional byte 0x4B = 75 comes out as -75 dBm.
            gateway.Send(1, new byte[] { 0xA5, 0x01, 0x02, 0x03, 0x08, 0xFF, 0x81, 0x00, 0x12, 0x30 },
                new byte[] { 1, 0x01, 0x02, 0x03, 0x04, 0x4B, 0 });
            Telegram telegram = Next<Telegram>();

            Assert.Equal(0xA5, telegram.Choice);
            Assert.Equal(0xFF810012u, telegram.ID);
            Assert.Equal(0x01020304u, telegram.DestinationID);
            Assert.Equal(new byte[] { 0x01, 0x02, 0x03, 0x08 }, telegram.Data);
            Assert.Equal(4, telegram.DataLength);
            Assert.Equal(0x30, telegram.Status);
            Assert.Equal(-75, telegram.dBm);
            Assert.Equal(EventDirection.Incoming, telegram.EventDirection);
            Assert.Equal(1, telegram.DataPacket.Type);
            Assert.Empty(telegram.SubtelegramList);
        }

        [Theory]
        [InlineData(new byte[] { 0x02, 0x01, 0x02, 0x03, 0x11, 0x00 }, 0xA5, 0x010203u, 0xFFFFFFFFu, 0)]
        [InlineData(new byte[] { 0x3F, 0x31, 0xB0, 0x01, 0x02, 0x03, 0x04, 0x11, 0x22, 0xAA, 0x00 }, 0xB0, 0x01020304u, 0xFFFFFFFFu, 3)]
        [InlineData(new byte[] { 0x44, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x11, 0x00 }, 0xD2, 0x01020304u, 0x05060708u, 0)]
        [InlineData(new byte[] { 0x60, 0x00, 0x00, 0x01, 0x02, 0x03, 0x04, 0x11, 0x00 }, 0xF6, 0x01020304u, 0xFFFFFFFFu, 0)]
        public void AnERP2TelegramArrivesWithItsFields(byte[] data, int choice, uint id, uint destination, int status)
        {
            // The optional byte 0x50 = 80, so every row expects -80 dBm.
            gateway.Send(10, data, new byte[] { 1, 0x50 });
            Telegram telegram = Next<Telegram>();

            Assert.Equal(choice, telegram.Choice);
            Assert.Equal(id, telegram.ID);
            Assert.Equal(destination, telegram.DestinationID);
            Assert.Equal(status, telegram.Status);
            Assert.Equal(-80, telegram.dBm);
            Assert.Equal(0x11, telegram.Data[0]);
        }

        [Fact]
        public void SubtelegramsAndRemoteManagementMessagesArrive()
        {
            // The subtelegram list holds ticks 0 and 5; the second one's 0x48 = 72 gives -72 dBm.
            gateway.Send(3, new byte[] { 0xF6, 0x30, 0x00, 0x00, 0x00, 0x01, 0x30 },
                new byte[] { 2, 0xFF, 0xFF, 0xFF, 0xFF, 0x40, 0, 0x00, 0x10, 0, 0x40, 0x30, 5, 0x48, 0x31 });
            // Bytes 08 10 form function code 0x810, and the source ID is taken from optional bytes
            // 4 to 7.
            gateway.Send(7, new byte[] { 0x08, 0x10, 0x07, 0xFF, 0xAA }, new byte[] { 0, 0, 0, 0, 0x01, 0x02, 0x03, 0x04, 0x40, 0 });
            Telegram telegram = Next<Telegram>();
            RemanMessage message = Next<RemanMessage>();

            Assert.Equal(new[] { 0, 5 }, telegram.SubtelegramList.Select(s => (int)s.Tick));
            Assert.Equal(-72, telegram.SubtelegramList[1].dBm);
            Assert.Equal(0x810u, message.FunctionCode);
            Assert.Equal(0x01020304u, message.SourceID);
            Assert.Equal(new byte[] { 0xAA }, message.Data);
        }

        [Theory]
        [InlineData(5)]
        [InlineData(13)]
        public void AFrameWithABadCRCIsDroppedAndTheNextStillArrives(int crcIndex)
        {
            // byte 5 is the header's CRC, byte 13 the data's
            byte[] bad = Gateway.Frame(1, new byte[] { 0xF6, 0x50, 0, 0, 0, 1, 0x30 }, new byte[0]);
            // XOR with 0xFF always changes the byte, so the CRC cannot match by chance.
            bad[crcIndex] ^= 0xFF;
            gateway.SendRaw(bad);
            // The reader must get back in step after dropping the bad frame, or this frame would
            // be lost too.
            gateway.Send(1, new byte[] { 0xF6, 0x70, 0, 0, 0, 2, 0x30 });

            Telegram telegram = Next<Telegram>();
            Assert.Equal(2u, telegram.ID);
            Assert.Equal(0x70, telegram.Data[0]);
        }

        [Fact]
        public void WritingATelegramSendsItsFrameAndReturnsTheResponse()
        {
            Telegram telegram = new Telegram { Choice = 0xD5, Data = new byte[] { 0x09 }, ID = 0xFF800001, Status = 0 };
            // Write blocks until the gateway's response arrives and returns it.
            PacketESP3 response = (PacketESP3)service.Write(telegram);

            Packet packet = gateway.Received.Single();
            Assert.Equal(1, packet.Type);
            Assert.Equal(new byte[] { 0xD5, 0x09, 0xFF, 0x80, 0x00, 0x01, 0x00 }, packet.Data);
            Assert.Equal(new byte[] { 3, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0 }, packet.OptionalData);
            Assert.Equal(new byte[] { 0 }, response.Data);
            Assert.Equal((byte)PacketType.ResponseResponse, response.Type);
            // A written telegram is also published as a send event marked Outgoing.
            Telegram published = (Telegram)sent.Take();
            Assert.Equal(0xFF800001u, published.ID);
            Assert.Equal(EventDirection.Outgoing, published.EventDirection);
        }

        [Fact]
        public void WritingARemanMessageSendsItsFrameAndReturnsTheResponse()
        {
            IRemoteManagementService reman = new RemoteManagementService(service);
            PacketESP3 response = (PacketESP3)reman.Write(new RemanMessage(0x221, 0x0102, 3, 0x01A2B3C4));

            Packet packet = gateway.Received.Single();
            Assert.Equal(7, packet.Type);
            // Function code 0x221 as 02 21, then 07 FF, then 0x0102 in three bytes, 00 01 02.
            Assert.Equal(new byte[] { 0x02, 0x21, 0x07, 0xFF, 0x00, 0x01, 0x02 }, packet.Data);
            // The destination ID leads the optional data, big-endian.
            Assert.Equal(new byte[] { 0x01, 0xA2, 0xB3, 0xC4 }, packet.OptionalData.Take(4));
            Assert.Equal(0, response.Data[0]);
            Assert.IsType<RemanMessage>(sent.Take());
        }

        [Fact]
        public void AWriteWithNoAnswerTimesOutWithNull()
        {
            // With no answer, Write returns null, and the send event is marked OutgoingDiscarded.
            gateway.Answering = false;
            Assert.Null(service.Write(new PacketESP3(PacketType.CommonCommand, new byte[] { 8 })));
            Assert.Equal(EventDirection.OutgoingDiscarded, sent.Take().EventDirection);
        }
    }
}
