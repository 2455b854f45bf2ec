/*
 * View contract that receives its presentation model through SetModel.
 */
using System.Windows;

namespace MileBex.Modules.GP.GPViewer
{
    public interface IGPView
    {
        void SetModel(IGPViewPresentationModel model);
    }
}
