/*
 * Plain holder for a COM port number, customer id, API key, firmware version string and override
 * flag, with no logic.
 */
namespace NC1701Cli.Entities
{
    class SettingsFile
    {
        public int COMPort { get; set; }
        public int CustomerId { get; set; }
        public string APIKey { get; set; }
        public string FirmwareVersion { get; set; }
        public bool FirmwareOverride { get; set; }
    }
}
