/*
 * Presentation-model contract exposing the concrete TelegramGatewayView and an ICommand named
 * AddOpCommand.
 */
using System.Windows.Input;

namespace MileBex.Modules.Telegrams.TelegramGateway
{
    public interface ITelegramGatewayPresentationModel
    {
        TelegramGatewayView View { get; }
        ICommand AddOpCommand { get; }
    }
}
