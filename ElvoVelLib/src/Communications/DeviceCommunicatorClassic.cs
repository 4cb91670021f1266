using ElvoVel.Communications.Exceptions;
using System;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace ElvoVel.Communications
{
    /// <summary>
    /// Serial-port implementation of IDeviceCommunicator; each member passes straight through to
    /// one SerialPort instance, and only Open translates failures.
    /// </summary>
    public class DeviceCommunicatorClassic : IDeviceCommunicator
    {
        /// <summary>
        /// HRESULTs compared against the result of Marshal.GetHRForException on the exception
        /// raised by SerialPort.Open, each mapped to its own library exception.
        /// </summary>
        private const int ACCESS_DENIED_HR = -2147024891;
        private const int PORT_NOT_EXIST_HR = -2147024775;
        private const int DEVICE_NOT_PRESENT_HR = -2147023729;
        private const int COMMUNICATION_FAILED_HR = -2146232800;

        private readonly SerialPort _comPort;

        /// <summary>
        /// The port starts with SerialPort defaults, so PortName and the other settings must be
        /// assigned before Open.
        /// </summary>
        public DeviceCommunicatorClassic() => _comPort = new SerialPort();

        //
        // Summary:
        //     Gets or sets the serial baud rate.
        //
        // Returns:
        //     The baud rate for the Overload:System.IO.Ports.SerialPort.System.IO.Ports.SerialPort.
        //     The default is 9600.
        public int BaudRate
        {
            get => _comPort.BaudRate;
            set => _comPort.BaudRate = value;
        }
        //
        // Summary:
        //     Gets the number of bytes of data in the receive buffer.
        //
        // Returns:
        //     The number of bytes of data in the receive buffer.
        public int BytesToRead => _comPort.BytesToRead;
        //
        // Summary:
        //     Gets or sets the standard length of data bits per byte. 
        //
        // Returns:
        //     The data bits length for the Overload:System.IO.Ports.SerialPort.System.IO.Ports.SerialPort.
        public int DataBits
        {
            get => _comPort.DataBits;
            set => _comPort.DataBits = value;
        }
        //
        // Summary:
        //     Gets a value indicating the open or closed status of the Overload:System.IO.Ports.SerialPort.System.IO.Ports.SerialPort
        //     object.
        //
        // Returns:
        //     true if the serial port is open; otherwise, false. The default is false.
        public bool IsOpen => _comPort.IsOpen;
        //
        // Summary:
        //     Gets or sets the name of the communication port.
        //
        // Returns:
        //     The name of the communication port.
        public string PortName
        {
            get => _comPort.PortName;
            set => _comPort.PortName = value;
        }
        //
        // Summary:
        //     Gets or sets the size of the SerialPort input buffer.
        //
        // Returns:
        //     The buffer size for the Overload:System.IO.Ports.SerialPort.System.IO.Ports.SerialPort.
        //     The default is 4096.
        //
        // Exceptions:
        //   T:System.ArgumentOutOfRangeException:
        //     The buffer size is less than or equal to zero.
        public int ReadBufferSize
        {
            get => _comPort.ReadBufferSize;
            set => _comPort.ReadBufferSize = value;
        }
        //
        // Summary:
        //     Gets or sets the number of milliseconds before a time-out occurs when a read
        //     operation does not finish.
        //
        // Returns:
        //     The number of milliseconds before a time-out occurs when a read operation does
        //     not finish.
        public int ReadTimeout
        {
            get => _comPort.ReadTimeout;
            set => _comPort.ReadTimeout = value;
        }
        //
        // Summary:
        //     Gets or sets the number of bytes in the internal input buffer before a DataReceived
        //     event occurs.
        //
        // Returns:
        //     The number of bytes in the internal input buffer before a DataReceived event
        //     occurs.
        public int ReceivedBytesThreshold
        {
            get => _comPort.ReceivedBytesThreshold;
            // Mono's SerialPort has no setter for it (NotImplementedException); nothing here uses
            // the DataReceived event it tunes, since replies are polled through BytesToRead.
            set { try { _comPort.ReceivedBytesThreshold = value; } catch (NotImplementedException) { } }
        }

        //
        // Summary:
        //     Gets or sets the size of the serial port output buffer.
        //
        // Returns:
        //     The value, in bytes, for the output buffer size. The default is 2048.
        //
        // Exceptions:
        //   T:System.ArgumentOutOfRangeException:
        //     The write buffer size is less than or equal to zero.
        public int WriteBufferSize
        {
            get => _comPort.WriteBufferSize;
            set => _comPort.WriteBufferSize = value;
        }
        //
        // Summary:
        //     Gets or sets the number of milliseconds before a time-out occurs when a write
        //     operation does not finish.
        //
        // Returns:
        //     The number of milliseconds before a time-out occurs when a write operation does
        //     not finish.
        public int WriteTimeout
        {
            get => _comPort.WriteTimeout;
            set => _comPort.WriteTimeout = value;
        }

        //
        // Summary:
        //     Closes the port connection, sets the Overload:System.IO.Ports.SerialPort.IsOpen
        //     property to false, and disposes of the internal Overload:System.IO.Ports.SerialPort.Stream
        //     object.
        public void Close() => _comPort.Close();
        //
        // Summary:
        //     Discards data from the serial driver's receive buffer.
        public void DiscardInBuffer() => _comPort.DiscardInBuffer();
        //
        // Summary:
        //     Discards data from the serial driver's transmit buffer.
        public void DiscardOutBuffer() => _comPort.DiscardOutBuffer();
        //
        // Summary:
        //     Releases all resources used by the Overload:System.IO.Ports.SerialPort.System.IO.Ports.SerialPort.
        public void Dispose() => _comPort.Dispose();
        //
        // Summary:
        //     Reads a number of bytes from the Overload:System.IO.Ports.SerialPort.System.IO.Ports.SerialPort.
        //
        // Parameters:
        //   buffer:
        //     Byte array that contains the data read from the port.
        //
        //   offset:
        //     The zero-based byte offset in the buffer parameter at which to begin storing
        //     the data read from the port. 
        //
        //   count:
        //     The number of bytes to read. 
        //
        // Returns:
        //     The number of bytes that were read.
        //
        // Exceptions:
        //   T:System.ArgumentNullException:
        //     The buffer passed is a null reference (Nothing in Visual Basic).
        //
        //   T:System.ArgumentOutOfRangeException:
        //     The offset or count parameters are outside a valid region of the buffer being
        //     passed. Either offset or count is less than zero.
        //
        //   T:System.ArgumentException:
        //     The offset plus count is greater than the length of the buffer.
        //
        //   T:System.InvalidOperationException:
        //     The specified port is not open.
        //
        //   T:System.TimeoutException:
        //     No bytes were read.
        public int Read(byte[] buffer, int offset, int length) => _comPort.Read(buffer, offset, length);
        //
        // Summary:
        //     Opens a new serial port connection.
        //
        // Exceptions:
        //   T:System.UnauthorizedAccessException:
        //     Access is denied to the port.
        //
        //   T:System.ArgumentOutOfRangeException:
        //     The Overload:System.IO.Ports.SerialPort.System.IO.Ports.SerialPort.PortName
        //     property is not valid.-or-The Overload:System.IO.Ports.SerialPort.System.IO.Ports.SerialPort.BaudRate
        //     property is less than or equal to zero, or is greater than the maximum allowable
        //     for the device.-or-The Overload:System.IO.Ports.SerialPort.System.IO.Ports.SerialPort.DataBits
        //     property is less than 5 or more than 8.
        //
        //   T:System.ArgumentException:
        //     The specified port name does not begin with "COM".-or-The file type of the port
        //     is not supported.
        //
        //   T:System.IO.IOException:
        //     The port is in an invalid state.-or-An attempt to set the state of the underlying
        //     port failed. For example, the parameters passed from this Overload:System.IO.Ports.SerialPort.System.IO.Ports.SerialPort
        //     object were invalid.
        //
        //   T:System.InvalidOperationException:
        //     The specified port on the current instance of the Overload:System.IO.Ports.SerialPort.System.IO.Ports.SerialPort
        //     is already open.
        public async Task Open()
        {
            // The body runs synchronously; the returned task completes only after the port is open
            // or an exception is thrown.
            try
            {
                _comPort.Open();
            }
            catch (Exception ex)
            {
                // Classification is by HRESULT rather than exception type, since several failure
                // causes share the same exception type.
                var hr = Marshal.GetHRForException(ex);
                switch (hr)
                {
                    // Any HRESULT not matched below keeps only the message text in a
                    // UserException; the original exception and its stack are not carried along.
                    default: throw new UserException(ex.Message);
                    case ACCESS_DENIED_HR: throw new ComPortCouldNotBeOpenException();
                    case PORT_NOT_EXIST_HR: throw new DeviceNotFoundAtComPortException();
                    case DEVICE_NOT_PRESENT_HR: throw new DeviceNotPresentException();
                    case COMMUNICATION_FAILED_HR: throw new CommunicationFailedException();
                }
                
            }
        }

        //
        // Summary:
        //     Writes a specified number of bytes to the serial port using data from a buffer.
        //
        // Parameters:
        //   buffer:
        //     Byte array that contains the data to write to the port.
        //
        //   offset:
        //     The zero-based byte offset in the buffer parameter at which to begin copying
        //     bytes to the port.
        //
        //   count:
        //     The number of bytes to write.
        //
        // Exceptions:
        //   T:System.ArgumentNullException:
        //     The buffer passed is a null reference (Nothing in Visual Basic).
        //
        //   T:System.ArgumentOutOfRangeException:
        //     The offset or count parameters are outside a valid region of the buffer being
        //     passed. Either offset or count is less than zero.
        //
        //   T:System.ArgumentException:
        //     The offset plus count is greater than the length of the buffer.
        //
        //   T:System.InvalidOperationException:
        //     The specified port is not open.
        //
        //   T:System.TimeoutException:
        //     The operation did not complete before the time-out period ended.
        public async Task Write(byte[] pTxBuffer, int index, int length) => _comPort.Write(buffer: pTxBuffer, offset: index, count: length);
    }
}
