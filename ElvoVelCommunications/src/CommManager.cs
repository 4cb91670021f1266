using ElvoVel.Communications.Exceptions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace ElvoVel.Communications
{
    /// <summary>
    /// Provides a mechanism to close/open a COM link as well as Dec Communication.
    /// </summary>
    public class CommManager : IDisposable
    {
        #region Class Constants
        /// <summary>
        /// Time, in milliseconds, between each byte received over serial port.  Determines when a serial
        /// transmission frame is complete.
        /// </summary>
        public const int INTERBYTE_TIMEOUT = 500;
        public const int MAX_PACKET_SIZE = 6144;
        const int CRCSizeBytes = 2;
        const int HeaderSizeBytes = 2;
        const int MinViablePacketSize = 5;  // SYNC + Size (2 bytes) + CRC (2 bytes)
        #endregion
        #region Class Variables
        /// <summary>
        /// Received data destination buffer.  For the emulator, this allows us to have bytes/packets and controls
        /// the end of packets by looking for a special character
        /// </summary>
        byte[] _RxBuffer = new byte[1024 + 1];    // One extra byte for data conversions
        readonly IDeviceCommunicator _deviceCommunicator;
        readonly Action<byte[]> _lastBufferAction;
        #endregion

        #region Constructors
        /// <summary>
        /// Initialize this instance so it uses the specified serial port to send and receive data.
        /// </summary>
        /// <param name="deviceCommunicator">Serial port to be used.</param>
        public CommManager(IDeviceCommunicator deviceCommunicator, Action<byte[]> lastBufferAction = null)
        {
            _deviceCommunicator = deviceCommunicator;
            _lastBufferAction = lastBufferAction;
        }

        #endregion


        #region Public Methods

        public bool IsLinkOpen => _deviceCommunicator == null ? false : _deviceCommunicator.IsOpen;

        public async Task<bool> OpenLink( string portName)
        // Attempts to open the COM link to the device connected on the supplied portName.  Returns true if
        // successful, false otherwise.
        {
            bool result = false;

            if (_deviceCommunicator != null)
            {
                if(_deviceCommunicator.IsOpen)
                {
                    try
                    {
                        // Start over
                        _deviceCommunicator.DiscardInBuffer();
                        _deviceCommunicator.Close();
                    }
                    catch (Exception)
                    {
                        throw new ComPortCouldNotBeClosedException();
                    }
                }
                
                // Set up communications parameters
                _deviceCommunicator.BaudRate = 115200;
                _deviceCommunicator.DataBits = 8;
                _deviceCommunicator.PortName = portName;
                _deviceCommunicator.ReceivedBytesThreshold = 1;
                _deviceCommunicator.ReadBufferSize = 8192;
                _deviceCommunicator.ReadTimeout = 1000;
                _deviceCommunicator.WriteBufferSize = 8192;
                _deviceCommunicator.WriteTimeout = 1000;
                await _deviceCommunicator.Open();
                result = _deviceCommunicator.IsOpen;
            }
            return result;
        }

        public void CloseLink()
        {
            if (IsLinkOpen)
            {
                _deviceCommunicator.DiscardInBuffer();
                _deviceCommunicator.DiscardOutBuffer();

                _deviceCommunicator.Close();
            }
        }

        public async Task<List<byte>> DecCommand(IEnumerable<byte> dataToSend, int timeout)
        {
            List<byte> result = null;

            if (IsLinkOpen)
            {
                _deviceCommunicator.ReadTimeout = timeout;
                _deviceCommunicator.WriteTimeout = timeout;
                
                _deviceCommunicator.DiscardInBuffer();

                // Send the Message
                int length = dataToSend.Count();
                int temp = 0;
                int rxStatus = 0;
                int retry = 0;
                byte[] txBuffer;

                txBuffer = new byte[length + 4];

                if (length < 256)
                {
                    txBuffer[0] = 0x80;
                    txBuffer[1] = Convert.ToByte(length & 0xFF);
                }
                else
                {
                    txBuffer[0] = Convert.ToByte(((length >> 8) & 0x1F) + 0xA0);
                    txBuffer[1] = Convert.ToByte(length & 0xFF);
                }

                for (int i = 0; i <= length - 1; i++)
                {
                    txBuffer[i + 2] = dataToSend.ElementAt(i);
                }

                // Add the CRC
                temp = txBuffer.CalcCRC16(0, length + 2);
                txBuffer[length + 2] = Convert.ToByte((temp & 0xFF00) / 0x100);
                txBuffer[length + 3] = Convert.ToByte(temp & 0xFF);

                PrintToDebug("TX:", txBuffer);
                
                byte[] received = null;

                try
                {
                    retry = 1;
                    int retryAttempt = 0;
                    do
                    {
                        retryAttempt++;
                        await _deviceCommunicator.Write(txBuffer, 0, txBuffer.GetLength(0));

                        received = readResponse(timeout, retryAttempt, retry);

                    } while (received.Length == 0 && retryAttempt < retry);
                }
                catch (Exception)
                {
                    _deviceCommunicator.Close();
                    throw;
                }
                _lastBufferAction?.Invoke(received);
                
                if (received == null || received.Length == 0)
                {
                    throw new TimeOutWritingData();
                }

                PrintToDebug("RX:", received);

                if (rxStatus == 0 & received != null)
                {
                    if (received[0] == 0x80 || (received[0] & 0xF0) == 0xA0)
                    {

                        if (ValidateCRC(received))
                        {
                            result = new List<byte>();

                            length = (received[0] & 0x1F) * 0x100 + received[1];

                            for (int i = 1; i <= length; i++)
                            {
                                result.Add(received[i + 1]);
                            }
                        }
                        else
                        {
                            throw new CRCError();
                        }
                    }
                    else
                    {
                        throw new InvalidMessageFormat();
                    }
                }

                txBuffer = null;
                received = null;
            }

            if(result != null && result.Count == 2 && result[0] == 0xC3 && result[1] == 0x02)
            {
                throw new DeviceAsleepException();
            }

            return result;
        }

        #endregion

        #region Private Helpers
        static int messageSize(List<byte> message)
        {
            var messageHigh = message[0] & 0x1f;
            var messageLow = message[1];

            return (messageHigh * 256 + messageLow);
        }

        bool isMessageComplete(List<byte> message)
        {
            var result = false;

            if (message.Count >= MinViablePacketSize
                && (message[0] & 0xC0) == 0x80)
            {
                var expectedMessageSize = HeaderSizeBytes + messageSize(message) + CRCSizeBytes;
                if (expectedMessageSize == message.Count)
                {
                    result = true;
                }

                if (expectedMessageSize > MAX_PACKET_SIZE)
                {
                    throw new InvalidMessageSize();
                }
            }

            return result;
        }

        byte[] readResponse(int timeout, int retryAttempt, int retryCount)
        {
            var success = false;
            var isTimedOut = false;

            var message = new List<byte>();

            Stopwatch sw = new Stopwatch();
            sw.Start();

            while (!success && !isTimedOut)
            {
                var bytesReady = _deviceCommunicator.BytesToRead;
                if (bytesReady > 0)
                {
                    var data = new byte[bytesReady];
                    _deviceCommunicator.Read(data, 0, bytesReady);
                    message.AddRange(data);

                    success = isMessageComplete(message);
                }
                else
                {
                    Task.Delay(2).Wait();
                }

                isTimedOut = sw.ElapsedMilliseconds > timeout;
            }

            return message.ToArray();
        }

        bool ValidateCRC(byte[] Arreglo)
        {
            try
            {
                UInt16 DatoCRC;
                byte LSB = 0;
                int TamanoMensaje;
                int MSB;

                TamanoMensaje = (Arreglo[0] & 0x1F) * 0x100 + Arreglo[1];

                if (TamanoMensaje < 0 | TamanoMensaje > MAX_PACKET_SIZE)
                {
                    return false;
                }

                MSB = Arreglo[TamanoMensaje + 2];
                LSB = Arreglo[TamanoMensaje + 3];
                DatoCRC = Convert.ToUInt16(ByteConversions.CalcCRC16(Arreglo, 0, TamanoMensaje + 2));

                if (MSB == ((DatoCRC >> 8) & 0xFF) && LSB == (DatoCRC & 0xFF))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception eError)
            {
                throw new CRCError("Message received was in an unexpected format");
            }
        }

        void PrintToDebug(string header, byte[] data)
        {
            var value = header;
            foreach (var d in data)
            {
                value = value + " " + d.ToHex();
            }
            #if DEBUG
                Debug.WriteLine(value);
            #endif
        }
        #endregion
        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    CloseLink();
                }

                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable Support
    }
}
