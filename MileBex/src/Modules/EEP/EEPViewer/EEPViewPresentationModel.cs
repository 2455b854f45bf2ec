namespace MileBex.Modules.EEP.EEPViewer
{
	/// <summary>
	/// Presentation model of the EEP browser: it hands itself to its view.
	/// </summary>
	public class EEPViewPresentationModel : IEEPViewPresentationModel
	{
		public EEPViewPresentationModel(IEEPView view)
		{
			this.View = view;
			this.View.SetModel(this);
		}

		public IEEPView View { get; private set; }
	}
}
