/*
 * Serializable result pairing raw byte data with a success flag.
 */
using System.Runtime.Serialization;

namespace ElvoVel.Communications.DTOs
{
	[DataContract]
	public class DataResponse
	{
		[DataMember]
		public byte[] Data {get;set;}
		
		[DataMember]
		public bool IsSuccess {get;set;}
	}
}
