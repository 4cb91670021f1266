using System;
using System.Collections.Generic;


namespace ElvoVel.Communications
{
    public class ToolInfo
    {
        public enum eToolStatus
        {
            Disconnected = 0,
            ConnectedBySerial,
            ConnectedByUSB,
            ConnectedByBluetooth,
            ConnectedByWifi,
            ConnectedBySimulator,
            ConnectedByUsbOrBluetooth,
        }
        public eToolStatus ConnectionStatus { get; set; }
        public string ConnectionString { get; set; }
        public List<byte> FirmwareBytes { get; set; }
        public FirmwareStatusType FirmwareStatus { get; set; }
        public int FirmwareVersion { get; set; }

        /// <summary>
        /// The version is constructed of the first two firmware bytes of the included information. 
        /// This allows for easy comparison of the version to another instance of type Version.
        /// </summary>
        public Version FirmwareVersionFormatted
        {
            get
            {
                // A zero version gives 0.0 so callers can compare without checking FirmwareBytes.
                var version = new Version(0, 0);
                if (FirmwareVersion > 0)
                {
                    version = new Version(FirmwareBytes[0], FirmwareBytes[1]);
                }
                return version;
            }
        }

        public string FirmwareVersionString
        {
            get
            {
                if (FirmwareBytes != null)
                {
                    // Two hex bytes side by side, so version 2, revision 5 prints as the hex of 2
                    // followed by the hex of 5.
                    return ByteConversions.ToHex(FirmwareBytes[0]) + ByteConversions.ToHex(FirmwareBytes[1]);
                }
                return "";
            }
        }

        /// <summary>
        /// This is needed when a tool parameter or tool function requires the integer form of the serial number.
        /// </summary>
        public int SafeSerialNumber
        {
            get
            {
                // Throws when SerialNumber holds non-digits, such as a leading model series
                // letter.
                return Convert.ToInt32(SerialNumber);
            }
        }

        public string SerialNumber { get; set; }
        public string ToolName { get; set; }
        public ToolType.ToolTypeEnum ToolType { get; set; }
        public int ActivePartition { get; internal set; }
        /// <summary>
        /// Firmware value of the partition swap bit.
        /// </summary>
        public int PartitionBitValue { get; internal set; }
        public enum FirmwareStatusType
        {
            OK = 0,
            ProgrammingOpen,
            Invalid,
            Unknown = 99
        }
    }
}
