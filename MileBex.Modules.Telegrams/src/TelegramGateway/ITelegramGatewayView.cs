/*
 * Gateway view contract; SetModel hands the view the presentation model it works with.
 */
namespace MileBex.Modules.Telegrams.TelegramGateway
{
    public interface ITelegramGatewayView
    {
        void SetModel(ITelegramGatewayPresentationModel model);
    }
}
