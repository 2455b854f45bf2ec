namespace MileBex.Modules.Telegrams.TelegramViewer
{
    /// <summary>
    /// Telegram viewer view; receives its presentation model through SetModel.
    /// </summary>
    public interface ITelegramView
    {
        /// <summary>
        /// Sets the model.
        /// </summary>
        /// <param name="model">The model.</param>
        void SetModel(ITelegramPresentationModel model);
    }
}
