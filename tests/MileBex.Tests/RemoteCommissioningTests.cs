using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using GatewayStandIn;
using Microsoft.Practices.Composite.Events;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Kernel.Protocol.GPChannel;
using MileBex.Modules.Kernel.Services;
using MileBex.Modules.RemoteCommissioning.Models;
using MileBex.Modules.RemoteCommissioning.Services;
using MileBex.Modules.RemoteManagement.Services;
using Xunit;

namespace MileBex.Tests
{
    /// <summary>
    /// Remote commissioning (MileBex.Modules): device descriptions, the ReCom messages and their answers, and
    /// the remote-management log.
    /// </summary>
    public class RemoteCommissioningTests
    {
        /// <summary>
        /// LoadXML takes a path, so the XML goes to a temp file, which is deleted even when LoadXML
        /// throws.
        /// </summary>
        private static DeviceDescriptionItem Load(string xml)
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, xml);
                return new RecomXMLService().LoadXML(file);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// A private channel holds a raw value of any resolution, which is enough for the encoding
        /// tests.
        /// </summary>
        private static ConfigParameterItem Parameter(uint index, GpResolutionTypeEnum resolution, uint value = 0)
        {
            return new ConfigParameterItem { Index = index, Channel = new PrivateChannel { Resolution = resolution, Value = value } };
        }

        [Fact]
        public void LoadXMLReadsTheParametersAndTheLinksOfEachDirection()
        {
            // Param 5 has no channel element, so five params give only the four channel types
            // asserted below.
            DeviceDescriptionItem device = Load(
                "<Renlezo_Devices><Device Product_ID='0x00010203'><Name>Dimmer</Name><Device_Parameters><Parameters>" +
                "<Param index='1'><Description>Level</Description><Data><Resolution>6</Resolution><Default_Value>50</Default_Value>" +
                "<Scale_Min>1</Scale_Min><Scale_Max>1</Scale_Max><Eng_Min>0</Eng_Min><Eng_Max>100</Eng_Max></Data></Param>" +
                "<Param index='2'><Flag><Default_Value>1</Default_Value></Flag></Param>" +
                "<Param index='3'><Enum><Resolution>6</Resolution><Default_Value>2</Default_Value>" +
                "<EnumList><Enum_Value index='2'><Description>On</Description></Enum_Value></EnumList></Enum></Param>" +
                "<Param index='4'><Private><Resolution>9</Resolution><Default_Value>0x1234</Default_Value></Private></Param>" +
                "<Param index='5' /></Parameters></Device_Parameters>" +
                "<Index_Linked_Parameters><Parameters><Param index='16'><Flag><Default_Value>0</Default_Value></Flag></Param></Parameters><Links>" +
                "<LinkEntry Direction='Ingoing'><EEP><Rorg>0xA5</Rorg><Func>0x02</Func><Type>0x05</Type></EEP><Param index='16' /></LinkEntry>" +
                "<LinkEntry Direction='Outgoing'><EEP><Rorg>0xF6</Rorg><Func>0x02</Func><Type>0x01</Type></EEP><Param index='16' /></LinkEntry>" +
                "</Links></Index_Linked_Parameters></Device></Renlezo_Devices>");

            Assert.Equal(0x00010203u, device.ProductID);
            Assert.Equal("Dimmer", device.Name);
            Assert.Equal(new[] { typeof(DataChannel), typeof(FlagChannel), typeof(EnumChannel), typeof(PrivateChannel) },
                device.DeviceParameters.Select(p => p.Channel.GetType()));
            Assert.Equal(50.0, ((DataChannel)device.DeviceParameters[0].Channel).Value);
            Assert.Equal("On", ((EnumChannel)device.DeviceParameters[2].Channel).EnumValues.Single().Description);
            Assert.Equal(0x1234u, ((PrivateChannel)device.DeviceParameters[3].Channel).Value);
            // Each link direction fills its own dictionary, keyed by the EEP's RORG, Func and
            // Type.
            Assert.Equal(new EEPType(0xA5, 0x02, 0x05), device.LinkedParametersIncoming.Keys.Single());
            Assert.Equal(new EEPType(0xF6, 0x02, 0x01), device.LinkedParametersOutgoing.Keys.Single());
            // The link refers to index 16 from Index_Linked_Parameters, not the device parameters.
            Assert.Equal(16u, device.LinkedParametersOutgoing.Values.Single().Single().Index);
        }

