/*
 * Holds the values parsed from a firmware image's header: version numbers, key and CRC bytes,
 * block counts and record size.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElvoVel.Communications.DTOs
{
	[DataContract]
	public class FirmwareHeader
	{
		/// <summary>
		/// Header length in bytes; ExtractHeader reads this many and ExtractDataBlocks starts after
		/// them.
		/// </summary>
		[DataMember]
		public const int C_HEADERSIZE = 14;

		[DataMember]
		public int FileVersion { get; set; }

		[DataMember]
		public int FirmwareVersion { get; set; }

		[DataMember]
		public int FirmwareRevision { get; set; }

		[DataMember]
		public IEnumerable<byte> FirmwareKey { get; set; }

		[DataMember]
		public IEnumerable<byte> FirmwareCRC { get; set; }

		[DataMember]
		public int TotalBlocks { get; set; }

		[DataMember]
		public int RecordBytesSize { get; set; }

		[DataMember]
		public int TransmittedBlocks { get; set; }
	}
}
