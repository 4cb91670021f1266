using System;
using System.Runtime.Serialization;
using ElvoVel.Communications.Helpers.DataAccess;


namespace ElvoVel.Communications.DTOs
{
	#region FirmwareDownload

    /// <summary>
    /// Request for firmware download.
    /// </summary>
	[DataContract]
	public class FirmwareBlockRequest
	{
        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
		[DataMember]
		public string key { get; set; }

        /// <summary>
        /// Gets or sets the first chunk.
        /// </summary>
        /// <value>The first chunk.</value>
		[DataMember]
		public int firstChunk { get; set; }

        /// <summary>
        /// Gets or sets the number chunks.
        /// </summary>
        /// <value>The number chunks.</value>
		[DataMember]
		public int numChunks { get; set; }

        /// <summary>
        /// Gets or sets the firmware key.
        /// </summary>
        /// <value>The firmware key.</value>
		[DataMember]
        public string firmwareKey { get; set; }
	}


    /// <summary>
    /// Firmware summary descriptor.
    /// </summary>
	[DataContract]
	public class FirmwareListItem
	{
        /// <summary>
        /// Gets or sets the firmware key.
        /// </summary>
        /// <value>The firmware key.</value>
		[DataMember]
        public string FirmwareKey { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version.</value>
		[DataMember]
		public string Version { get; set; }

        /// <summary>
        /// Gets or sets the date released.
        /// </summary>
        /// <value>The date released.</value>
		[DataMember]
		public string DateReleased { get; set; }

        /// <summary>
        /// Gets or sets the beta version.
        /// </summary>
        /// <value>The beta version.</value>
		[DataMember]
		public int BetaVersion { get; set; }

        /// <summary>
        /// Gets or sets the available version.
        /// </summary>
        /// <value>The available version.</value>
		[DataMember]
		public int AvailableVersion { get; set; }
	}

    /// <summary>
    /// Firmware specific request to retrieve.
    /// </summary>
	[DataContract]
	public class FirmwareSpecificRequest
	{
        /// <summary>
        /// Gets or sets the firmware key.
        /// </summary>
        /// <value>The firmware key.</value>
		[DataMember]
        public string firmwareKey { get; set; }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
		[DataMember]
		public string key { get; set; }
	}
	#endregion
}
