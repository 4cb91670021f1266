namespace ElvoVel.Helpers
{
    /// <summary>Script processing results reported by the telematics service.</summary>
    internal class ENScript
    {
        /// <summary>
        /// On a failed intrusive run the service sends the same script again, to be executed
        /// without requesting a new one.
        /// </summary>
        public enum Results
        {
            Rejected = 0,
            FailedIntrusive = 2
        }
    }
}
