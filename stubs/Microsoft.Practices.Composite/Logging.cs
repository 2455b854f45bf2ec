// Stand-in for the Composite Application Library (CAL): its logging namespace, which modules import.
namespace Microsoft.Practices.Composite.Logging
{
    /// <summary>
    /// The logger contract of the library; nothing in this program logs through it.
    /// </summary>
    public interface ILoggerFacade
    {
    }
}
