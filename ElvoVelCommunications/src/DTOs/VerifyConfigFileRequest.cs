using System.Runtime.Serialization;

namespace ElvoVel.Communications.DTOs
{
    /// <summary>
    /// Verify config file request.
    /// </summary>
	[DataContract]
    public struct VerifyConfigFileRequest
	{
        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
	    [DataMember]
	    public string Key { get; set; }

        /// <summary>
        /// Gets or sets the IMEI.
        /// </summary>
        /// <value>The IMEI.</value>
        [DataMember]
        public string IMEI { get; set; }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>The data.</value>
        [DataMember]
        public string Data { get; set; }
	}
}
