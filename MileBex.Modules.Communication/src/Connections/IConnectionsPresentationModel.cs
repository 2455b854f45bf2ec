/*
 * Model contract the view relies on: its view reference and rescan command.
 */
namespace MileBex.Modules.Communication.Connections
{
    using System.Windows.Input;

    public interface IConnectionsPresentationModel
    {
        IConnectionsView View { get; set; }

        ICommand UpdateCommand { get; }
    }
}
