/*
 * Declares a presentation model contract that exposes its paired view through View.
 */
namespace MileBex.Modules.EEP.EEPViewer
{
    public interface IEEPViewPresentationModel
    {
        IEEPView View { get; }
    }
}
