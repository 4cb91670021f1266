namespace ElvoVel.Helpers
{
    /// <summary>Script processing results reported by the telematics service.</summary>
    internal class ENScript
    {
        /// <summary>
        /// Status 2 is not a result: it carries a follow-up script.
        /// </summary>
        public enum Results
        {
            Rejected = 0,
            FailedIntrusive = 3
        }
    }
}
