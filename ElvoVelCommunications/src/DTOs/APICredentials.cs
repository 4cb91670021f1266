using System.Runtime.Serialization;

namespace ElvoVel.Communications.DTOs
{
	/// <summary>
	/// DTO to be used for user credentials
	/// </summary>
	[DataContract]
    public class APICredentials
	{
		/// <summary>
		/// Sent with DataContract serialization, so property names are the wire names.
		/// </summary>
		[DataMember]
		public string CustomerId { get; set; }
		
		[DataMember]
		public string APIKey { get; set; }
	}
}
