/*
 * Serializable response carrying an integer status, a message and its returned data as text.
 */
using System.Runtime.Serialization;

namespace ElvoVel.Communications.DTOs
{
	[DataContract]
    public class GenerateUnlockCodeResponse
	{

		[DataMember] 
		public int status {get;set;}

		[DataMember] 
		public string message {get;set;}

		[DataMember] 
		public string data {get;set;}
    }
}
