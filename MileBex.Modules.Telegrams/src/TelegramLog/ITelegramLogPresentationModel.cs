using MileBex.Modules.Telegrams.Interfaces;

namespace MileBex.Modules.Telegrams.TelegramLog
{
    /// <summary>
    /// Telegram Log Presentation Model Interface
    /// </summary>
    public interface ITelegramLogPresentationModel
    {
        /// <summary>
        /// Gets the View.
        /// </summary>
        /// <value>The View of this class</value>
        ITelegramLogView View { get; }
    }
}
