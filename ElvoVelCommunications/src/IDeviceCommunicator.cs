using System;
using System.Threading.Tasks;

namespace ElvoVel.Communications
{
    /// <summary>
    /// Interface defining methods and properties for retrieving device port data
    /// </summary>
    public interface IDeviceCommunicator : IDisposable
    {
        #region Serial Port Related Properties
        /// <summary>
        /// Gets or sets the serial baud rate.
        /// </summary>
        /// <returns>The baud rate</returns>
        int BaudRate { get; set; }
        /// <summary>
        /// Gets or sets the standard length of data bits per byte.
        /// </summary>
        /// <returns>The data bits length</returns>
        int DataBits { get; set; }
        /// <summary>
        /// Gets or sets the port for communications, including but not limited to all available COM ports.
        /// </summary>
        /// <returns>The port to use (for example, COM1)</returns>
        string PortName { get; set; }
        /// <summary>
        /// Gets or sets the number of bytes in the internal input buffer before a DataReceived event occurs.
        /// </summary>
        /// <returns>The number of bytes in the internal input buffer before a DataReceived event is fired</returns>
        int ReceivedBytesThreshold { get; set; }
        /// <summary>
        /// Gets the number of bytes of data in the receive buffer.
        /// </summary>
        /// <returns>The number of bytes of data in the receive buffer.</returns>
        int BytesToRead { get; }
        /// <summary>
        /// Gets or sets the read buffer size.
        /// </summary>
        /// <returns>The size of the read buffer. The default is 4096.</returns>
        int ReadBufferSize { get; set; }
        /// <summary>
        /// Gets or sets the time-out value in milliseconds for a read operation that does not receive all the bytes requested.
        /// </summary>
        /// <returns>The number of milliseconds before a time-out occurs when a read operation does not finish or set to <see cref="InfiniteTimeout"/>. The default is <see cref="InfiniteTimeout"/>.</returns>
        int ReadTimeout { get; set; }
        /// <summary>
        /// Gets or sets the size of the serial port's write buffer.
        /// </summary>
        /// <returns>The size in bytes of the serial write buffer.</returns>
        int WriteBufferSize { get; set; }
        /// <summary>
        /// Gets or sets the time-out value, in milliseconds, before a write operation that does not complete within the specified time throws an exception.
        /// </summary>
        /// <returns>The number of milliseconds before a time-out occurs when a write operation does not finish or set to <see cref="InfiniteTimeout"/>. The default is <see cref="InfiniteTimeout"/>. The value cannot be 0 or negative.</returns>
        /// <exception cref="ArgumentOutOfRangeException">The time-out value is not <see cref="InfiniteTimeout"/> and the value is zero or less than zero. </exception>
        int WriteTimeout { get; set; }
        /// <summary>
        /// Gets a value indicating the open or closed status of the <see cref="SerialPort" /> object.
        /// </summary>
        /// <returns><see langword="true" /> if the serial port is open; otherwise, <see langword="false" />.The default is <see langword="false" />.</returns>
        bool IsOpen { get; }
        #endregion Serial Port Related Properties

        #region Public Methods
        /// <summary>
        /// Asynchronously opens a new serial port connection
        /// </summary>
        Task Open();
        /// <summary>
        /// Closes the port connection, sets the <see cref="IsOpen" /> property to false, and disposes of the internal Stream object.
        /// </summary>
        void Close();
        /// <summary>
        /// Discards data from the serial driver's receive buffer.
        /// </summary>
        void DiscardInBuffer();
        /// <summary>
        /// Discards data from the serial driver's transmit buffer.
        /// </summary>
        void DiscardOutBuffer();
        /// <summary>
        /// Asynchronously writes the specified number of bytes to the serial port using the data from a buffer.
        /// </summary>
        /// <param name="pTxBuffer">The byte array that contains the data to write to the port</param>
        /// <param name="index">The zero-based byte offset in the buffer at which to begin copying bytes to the port at</param>
        /// <param name="length">The number of bytes to write.</param>
        Task Write(byte[] pTxBuffer, int index, int length);
        /// <summary>
        /// Synchronously Reads a number of bytes from the SerialPort input buffer and copies them into a byte array.
        /// </summary>
        /// <param name="buffer">The byte array to write the input to.</param>
        /// <param name="offset">The offset in the buffer array to begin writing.</param>
        /// <param name="length">The number of bytes to read.</param>
        /// <returns>The number of bytes that were read</returns>
        int Read(byte[] buffer, int offset, int length);
        #endregion Public Methods
    }
}
