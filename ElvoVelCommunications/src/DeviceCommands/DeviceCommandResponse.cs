using ElvoVel.Communications.Helpers.DataAccess;

namespace ElvoVel.Communications.DeviceCommands
{
    /// <summary>
    /// Basic device command response class
    /// </summary>
    public class DeviceCommandResponse
    {
        #region Public Properties
        /// <summary>
        /// Indicates whether the command was successfully executed
        /// </summary>
        public readonly bool Success;
        /// <summary>
        /// Contains the error text if the command failed
        /// </summary>
        public readonly string ErrorMessage;
        #endregion Public Properties

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="success">Indicates whether the command was successfully executed</param>
        /// <param name="errorMessage">Contains the error text if the command failed</param>
        public DeviceCommandResponse(bool success, string errorMessage = null)
        {
            // Success and ErrorMessage are set independently, so a failed response may carry a
            // null message and a successful one may still carry text; callers should test Success
            // rather than the message.
            Success = success;
            ErrorMessage = errorMessage;
        }
        #endregion Constructors
    }
}
