namespace ElvoVel.Communications.DeviceCommands.Commands
{
    /// <summary>
    /// Unit constants
    /// </summary>
    public static class UnitConstants
    {
        #region Constants
        /// <summary>
        /// US Gallon unit indicator (value 290)
        /// </summary>
        public const int VOLUME_USGALLON = 290;
        /// <summary>
        /// Litres unit indicator (value 476)
        /// </summary>
        public const int VOLUME_LITRES = 476;
        /// <summary>
        /// Distance in Kilometres unit indicator (value 398)
        /// </summary>
        public const int DISTANCE_KM = 398;
        /// <summary>
        /// Distance in Miles unit indicator (value 578)
        /// </summary>
        public const int DISTANCE_MILES = 578;
        /// <summary>
        /// Distance in Metres unit indicator (value 497)
        /// </summary>
        public const int DISTANCE_METRES = 497;
        /// <summary>
        /// Pressure in PSI unit indicator (Value 765)
        /// </summary>
        public const int PRESSURE_PSI = 765;
        /// <summary>
        /// Pressure in kPa unit indicator (Value 422)
        /// </summary>
        public const int PRESSURE_KPA = 422;
        /// <summary>
        /// Speed in Kilometres/Hour unit indicator (Value 402)
        /// </summary>
        public const int SPEED_KMH = 402;
        /// <summary>
        /// Speed in Miles/Hour unit indicator (Value 676)
        /// </summary>
        public const int SPEED_MPH = 676;
        #endregion Constants
    }
}
