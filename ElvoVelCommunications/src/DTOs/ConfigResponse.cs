/*
 * Serializable response carrying an integer status, a text message and raw byte data.
 */
using System.Runtime.Serialization;

namespace ElvoVel.Communications.DTOs
{
    [DataContract]
	public class ConfigResponse
	{
		[DataMember]
		public string message { get; set; }

	    [DataMember]
		public byte[] data { get; set; }

		[DataMember]
		public int status { get; set; }
	}
}
