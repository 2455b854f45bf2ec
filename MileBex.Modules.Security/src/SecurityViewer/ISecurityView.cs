namespace MileBex.Modules.Security.SecurityViewer
{
    /// <summary>
    /// The security view: it shows what its presentation model holds.
    /// </summary>
    public interface ISecurityView
    {
        void SetModel(ISecurityViewPresentationModel model);
    }

    /// <summary>
    /// The security view's presentation model, the view's data context.
    /// </summary>
    public interface ISecurityViewPresentationModel
    {
    }
}
