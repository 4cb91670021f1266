namespace ElvoVel.Communications.DeviceCommands.Commands
{
    /// <summary>
    /// Commands identifiers
    /// </summary>
    public static class DevicesCommandConstants
    {
        #region Constants
        /// <summary>
        /// Download Configuration File command
        /// </summary>
        public const byte DownloadConfigFile = 0x40;
        /// <summary>
        /// Abort the download process
        /// </summary>
        public const byte DownloadConfigFile_Sub_DownloadAbort = 0x03;
        /// <summary>
        /// Send one block of data of the configuration file
        /// </summary>
        public const byte DownloadConfigFile_Sub_DownloadBodyData = 0x02;
        /// <summary>
        /// Send the header data
        /// </summary>
        public const byte DownloadConfigFile_Sub_DownloadHeaderData = 0x01;
        /// <summary>
        /// Restore the last saved file (this command has not been implemented)
        /// </summary>
        public const byte DownloadConfigFile_Sub_DownloadRestore = 0x04;
        /// <summary>
        /// Restore the configuration file to the default file
        /// </summary>
        public const byte DownloadConfigFile_Sub_ResetToDefault = 0x07;
        /// <summary>
        /// Check remaining time to block the device by wrong authentication key
        /// </summary>
        public const byte DownloadConfigFile_CheckRemainingTime = 0x08;
        /// <summary>
        /// Verify the config file
        /// </summary>
        public const byte DownloadConfigFile_Sub_VerifyConfigFile = 0x09;
        /// <summary>
        /// Get the status of the config file
        /// </summary>
        public const byte DownloadConfigFile_Sub_GetStatus = 0x0A;
        /// <summary>
        /// Activate NFX Adapter mode
        /// </summary>
        public const byte DownloadConfigFile_Sub_ActivateNfxMode = 0x0B;
        /// <summary>
        /// Go to Sleep command
        /// </summary>
        public const byte GoToSleep = 0x43;
        /// <summary>
        /// Get VIN information command
        /// </summary>
        public const byte ReadVIN = 0x42;
        /// <summary>
        /// Basic scan command
        /// </summary>
        public const byte ReadVIN_BasicScan = 0x00;
        /// <summary>
        /// Full scan command
        /// </summary>
        public const byte ReadVIN_FullScan = 0x01;
        /// <summary>
        /// Get PID information command
        /// </summary>
        public const byte ReadPID = 0x41;
        /// <summary>
        /// Get Available Pids command
        /// </summary>
        public const byte ReadPID_Sub_GetAvailable = 0x01;
        /// <summary>
        /// Get Pid values command
        /// </summary>
        public const byte ReadPID_Sub_GetValues = 0x02;
        /// <summary>
        /// Check Ignition command
        /// </summary>
        public const byte ReadPID_Sub_CheckIgnitionStatus = 0x03;
        /// <summary>
        /// Check if the vehicle is stopped command
        /// </summary>
        public const byte ReadPID_Sub_CheckVehicleNotInMotion = 0x04;
        /// <summary>
        /// ObdPortAnalysis command
        /// </summary>
        public const byte ObdPortAnalysis = 0x38;
        /// <summary>
        /// OBD2 Diagnostic Commands
        /// </summary>
        public const byte OBD2Commands = 0x46;
        /// <summary>
        /// Search for protocol command
        /// </summary>
        public const byte OBD2Commands_Sub_SearchForProtocol = 0x01;
        /// <summary>
        /// Read PID command in manual mode
        /// </summary>
        public const byte OBD2Commands_Sub_ReadPidManual = 0x02;
        /// <summary>
        /// Read PID command in automatic mode
        /// </summary>
        public const byte OBD2Commands_Sub_ReadPidAuto = 0x03;
        /// <summary>
        /// Read Present DTC command
        /// </summary>
        public const byte OBD2Commands_Sub_ReadPresentDtcs = 0x04;
        /// <summary>
        /// Read Pending DTC command
        /// </summary>
        public const byte OBD2Commands_Sub_ReadPendingDtcs = 0x05;
        /// <summary>
        /// Erase DTC (MIL off) command
        /// </summary>
        public const byte OBD2Commands_Sub_EraseDtcs = 0x06;
        /// <summary>
        /// Read Historic DTC command
        /// </summary>
        public const byte OBD2Commands_Sub_ReadHistoricDtcs = 0x07;
        /// <summary>
        /// Read General Device Information command
        /// </summary>
        public const byte ReadDeviceInformation = 0x18;
        /// <summary>
        /// Special command used to set/retrieve information
        /// </summary>
        public const byte SpecialCommand = 0x4A;
        /// <summary>
        /// General subcommand for Special command
        /// </summary>
        public const byte SpecialCommand_Sub = 0x01;
        /// <summary>
        /// Execute script command
        /// </summary>
        public const byte ExecuteScript = 0x4B;
        /// <summary>
        /// Execute script command
        /// </summary>
        public const byte ExecuteScript_Sub = 0x01;
        /// <summary>
        /// Segment Spacing command
        /// </summary>
        public const byte SegmentSpacing = 0x4D;
        /// <summary>
        /// General subcommand for Segment Spacing command
        /// </summary>
        public const byte SegmentSpacing_Sub = 0x01;
        #endregion Constants
    }
}
