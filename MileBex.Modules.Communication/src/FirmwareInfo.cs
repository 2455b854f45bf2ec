namespace MileBex.Modules.Communication
{
    /// <summary>
    /// A firmware package as its description file tells it; FileName is the description's path.
    /// </summary>
    public class FirmwareInfo
    {
        public string Name { get; set; }

        public string Version { get; set; }

        public string Description { get; set; }

        public string RadioDBm { get; set; }

        public string RadioFreq { get; set; }

        public string RadioVersion { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// A package from FirmwareV4, written with eopx2.
        /// </summary>
        public bool IsV4 { get; set; }
    }
}
