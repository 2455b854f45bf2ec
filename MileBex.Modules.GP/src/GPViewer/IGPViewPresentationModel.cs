/*
 * Presentation model contract that exposes its paired view through View.
 */
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.GP.GPViewer
{
    public interface IGPViewPresentationModel
    {
        IGPView View { get; }
        
    }
}
