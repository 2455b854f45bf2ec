/*
 * Holds one data grid row as five plain string properties, with no validation or behaviour.
 */
namespace MileBex.Modules.CertificationTool.SimpleView
{
    public class DataGridConsumerData
    {
        public string RORG { get; set; }
        public string Data { get; set; }
        public string OptionalData { get; set; }
        public string  Status { get; set; }
        public string ESP3RAW { get; set; }
    }
}
