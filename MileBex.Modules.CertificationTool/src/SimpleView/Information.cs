/*
 * Holds a single name string and has no other state.
 */
namespace MileBex.Modules.CertificationTool.SimpleView
{
    public class Information
    {
        public string Name { get; set; }
    }
}