        [Fact]
        public void LoadXMLWithoutTheRootThrowsAnXmlException()
        {
            // A root other than Renlezo_Devices must throw, not give an empty device.
            Assert.Throws<XmlException>(() => Load("<Devices><Device /></Devices>"));
        }

        /// <summary>
        /// A device answer from 0x01A2B3C4 to the broadcast ID 0xFFFFFFFF.
        /// </summary>
        private static RemanMessage Answer(RecomFunctionCode code, params byte[] data)
        {
            return new RemanMessage((uint)code, data, 0xFFFFFFFF) { SourceID = 0x01A2B3C4 };
        }

        [Fact]
        public void AnswersFillTheRecomInfo()
        {
            RecomService service = new RecomService();
            RecomInfo info = new RecomInfo { DeviceDescription = new DeviceDescriptionItem() };
            info.DeviceDescription.DeviceParameters.Add(Parameter(5, GpResolutionTypeEnum.BIT_16));

            service.ParseRemoteMessage(Answer(RecomFunctionCode.GET_METADATA_RESPONSE, 0xD0, 0, 0, 1, 3), info);
            service.ParseRemoteMessage(Answer(RecomFunctionCode.GET_TABLE_RESPONSE, 0x00, 1, 0x01, 0x02, 0x03, 0x04, 0xA5, 0x02, 0x05, 7), info);
            // Index 00 05 selects parameter 5, and length 2 matches its BIT_16, so 12 34 gives a
            // raw value of 0x1234.
            service.ParseRemoteMessage(Answer(RecomFunctionCode.GET_DEVICE_CONFIG_RESPONSE, 0x00, 0x05, 2, 0x12, 0x34), info);
            service.ParseRemoteMessage(Answer(RecomFunctionCode.GET_PRODUCT_ID_RESPONSE, 0x00, 0x0B, 0x01, 0x02, 0x03, 0x04), info);

            Assert.True(info.IsEnabled);
            Assert.Equal("Supported", info.RemoteTeachInboundSupported);
            Assert.Equal("Not supported", info.OutboundSupported);
            Assert.Equal(1u, info.InboundCurrentSize);
            Assert.Equal(3, info.LtListIn.Count);
            Assert.Equal(0x01020304, info.LtListIn[1].RcId);
            Assert.Equal(new EEPType(0xA5, 0x02, 0x05), info.LtListIn[1].RcEep);
            Assert.Equal(7, info.LtListIn[1].RcChannel);
            Assert.Equal(0x1234u, info.DeviceDescription.DeviceParameters[0].Channel.RawValue);
            Assert.Equal(0x0Bu, info.ManufacturerId);
            Assert.Equal(0x01020304u, info.ProductReference);
        }

        [Fact]
        public void AnAnswerOfTheWrongSizeIsIgnored()
        {
            RecomInfo info = new RecomInfo();
            // The same metadata answer with one byte fewer must leave the info untouched.
            new RecomService().ParseRemoteMessage(Answer(RecomFunctionCode.GET_METADATA_RESPONSE, 0xD0, 0, 0, 1), info);
            Assert.False(info.IsEnabled);
            Assert.Empty(info.LtListIn);
        }

        [Fact]
        public void ClearingTheLinkTableSelectionsLeavesNoLinkedParameters()
        {
            RecomInfo info = new RecomInfo { DeviceDescription = new DeviceDescriptionItem() };
            // -1 clears a selection, and a cleared selection has no linked parameters.
            info.SelectedIndexIn = -1;
            info.SelectedIndexOut = -1;
            Assert.Null(info.LinkedIn.LinkedParameters);
            Assert.Null(info.LinkedOut.LinkedParameters);
        }

