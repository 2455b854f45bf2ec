/*
 * Pairs a presentation model that exposes its view with a view that accepts the concrete model.
 */
namespace MileBex.Modules.RemoteCommissioning.RemoteCommissioner
{

    public interface IRemoteCommissionerPresentationModel
    {
        IRemoteCommissionerView View { get; }
    }

    public interface IRemoteCommissionerView
    {
        void SetModel(RemoteCommissionerPresentationModel model);
    }
}
