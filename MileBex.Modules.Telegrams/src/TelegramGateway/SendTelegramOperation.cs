/*
 * Holds a Telegram and, in Execute, writes it unchanged to the communication service, always
 * returning true. A string command exposed through SetIDCommand sets the telegram's ID. "Forget"
 * clears it, while "Read" and any other string query the device and copy four response bytes into
 * the ID before raising a change notification for "ID". Clone gives the copy its own telegram.
 */
using System;
using System.Windows.Input;

using Microsoft.Practices.Composite;
using Microsoft.Practices.Composite.Logging;
using Microsoft.Practices.Composite.Presentation;
using Microsoft.Practices.Composite.Presentation.Commands;

using MileBex.Modules.Kernel.Operations;
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.Telegrams.TelegramGateway
{
    [Serializable]
    public class SendTelegramOperation : Operation
    {
        /// <summary>
        /// Excluded from serialization; Init, which the constructor calls, creates it.
        /// </summary>
        [NonSerialized]
        private ICommand setIDCommand;

        Telegram telegramToSend;


        public SendTelegramOperation()
        {
            Init();
            Description = "Send a telegram to an RenleZo device";
        }
        public Telegram TelegramToSend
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
        /// Null does nothing, and a missing or malformed response leaves the ID unchanged.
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
                    // Accepted only with the response type, a length of 5 and a success code.
                    // Bytes 1–4 form the ID, most significant first, so 00 00 01 02 gives
                    // 0x00000102.
                    if (idBaseResponse != null && idBaseResponse.Type == (byte)PacketType.ResponseResponse && idBaseResponse.Length == 5 && idBaseResponse.Data[0] == (byte)ReturnType.RET_OK)
                    {
                        TelegramToSend.ID = (uint)(idBaseResponse.Data[1] << 24 | idBaseResponse.Data[2] << 16 | idBaseResponse.Data[3] << 8 | idBaseResponse.Data[4]);
                        TelegramToSend.NotifyPropertyChanged("ID");
                    }
                    break;
                default:
                    // This branch handles any non-null string other than the two named ones. It
                    // expects a 33-byte response and reads the ID from bytes 9–12.
                    versionResponse = communicationService.Write(new PacketESP3(PacketType.CommonCommand, new byte[] { 0x03 })) as PacketESP3;
                    if (versionResponse != null && versionResponse.Type == (byte)PacketType.ResponseResponse && versionResponse.Length == 33 && versionResponse.Data[0] == (byte)ReturnType.RET_OK)
                    {
                        TelegramToSend.ID = (uint)(versionResponse.Data[9] << 24 | versionResponse.Data[10] << 16 | versionResponse.Data[11] << 8 | versionResponse.Data[12]);
                        TelegramToSend.NotifyPropertyChanged("ID");
                    }
                    break;
            }
            
        }
        
        public override bool Execute()
        {
            // The Telegram object is passed to the service as it is, with no conversion, and the
            // result is ignored.
            communicationService.Write(TelegramToSend);
            return true;
            
        }

            public ICommand SetIDCommand
        {
            get { return setIDCommand; }
            // The private setter raises a change notification so a view already bound sees the
            // command that Init creates.
            private set
            {
                setIDCommand = value;
                NotifyPropertyChanged("SetIDCommand");
            }
        }

        #endregion OperationGeneric
        public override object Clone()
        {
            SendTelegramOperation clone = (SendTelegramOperation)base.Clone();
            clone.TelegramToSend = (Telegram)this.TelegramToSend.Clone();
            return clone;
        }

    }
}
