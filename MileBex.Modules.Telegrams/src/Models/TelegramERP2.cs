using System;
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.Telegrams.Models
{
    /// <summary>
    /// A telegram to send or wait for over ERP2: a telegram with its address mode and the optional
    /// data that goes behind its payload.
    /// </summary>
    [Serializable]
    public class TelegramERP2 : Telegram
    {
        public AddressCtrlEnum AddressCtrl { get; set; }

        public byte[] OptionalData { get; set; }
    }
}
