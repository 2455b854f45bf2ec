/*
 * Viewer presentation-model contract that exposes only its view, through the View property.
 */
namespace MileBex.Modules.Telegrams.TelegramViewer
{
    public interface ITelegramPresentationModel
    {
        ITelegramView View { get; }
    }
}
