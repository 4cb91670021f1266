namespace ElvoVel.Communications.DeviceCommands.Commands
{
    /// <summary>
    /// ZENTAZO Module Commands
    /// </summary>
    public enum NC1701Commands : byte
    {
        /// <summary>
        /// Retrieves the devices license key that is required for downloading new configuration files
        /// </summary>
        RetrieveConfigFileAuthenticationKey = 0x45
    }
}