        [Theory]
        [InlineData(GpResolutionTypeEnum.BIT_8, 0xABu, new byte[] { 0xAB })]
        [InlineData(GpResolutionTypeEnum.BIT_16, 0xABCDu, new byte[] { 0xAB, 0xCD })]
        [InlineData(GpResolutionTypeEnum.BIT_24, 0xABCDEFu, new byte[] { 0xAB, 0xCD, 0xEF })]
        [InlineData(GpResolutionTypeEnum.BIT_32, 0xABCDEF01u, new byte[] { 0xAB, 0xCD, 0xEF, 0x01 })]
        public void AParameterIsEncodedAndDecodedBigEndian(GpResolutionTypeEnum resolution, uint value, byte[] bytes)
        {
            // Three header bytes come before the value: a big-endian index (0x0102 as 01 02) and
            // the length.
            byte[] data = new byte[3 + bytes.Length];
            uint end = ReComHelper.SetConfigParameter(Parameter(0x0102, resolution, value), 0, data);
            ConfigParameterItem read = Parameter(0x0102, resolution);
            ReComHelper.GetConfigParameter(read, 0, data);

            // The returned end is the offset past the last byte written: for BIT_16 that is 3 + 2
            // = 5.
            Assert.Equal((uint)data.Length, end);
            Assert.Equal(new byte[] { 0x01, 0x02, (byte)bytes.Length }.Concat(bytes), data);
            Assert.Equal(value, read.Channel.RawValue);
        }

