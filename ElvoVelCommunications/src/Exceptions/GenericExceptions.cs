/*
 * Defines two separate exception roots: GenericException for protocol and data errors such as CRC,
 * format, size and timeout failures, and UserException, a plain subclass of Exception. Neither
 * derives from the other, so a handler for one does not catch the other.
 */
using System;


namespace ElvoVel.Communications.Exceptions
{
	public abstract class GenericException : Exception
	{
		/// <summary>
		/// The base Exception constructor gets no message; the overriding get-only Message property
		/// below holds the text instead.
		/// </summary>
		public GenericException(string msg)
		{
			this.Message = msg;
		}

		public override string Message { get; }
	}

	public class CRCError : GenericException
	{
		public CRCError()
			: base("CRC Error")
		{

		}
		/// <summary>
		/// Prefixes the detail, so "bad block" becomes "CRC Error: bad block".
		/// </summary>
		public CRCError(string errorMessage)
			: base(string.Concat("CRC Error: ", errorMessage))
		{

		}
	}

	public class InvalidMessageFormat : GenericException
	{
		public InvalidMessageFormat()
			: base("Invalid Message Format")
		{

		}
	}

	public class InvalidMessageSize : GenericException
	{

		public InvalidMessageSize()
			: base("Invalid Message Size")
		{

		}
	}

	public class InvalidDataException : GenericException
	{

		public InvalidDataException(string message)
			: base(message)
		{

		}
	}


	public class NoDataReceived : GenericException
	{
		public NoDataReceived()
			: base("No Data Received")
		{

		}
	}

	public class TimeOutReceivingData : GenericException
	{
		public TimeOutReceivingData()
			: base("TimeOut Receiving Data")
		{

		}
	}

	public class TimeOutWritingData : GenericException
	{
		public TimeOutWritingData()
			: base("TimeOut Writing Data")
		{

		}
	}

	public class DeviceAsleepException : GenericException
	{
		public DeviceAsleepException()
			: base("Device was asleep. Please try again.")
		{

		}
	}


	public class UserException : System.Exception
	{
		public UserException(string msg)
			: base(msg)
		{
		}
	}

}
