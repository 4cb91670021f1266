/*
 * Serializable response with an integer status, a message and a script as raw bytes.
 */
using System.Runtime.Serialization;

namespace ElvoVel.Communications.DTOs
{
	[DataContract]
	public class ScriptResponse
	{

		[DataMember] 
		public int Status {get;set;}

		[DataMember] 
		public string Message {get;set;}

		[DataMember] 
		public byte[] Script {get;set;}
    }
}
