/*
 * Holds a single name string and has no other state.
 */
namespace MileBex.Modules.CertificationTool.SimpleView
{
    public class StringCheckBoxName
    {
        public string Name { get; set; }
    }
}
