/*
 * Serializable response carrying only an integer status and a message.
 */
using System.Runtime.Serialization;

namespace ElvoVel.Communications.DTOs
{
	[DataContract]
	public class ScriptResetResponse
	{

		[DataMember] 
		public int Status {get;set;}

		[DataMember] 
		public string Message {get;set;}
    }
}
