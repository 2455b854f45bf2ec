/*
 * View contract: the presentation model is handed over through SetModel, and AutoscrollRefresh is
 * called on the view.
 */
using MileBex.Modules.Telegrams.TelegramLog;

namespace MileBex.Modules.Telegrams.Interfaces
{
    public interface ITelegramLogView
    {
        void SetModel(ITelegramLogPresentationModel model);
        void AutoscrollRefresh();
    }
}
