/*
 * Provides the region names as string constants. Const values are compiled into each referencing
 * assembly, so those assemblies must be rebuilt after a value here changes.
 */
namespace MileBex.Infrastructure
{
    /// <summary>
    /// This class contains region names used for navigation.
    /// </summary>
    public class RegionNames
    {
        public const string MenuRegion = "MenuRegion";
        public const string MainToolBarRegion = "MainToolBarRegion";
        public const string MainRegion = "MainRegion";
        public const string TelegramRegion = "TelegramRegion";
        public const string ShellRegion = "ShellRegion";
        public const string ActionRegion = "ActionRegion";
        public const string ResearchRegion = "ResearchRegion";
    }
}
