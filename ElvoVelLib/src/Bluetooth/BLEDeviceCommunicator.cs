/*
 * Adapts a Bluetooth LE device to the serial-style IDeviceCommunicator interface, passing open,
 * close, read, discard and dispose calls through to the IDevice. Write uses MessageSplitter to cut
 * a command into packets of at most 100 bytes. When that gives more than one packet, Write waits
 * after each one for the device's written-value event before sending the next. The handler
 * subscribed in the constructor stores that event's result in continuePacketWrite, so the event
 * side and Write share that flag. BaudRate, DataBits and similar serial settings are only stored
 * here and are never passed to the device.
 */
using ElvoVel.Bluetooth.BLE;
using ElvoVel.Communications;
using ElvoVel.Communications.Exceptions;
using ElvoVel.Helpers;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace ElvoVel.Bluetooth
{
    public class BLEDeviceCommunicator : IDeviceCommunicator
    {
        private readonly IDevice _device;
        private readonly bool _shouldLog;

        public BLEDeviceCommunicator(IDevice btDevice, bool shouldLog = true)
        {
            _device = btDevice;
            _shouldLog = shouldLog;
            // Without this subscription continuePacketWrite would stay null, and every
            // multi-packet write would end in a timeout.
            _device.OnBTValueWritten += _device_OnBTValueWritten;
        }

        public async Task Open()
        {
            if (_shouldLog)
            {
                Console.WriteLine("Open called");
            }

            await _device.OpenConnection();
        }

        public int BaudRate { get; set; }
        public int DataBits { get; set; }
        /// <summary>
        /// Reports the device name; assigning a value has no effect.
        /// </summary>
        public string PortName
        {
            get
            {
                return _device.Name;
            }

            set
            {

            }
 
        }
        public int ReceivedBytesThreshold { get; set; }
        public int BytesToRead
        {
            get
            {
                return _device.BytesToRead;
            }
            set
            {

            }
        }
        public int ReadBufferSize
        {
            get
            {
                return _device.ReadBufferSize;
            }

            set
            {

            }
        }
        public int ReadTimeout { get; set; }
        public int WriteBufferSize { get; set; }
        public int WriteTimeout { get; set; }
        /// <summary>
        /// Only the Connected state counts as open; any other DeviceState reads as closed.
        /// </summary>
        public bool IsOpen => _device.State == DeviceState.Connected;

        public void Close()
        {
            _device.CloseConnection();
        }

        public void DiscardInBuffer() => _device.DiscardInBuffer();

        public void DiscardOutBuffer() => _device.DiscardOutBuffer();

        public void Dispose() => _device.Dispose();

        /// <summary>
        /// offset is not passed on, so the device fills buffer from its start. Errors are printed
        /// to the console whatever _shouldLog is, and then rethrown with their stack intact.
        /// </summary>
        public int Read(byte[] buffer, int offset, int length)
        {
            try
            {
                _device.Read(buffer, length);
                return -1;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Could not read from device: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Raised by the device after a characteristic write; success decides whether Write may go
        /// on to the next packet.
        /// </summary>
        private void _device_OnBTValueWritten(object sender, CharacteristicEventArgs e, bool success)
        {
            continuePacketWrite = success;
        }

        /// <summary>
        /// null while a packet waits for its result, then true or false once the device reports.
        /// Write resets it before each packet so an earlier result is not reused.
        /// </summary>
        private bool? continuePacketWrite = null;
        /// <summary>
        /// A 250-byte command is sent as packets of 100, 100 and 50 bytes.
        /// </summary>
        private const int MaxBLEPacketSize = 100;
        /// <summary>
        /// Milliseconds Write waits for a packet's result, counted from the timer restart just
        /// before that packet is written.
        /// </summary>
        private const int BLEPacketTimeout = 350;
        private MessageSplitter _splitter = new MessageSplitter();

        public async Task Write(byte[] pTxBuffer, int index, int length)
        {
            try
            {
                var packets = _splitter.Split(pTxBuffer, MaxBLEPacketSize);
                var timer = new Stopwatch();
                bool timedOut = false;
                foreach(var packet in packets)
                {
                    log($"Writing command packet: {packet.ToAggregate(true, true)}");
                    continuePacketWrite = null;
                    timer.Restart();
                    timedOut = false;

                    // Each packet is written whole.
                    await _device.Write(packet, 0, packet.Length);

                    // A single packet is never waited on, so for a one-packet message timedOut
                    // stays false and no timeout can be raised.
                    if (packets.Count() > 1)
                    {
                        // Spins on the calling thread until the event sets the flag or more than
                        // 350 ms have passed since the restart.
                        while (continuePacketWrite == null && !timedOut)
                        {
                            timedOut = timer.ElapsedMilliseconds > BLEPacketTimeout;
                        }

                        // Only a reported failure throws here; a flag still null means the loop
                        // ended by timeout, which is handled below.
                        if (continuePacketWrite != null && continuePacketWrite == false)
                        {
                            throw new Exception("Error writing packet to VCI.");
                        }
                    }

                    if (timedOut)
                    {
                        throw new TimeOutWritingData();
                    }
                }
            }
            catch(TimeOutWritingData)
            {
                // A timeout reaches the caller with the connection still open; every other failure
                // closes the connection, is logged and is rethrown.
                throw;
            }
            catch (Exception ex)
            {
                Close();
                log($"Could not write to Gatt Server: {ex.Message}");
                throw ex;
            }
            
        }

        /// <summary>
        /// Each line starts with the local time and is written only when logging was enabled in the
        /// constructor.
        /// </summary>
        private void log(string message)
        {
            if (_shouldLog)
            {
                Console.WriteLine($"{DateTime.Now}\t{message}{Environment.NewLine}");
            }
        }
    }
}
