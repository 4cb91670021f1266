namespace ElvoVel.Communications.DeviceCommands.Commands
{
    /// <summary>
    /// Parameter Status codes
    /// </summary>
    public static class ParamStatusConstants
    {
        #region Constants
        /// <summary>
        /// State unknown (not valid)
        /// </summary>
        public const byte Unknown = 0;
        /// <summary>
        /// State false
        /// </summary>
        public const byte False = 1;
        /// <summary>
        /// State true
        /// </summary>
        public const byte True = 2;
        /// <summary>
        /// State undetermined
        /// </summary>
        public const byte Undetermined = 4;
        #endregion Constants
    }
}
