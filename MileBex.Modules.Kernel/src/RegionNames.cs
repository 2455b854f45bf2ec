namespace MileBex.Modules.Kernel
{
    /// <summary>
    /// Names of the shell's regions that the kernel's callers show views in.
    /// </summary>
    public class RegionNames
    {
        public const string CustomTop = "CustomTop";
    }
}
