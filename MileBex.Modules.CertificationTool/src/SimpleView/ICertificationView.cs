/*
 * Links a certification presentation model, which exposes its view, to a view receiving it.
 */
namespace MileBex.Modules.CertificationTool.SimpleView
{
    public interface ICertificationPresentationModel
    {
        ICertificationView View { get; }
    }

    public interface ICertificationView
    {
        void SetModel(ICertificationPresentationModel model);
    }
}
