/*
 * Declares a view contract that is handed its presentation model through SetModel.
 */
namespace MileBex.Modules.EEP.EEPViewer
{
	public interface IEEPView
	{
		void SetModel( IEEPViewPresentationModel model );
	}
}