        /// <summary>
        /// Runs a ReCom exchange with the device 0x01A2B3C4 through the gateway stand-in; the
        /// connection is closed before the test ends, whatever its outcome.
        /// </summary>
        private static void OnTheGateway(Action<Gateway, RecomSend, RemoteManagementService> exchange)
        {
            // Subscribers must run in order on the publishing thread, as in the other tests.
            SynchronizationContext.SetSynchronizationContext(null);
            EventAggregator aggregator = new EventAggregator();
            CommunicationService service = new CommunicationService(aggregator);
            // The connection closes in the finally before the gateway is disposed.
            using (Gateway gateway = new Gateway())
            {
                SerialConnection connection = new SerialConnection { Port = gateway.PortName, Service = service };
                connection.OpenCommand.Execute(null);
                try
                {
                    exchange(gateway, new RecomSend(aggregator), new RemoteManagementService(service));
                }
                finally
                {
                    connection.CloseCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// The device's answer counts once RecomSend's response checker takes it, within its
        /// 1500 ms wait: it is sent then.
        /// </summary>
        private static void AnswerWhenAwaited(Gateway gateway, RecomSend send, RecomFunctionCode code, params byte[] data)
        {
            // Reads the private field by name on each spin, so renaming it breaks this helper.
            FieldInfo checker = typeof(RecomSend).GetField("responseChecker", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True(SpinWait.SpinUntil(() => ((CheckResponse)checker.GetValue(send))(Answer(code, data)), 5000));
            // The function code goes in big-endian before 07 FF and the data; the source
            // 0x01A2B3C4 sits at optional bytes 4 to 7.
            gateway.Send(7, new byte[] { (byte)((int)code >> 8), (byte)code, 0x07, 0xFF }.Concat(data).ToArray(),
                new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0x01, 0xA2, 0xB3, 0xC4, 0x40, 0 });
        }

        [Fact]
        public void GetMetadataIsOKOnTheAnswerAndTimesOutWithoutOne()
        {
            OnTheGateway((gateway, send, reman) =>
            {
                RecomInfo info = new RecomInfo();

                send.Exectue(info, "getMetadata", reman, 0x01A2B3C4);
                Assert.True(SpinWait.SpinUntil(() => gateway.Received.Count > 0, 5000));
                Packet request = gateway.Received[0];
                // The request is function code 0x210 followed by 07 FF.
                Assert.Equal(new byte[] { 0x02, 0x10, 0x07, 0xFF }, request.Data);
                Assert.Equal(new byte[] { 0x01, 0xA2, 0xB3, 0xC4 }, request.OptionalData.Take(4));
                AnswerWhenAwaited(gateway, send, RecomFunctionCode.GET_METADATA_RESPONSE, 0xD0, 0, 0, 1, 3);
                Assert.True(SpinWait.SpinUntil(() => info.Status == RecomStatus.OK, 3000));

                // Status turns BUSY at once, and TIMEOUT after the 1500 ms wait passes with no
                // answer.
                send.Exectue(info, "getMetadata", reman, 0x01A2B3C4);
                Assert.Equal(RecomStatus.BUSY, info.Status);
                Assert.True(SpinWait.SpinUntil(() => info.Status == RecomStatus.TIMEOUT, 4000));
            });
        }

        [Fact]
        public void ATableFetchTimesOutWhenALaterCheckedEntryGetsNoAnswer()
        {
            OnTheGateway((gateway, send, reman) =>
            {
                RecomInfo info = new RecomInfo();
                // Two checked entries get two requests, but only the first is answered.
                info.LtListIn.Add(new LTDetails(0, 0, new EEPType(0, 0, 0), 0, true));
                info.LtListIn.Add(new LTDetails(1, 0, new EEPType(0, 0, 0), 0, true));

                send.Exectue(info, "getInboundTable", reman, 0x01A2B3C4);
                AnswerWhenAwaited(gateway, send, RecomFunctionCode.GET_TABLE_RESPONSE, 0x00, 0, 0x01, 0x02, 0x03, 0x04, 0xA5, 0x02, 0x05, 7);
                // The wait is longer than in the other test because two requests each have their
                // own response wait.
                Assert.True(SpinWait.SpinUntil(() => info.Status != RecomStatus.BUSY, 8000));
                Assert.Equal(RecomStatus.TIMEOUT, info.Status);
                Assert.Equal(2, gateway.Received.Count(p => p.Type == 7));
            });
        }

        /// <summary>
        /// A telegram log that keeps two events.
        /// </summary>
        private class ShortLog : ITelegramService
        {
            /// <summary>
            /// A limit of two makes the log drop the oldest of the three messages below.
            /// </summary>
            public int MaximalEventCount
            {
                get { return 2; }
            }

            public ObservableCollection<DolphinEvent> GetEventLog()
            {
                return null;
            }
        }

        [Fact]
        public void TheLogDecodesQueryIDAndQueryStatusAnswersAndKeepsTheNewest()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            EventAggregator aggregator = new EventAggregator();
            IRecomLogService log = new RecomLogService(aggregator, new NetworkNodesService(aggregator), new ShortLog());
            RemanMessage queryId = new RemanMessage(0x604, new byte[] { 0xA5, 0x08, 0x28 }, 0xFFFFFFFF);
            RemanMessage queryStatus = new RemanMessage(0x608, new byte[] { 0x81, 0x02, 0x34, 0x05 }, 0xFFFFFFFF);

            // This message is logged first and then dropped once a third arrives; sent messages
            // are logged as well as received ones.
            aggregator.GetEvent<DolphinEventReceivedEvent>().Publish(new RemanMessage(0x06, new byte[0], 0xFFFFFFFF));
            aggregator.GetEvent<DolphinEventReceivedEvent>().Publish(queryId);
            aggregator.GetEvent<DolphinEventSendEvent>().Publish(queryStatus);

            Assert.Equal(new[] { queryId, queryStatus }, log.GetMessageLog());
            Assert.Equal("QUERY ID ANSWER: EEP: RORG=0xA5, Func=0x2, Type=0x5", queryId.DecodedMessage);
            Assert.Equal("QUERY STATUS ANSWER\n  Code set: 128\n  Last SEQ: 1\n  Last function: 0x0234\n  Last return code: Wrong data size",
                queryStatus.DecodedMessage);
        }
    }
}
