namespace ElvoVel.Communications
{
    public class ToolType
    {
        /// <summary>
        /// Defines the supported tool types, and their corresponding firmware codes.
        /// </summary>
        public enum ToolTypeEnum
        {
            Unknown = 0,
            /// <summary>
            /// Matches the type code in byte 1 of the tool info reply.
            /// </summary>
            ZENTAZO = 8,
        }

    }
}
