namespace ElvoVel.Communications.DeviceCommands.Commands
{
    /// <summary>
    /// Response code identifiers for when a command succeeds
    /// </summary>
    public static class DevicesResponseCodeConstants
    {
        #region Constants
        /// <summary>
        /// Read PID command success response code
        /// </summary>
        public const byte ReadPID_SuccessResponseCode = 0xC1;
        /// <summary>
        /// Read VIN command success response code
        /// </summary>
        public const byte ReadVIN_SuccessResponseCode = 0xC2;
        /// <summary>
        /// Retrieve authentication key command success response code
        /// </summary>
        public const byte RetrieveAuthKey_SuccessResponseCode = 0xC5;
        /// <summary>
        /// OBD 2 command success response code
        /// </summary>
        public const byte OBD2Commands_SuccessResponseCode = 0xC6;
        /// <summary>
        /// Analyze OBD port command success response code
        /// </summary>
        public const byte AnalyzeObdPort_SuccessResponseCode = 0xB8;
        #endregion Constants
    }
}
