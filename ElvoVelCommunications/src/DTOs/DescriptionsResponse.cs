/*
 * Serializable description entry keyed by an integer id, with unit identifiers, a numeric scaling
 * factor and free-text scaling information.
 */
using System.Runtime.Serialization;


namespace ElvoVel.Communications.DTOs
{
	[DataContract]
	public class DescriptionsResponse
	{              

		[DataMember] 
		public int id {get;set;}

		[DataMember] 
		public string description {get;set;}

		[DataMember] 
		public string unitId {get;set;}

		[DataMember] 
		public string unitReference {get;set;}

		[DataMember] 
		public double scalingFactor {get;set;}

		[DataMember] 
		public string scalingInfo {get;set;}

	}
}
