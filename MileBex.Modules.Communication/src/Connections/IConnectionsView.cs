/*
 * Calls the model makes on its view: binding, port drop-down, busy indicator.
 */
namespace MileBex.Modules.Communication.Connections
{
    public interface IConnectionsView
    {
        void SetModel(IConnectionsPresentationModel model);

        void DropDownPort();

        void SetWorking(bool isWorking);
    }
}
