/*
 * Builds a radio packet from an editable TelegramERP2 and writes it through the communication
 * service, and offers a bound command that sets the telegram's sender ID. Execute converts
 * TelegramToSend with TelegramToPacketERP2 and sends the result, always returning true. The string
 * command either clears the ID or queries the device and copies four response bytes into the ID,
 * then raises a change notification for "ID". Clone gives the copy its own telegram so the two
 * instances don't share one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Microsoft.Practices.Composite;
using Microsoft.Practices.Composite.Logging;
using Microsoft.Practices.Composite.Presentation;
using Microsoft.Practices.Composite.Presentation.Commands;

using MileBex.Modules.Kernel.Operations;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Telegrams.Models;

namespace MileBex.Modules.Telegrams.TelegramGateway
{
   [Serializable]
    public class SendTelegramERP2Operation : Operation
    {
        /// <summary>
        /// Excluded from serialization; Init, which the constructor calls, creates it.
        /// </summary>
        [NonSerialized]
        private ICommand setIDCommand;

        private TelegramERP2 telegramToSend;

        /// <summary>
        /// The index of the entry that matches the telegram's Choice byte becomes the low field of
        /// the header byte.
        /// </summary>
        private byte[] LookupRORG = { 0xF6, 0xD5, 0xA5, 0xD0, 0xD2, 0xD4, 0xD1, 0x30, 0x31, 0x35, 0xB3 };


        public SendTelegramERP2Operation()
        {
            Init();
            Description = "Send a telegram to an ESP3 device";
        }
        public TelegramERP2 TelegramToSend
        {
            get { return telegramToSend; }
            set { telegramToSend = value; }
        }

        #region OperationGeneric

        public override void Init()
        {
            SetIDCommand = new DelegateCommand<string>(onSetIDCommand);

        }

        /// <summary>
        /// "Forget" zeroes the ID, "Read" and any other non-null string query the device, and null
        /// does nothing. The ID changes only when the response passes every check; otherwise it is
        /// left as it was.
        /// </summary>
        private void onSetIDCommand(string message)
        {
            PacketESP3 idBaseResponse, versionResponse;
            if (message == null)
            {
                return;
            }
            switch (message)
            {
                case "Forget":
                    TelegramToSend.ID = 0;
                    TelegramToSend.NotifyPropertyChanged("ID");
                break;
                case "Read":
                    idBaseResponse = communicationService.Write(new PacketESP3(PacketType.CommonCommand, new byte[] { 0x08 })) as PacketESP3;
                    // The response must have the response type, a length of 5 and a success code
                    // first. Bytes 1–4 then form the ID, most significant first, so FF 80 12 34
                    // gives 0xFF801234.
                    if (idBaseResponse != null && idBaseResponse.Type == (byte)PacketType.ResponseResponse && idBaseResponse.Length == 5 && idBaseResponse.Data[0] == (byte)ReturnType.RET_OK)
                    {
                        TelegramToSend.ID = (uint)(idBaseResponse.Data[1] << 24 | idBaseResponse.Data[2] << 16 | idBaseResponse.Data[3] << 8 | idBaseResponse.Data[4]);
                        TelegramToSend.NotifyPropertyChanged("ID");
                    }
                break;
                default:
                    // Any other string sends a different query. Its 33-byte response carries the
                    // ID at bytes 9–12, in the same order.
                    versionResponse = communicationService.Write(new PacketESP3(PacketType.CommonCommand, new byte[] { 0x03 })) as PacketESP3;
                    if (versionResponse != null && versionResponse.Type == (byte)PacketType.ResponseResponse && versionResponse.Length == 33 && versionResponse.Data[0] == (byte)ReturnType.RET_OK)
                    {
                        TelegramToSend.ID = (uint)(versionResponse.Data[9] << 24 | versionResponse.Data[10] << 16 | versionResponse.Data[11] << 8 | versionResponse.Data[12]);
                        TelegramToSend.NotifyPropertyChanged("ID");
                    }
                break;
            }
            
        }

        /// <summary>
        /// The packet data is laid out as: header byte, an optional length byte, an optional Choice
        /// byte, the address bytes, the payload, the optional data, and then a trailing zero.
        /// </summary>
        public PacketESP3 TelegramToPacketERP2(TelegramERP2 t)
        {
            List<byte> data = new List<byte>();
            PacketESP3 packet = new PacketESP3();
            packet.Type = (byte)PacketType.RadioERP2;
        
            int lengthOptionalData;
            



            // 15 stays when no table entry matches the Choice byte, and that later makes the code
            // write the Choice byte explicitly.
            int TELEGRAM_SIZE_ORGANISATION = 15;
            for (int i = 0; i < LookupRORG.Length; i++ ){
                if (t.Choice==LookupRORG[i]){
                    TELEGRAM_SIZE_ORGANISATION = i;
                    break;
                }
            }

            // Address control goes in the top three bits and the table index in the low bits. For
            // example, AddressCtrl 1 with index 2 gives 0x20 | 0x02 = 0x22.
            byte header_addr_ctrl = (byte)(((byte)t.AddressCtrl << 5) | TELEGRAM_SIZE_ORGANISATION);

            byte[] OptionalData = t.OptionalData != null ? t.OptionalData : new byte[0];
            lengthOptionalData = OptionalData.Length;
            // The low nibble of Status goes in the upper nibble and the optional data count in the
            // lower one. Status 3 with two optional bytes gives 0x32.
            byte header_length = (byte)(((t.Status&15) <<4) + lengthOptionalData);

            // A nonzero length byte is flagged by setting 0x10 in the header and is written only
            // then. With status 0 and no optional data, the packet has no length byte.
            if (header_length != 0)
            {
                header_addr_ctrl|= 0x10;
            }
            data.Add(header_addr_ctrl);
            if (header_length != 0)
            {
                data.Add(header_length);
            }
            //If you have dynamic length
            if (TELEGRAM_SIZE_ORGANISATION == 15)
            {
                data.Add(t.Choice);
            }
            // ID bytes are written most significant first. An AddressCtrl value not listed here
            // adds no address bytes.
            switch (t.AddressCtrl) {
                case AddressCtrlEnum.SrcID24:
                    data.Add((byte)((t.ID >> 16) & 0xff));
                    data.Add((byte)((t.ID >> 8) & 0xff));
                    data.Add((byte)((t.ID >> 0) & 0xff));
                    break;
                case AddressCtrlEnum.SrcID32:
                    data.Add((byte)((t.ID >> 24) & 0xff));
                    data.Add((byte)((t.ID >> 16) & 0xff));
                    data.Add((byte)((t.ID >> 8) & 0xff));
                    data.Add((byte)((t.ID >> 0) & 0xff));
                    break;
                case AddressCtrlEnum.SrcID32_Dst32:
                    data.Add((byte)((t.ID >> 24) & 0xff));
                    data.Add((byte)((t.ID >> 16) & 0xff));
                    data.Add((byte)((t.ID >> 8) & 0xff));
                    data.Add((byte)((t.ID >> 0) & 0xff));
                    data.Add((byte)((t.DestinationID >> 24) & 0xff));
                    data.Add((byte)((t.DestinationID >> 16) & 0xff));
                    data.Add((byte)((t.DestinationID >> 8) & 0xff));
                    data.Add((byte)((t.DestinationID >> 0) & 0xff));
                    break;

                // Two leading zero bytes pad the 32-bit ID out to six bytes.
                case AddressCtrlEnum.SrcID48:
                    data.Add((byte)0);
                    data.Add((byte)0);
                    data.Add((byte)((t.ID >> 24) & 0xff));
                    data.Add((byte)((t.ID >> 16) & 0xff));
                    data.Add((byte)((t.ID >> 8) & 0xff));
                    data.Add((byte)((t.ID >> 0) & 0xff));
                    break;
             }
        
            
            data.AddRange(t.Data);
            data.AddRange(OptionalData);
            data.Add((byte)0x00);//Status byte


            packet.Data = data.ToArray();
            return packet;

        }

        public override bool Execute()
        {
            // The result of the write isn't checked, so Execute reports true either way.
            communicationService.Write(TelegramToPacketERP2(TelegramToSend));
            return true;
            
        }

            public ICommand SetIDCommand
        {
            get { return setIDCommand; }
            private set
            {
                setIDCommand = value;
                NotifyPropertyChanged("SetIDCommand");
            }
        }

        #endregion OperationGeneric
        /// <summary>
        /// base.Clone copies the operation, then the telegram is replaced with its own copy so
        /// edits on the clone leave the original untouched.
        /// </summary>
        public override object Clone()
        {
            SendTelegramERP2Operation clone = (SendTelegramERP2Operation)base.Clone();
            clone.TelegramToSend = (TelegramERP2)this.TelegramToSend.Clone();
            return clone;
        }

    }
}
