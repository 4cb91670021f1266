namespace ElvoVel.Communications.DeviceCommands.Commands
{
    /// <summary>
    /// Diagnostic Test sub command types
    /// </summary>
    public enum TestSubCommandTypes : byte
    {
        /// <summary>
        /// ISO Line Loop Back
        /// </summary>
        ISO_Loopback = 0x0D,
        /// <summary>
        /// Voltage levels on the ISO line
        /// </summary>
        Read_Voltage_ISO_Line_ADC = 0x21
    }
}
