/*
 * Exceptions for serial-port and device-presence failures; each passes its own fixed message to
 * UserException, takes no arguments, and can be caught as UserException.
 */
namespace ElvoVel.Communications.Exceptions
{


	public class CommunicationFailedException : UserException
	{

		public CommunicationFailedException()
			: base("Communication with the device failed")
		{

		}

	}

	public class ComPortCouldNotBeClosedException : UserException
	{

		public ComPortCouldNotBeClosedException()
			: base("COM Port could not be closed")
		{

		}

	}


	public class ComPortCouldNotBeOpenException : UserException
	{

		public ComPortCouldNotBeOpenException()
			: base("COM Port could not be opened")
		{

		}

	}


	public class DeviceNotFoundAtComPortException : UserException
	{

		public DeviceNotFoundAtComPortException()
			: base("Device not found at COM Port")
		{

		}

	}


	public class DeviceNotPresentException : UserException
	{
		public DeviceNotPresentException()
			: base("Device not present")
		{

		}

	}


}
