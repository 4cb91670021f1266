/*
 * Sends opcode-prefixed byte commands to a device through the ZENTAZO transport and wraps each
 * reply in a DataResponse. PerformCommand logs the traffic and handles timeouts, then calls
 * SendTxCommand, which judges the reply as an ack or a nack against the first command byte. The
 * public firmware methods send the authentication key request (0x14), open programming (0x15),
 * flash blocks (0x16), close programming (0x17) and swap partition (0x19). Nothing here enforces
 * an order between these calls. Every method shares the same transport, default timeout, logger
 * and connection-string source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ElvoVel.Communications.DeviceCommands.Commands;
using ElvoVel.Communications.DTOs;
using ElvoVel.Communications.Exceptions;
using Newtonsoft.Json;

namespace ElvoVel.Communications.DeviceCommands
{
    public class DeviceCommander
    {
        #region Constructor and fields

        /// <summary>
        /// Transport used for sending commands, for closing the port after a timeout and for
        /// reading tool info. When it is null, SendTxCommand throws.
        /// </summary>
        private readonly ZENTAZO _scan;
        /// <summary>
        /// Fallback timeout for SendTxCommand when no readWriteTimeoutMs is given. PerformCommand
        /// always passes one, so only direct SendTxCommand callers use it.
        /// </summary>
        private readonly int _readWriteTimeoutMs;
        /// <summary>
        /// When true, the reply text gets the opcode as a decimal prefix, so 0x15 with an ack gives
        /// "CMD: 21 --&gt; OK".
        /// </summary>
        private readonly bool _showResponseCodes;

        /// <summary>
        /// Called whenever a caller passes a null or empty connection string, and again by
        /// SwapPartition when it reads tool info.
        /// </summary>
        private readonly Func<string> _getConnectionStringFunc;

        /// <summary>
        /// Optional. Every log call uses null-conditional invocation, so nothing is logged when it
        /// is absent.
        /// </summary>
        private readonly Action<string> _loggerAction;
        private readonly bool _showHex;

        public DeviceCommander(ZENTAZO scan, int readWriteTimeoutMs, bool showResponseCodes, Func<string> getConnectionStringFunc, Action<string> loggerAction = null, bool showHex = false)
        {
            _scan = scan;
            _readWriteTimeoutMs = readWriteTimeoutMs;
            _showResponseCodes = showResponseCodes;
            _getConnectionStringFunc = getConnectionStringFunc;
            _loggerAction = loggerAction;
            _showHex = showHex;
        }

        /// <summary>
        /// The public path always logs the full Tx and Rx byte dumps.
        /// </summary>
        public Task<DataResponse> PerformCommand( byte[] command, int rwTimeoutMs, string connectionString = "", byte successResponseCode = 0x00, bool ignoreTimeout = false ) {
            return performCommand( command, rwTimeoutMs, connectionString, successResponseCode, ignoreTimeout, true );
        }

        /// <summary>
        /// With logData false, only the byte dumps are suppressed; totals and the reply text are
        /// still logged.
        /// </summary>
        private async Task<DataResponse> performCommand( byte[] command, int rwTimeoutMs, string connectionString, byte successResponseCode, bool ignoreTimeout, bool logData ) {
            
            if( string.IsNullOrEmpty(connectionString)) 
                connectionString = _getConnectionStringFunc();

            try {

                //Add array of bytes to the aggregate and log it.
                if( logData )
                    _loggerAction?.Invoke( $"Tx: { ByteConversions.ToAggregate( command, _showHex ) }" );
                // command must be non-null, because its Length is read even when logData is false.
                _loggerAction?.Invoke($"Tx Total bytes: {command.Length}\r\n");
                var result = await SendTxCommand( command, connectionString, readWriteTimeoutMs: rwTimeoutMs, successRespCode: successResponseCode );
                // The key is "OK" or the nack code name, possibly with the CMD prefix.
                _loggerAction?.Invoke($"Reply: {result.Key}");
                if( logData )
                    _loggerAction?.Invoke($"Rx: { ByteConversions.ToAggregate(result.Value.Data, _showHex)}");
                _loggerAction?.Invoke($"Rx Total bytes: {result.Value.Data.Length}\r\n");
                _loggerAction?.Invoke("");

                return result.Value;
            }
            catch ( Exception ex ) {

                // Only write and receive timeouts are handled; any other error is rethrown without
                // closing the port here.
                if( ex is TimeOutWritingData || ex is TimeOutReceivingData ) {

                    // Without ignoreTimeout the port is closed before rethrowing. With it, null is
                    // returned, so callers must check for null, as SwapPartition does.
                    if( !ignoreTimeout ) {
                        _scan.CloseComPort();
                        throw;
                    }

                    return null;
                }

                throw;
            }
        }

        /// <summary>
        /// Checks that the response data packet status returned from the device matched the command sent to it and if not
        /// creates an error message returned to the user
        /// </summary>
        public async Task<KeyValuePair<string, DataResponse>> SendTxCommand(IEnumerable<byte> commandBytes, string connectionString,
            TestSubCommandTypes? commandType = null, int? readWriteTimeoutMs = null,
            bool showAckCmdResponseMsg = true, int successRespCode = 0x00)
        {
            if (_scan != null)
            {
                IList<byte> receivedDataBytes = await _scan.SendDecCommand(commandBytes, connectionString,
                    readWriteTimeoutMs ?? _readWriteTimeoutMs);

                // Status is judged only against the first command byte, the opcode.
                bool status = checkResponseStatus(receivedDataBytes, commandBytes.ElementAt(0));

                string aggregateResponse = "OK";

                if (!status)
                {
                    // Index 2 holds the error code. It is cast to NAKCodes and its enum name is
                    // used as the reply text.
                    aggregateResponse = ((NAKCodes) receivedDataBytes.ElementAt(2)).ToString();
                }


                if (_showResponseCodes)
                {
                    aggregateResponse = $"CMD: {commandBytes.ElementAt(0)} --> {aggregateResponse}";
                }

                DataResponse dataResponse = new DataResponse()
                {
                    IsSuccess = status,
                    Data = receivedDataBytes.ToArray()
                };

                return new KeyValuePair<string, DataResponse>(aggregateResponse, dataResponse);
            }

            throw new Exception("Please connect to an ZENTAZO compatible device.");
        }

        private bool checkResponseStatus(IList<byte> receivedDataBytes, byte command)
        {
            // A first byte whose hex text is 7F marks a nack. Any other first byte is checked as
            // an ack.
            bool status = ByteConversions.ToHex(receivedDataBytes[0]) == ("7F") ? validateNack(receivedDataBytes) :
                validateAck(receivedDataBytes, command);

            return status;
        }

        /// <summary>
        /// Validates a nack received from the device by checking that its error code byte is zero.
        /// </summary>
        private bool validateNack(IList<byte> receivedDataBytes)
        {
            // Reads index 2, so a nack reply needs at least three bytes.
            return receivedDataBytes[2] == 0x00;
        }


        /// <summary>
        /// Validates that the first byte received from the device is an ack byte.
        /// </summary>
        private bool validateAck(IList<byte> receivedDataBytes, byte command)
        {
            // The ack byte is the opcode plus 0x80. For example, opcode 0x15 expects a first reply
            // byte of 0x95.
            return receivedDataBytes[0] == ((ByteConversions.ToByte("80") + command));
        }

        #endregion

        /// <summary>
        /// This method is used to unlock the device to get it into a state where it can accept commands related to a firmware update.
        /// If the device connected responds correctly, the device is considered unlocked and an update can be performed.
        /// </summary>
        public async Task<DeviceCommandResponse> OpenProgramming(IEnumerable<byte> key)
        {
            try
            {
                // build the message
                var message = new List<byte> { 0x15 };
                // The unlock key follows opcode 0x15 unchanged.
                message.AddRange(key);

                // A timeout closes the port, and the rethrown exception lands in the catch below
                // as a failed response.
                var response = await PerformCommand(message.ToArray(), 2500);

                if (response.IsSuccess)
                {
                    return new DeviceCommandResponse(true);
                }

                // Thrown so that the shared catch turns a rejected reply into
                // DeviceCommandResponse(false, message).
                throw new Exception("Could not unlock device for update");
            }
            catch (Exception e)
            {
                return new DeviceCommandResponse(false, e.Message);
            }
        }

        public async Task<DeviceCommandResponse> CloseProgramming(FirmwareHeader header)
        {
            try
            {
                // build the message
                var message = new List<byte> { 0x17 };
                // A null key or CRC adds no bytes, so the message can be just the 0x17 opcode.
                message.AddRange(header.FirmwareKey ?? Enumerable.Empty<byte>());
                message.AddRange(header.FirmwareCRC ?? Enumerable.Empty<byte>());

                var response = await PerformCommand(message.ToArray(), 2000);

                if (response.IsSuccess)
                {
                    return new DeviceCommandResponse(true);
                }

                throw new Exception("Could not close programming");
            }
            catch (Exception e)
            {
                return new DeviceCommandResponse(false, e.Message);
            }
        }



        /// <summary>
        /// Blocks are numbered from 1 in order. FlashBlock throws on the first failure, which stops
        /// the loop and propagates to the caller because nothing is caught here.
        /// </summary>
        public async Task FlashBlocks(IEnumerable<byte[]> blocks)
        {
            var currentBlock = 0;

            foreach (var block in blocks)
            {
                currentBlock++;

                await FlashBlock(block, currentBlock);
            }
        }

        public async Task FlashBlock(byte[] block, int currentBlock)
        {
            // build the message
            var message = new List<byte> { 0x16 };
            message.AddRange(block);

            // Logs the block without its 0x16 opcode. PerformCommand then logs the full message
            // again.
            _loggerAction?.Invoke($"TX: {ByteConversions.ToAggregate(block, _showHex)}");

            var response = await PerformCommand(message.ToArray(), 1000);

            // Timeouts are not ignored on this path, so a timeout throws before this line and
            // response is not null here.
            _loggerAction?.Invoke($"RX: {response.IsSuccess}, {ByteConversions.ToAggregate(response.Data, _showHex)}" );

            if (!response.IsSuccess)
            {
                throw new Exception($"Write Block Failed {currentBlock}");
            }
        }

        /// <summary>
        /// Performs the specific swap partition command to the device as defined by the state of the device.
        /// </summary>
        public async Task<DeviceCommandResponse> SwapPartition(int currentPartition)
        {
            try
            {
                var message = new List<byte> { 0x19 };

                // A timeout here returns null instead of throwing, and the flow continues. Only a
                // reply that carries data is treated as invalid.
                var response = await PerformCommand(message.ToArray(), 1000, ignoreTimeout: true);

                if (response != null && response.Data.Any())
                {
                    throw new Exception("Invalid Response To Swap Partition Cmd. If you have NOT just performed a Flash, please ignore");
                }

                // Success is confirmed by reading tool info afterwards: it needs a serial number
                // and an active partition different from the one passed in. For example,
                // currentPartition 1 with a reported partition 2 succeeds, while a reported 1
                // fails.
                var info = await _scan.GetToolInfo(_getConnectionStringFunc(), true);

                if (string.IsNullOrEmpty(info.SerialNumber) || info.ActivePartition == currentPartition)
                {
                    throw new Exception("Device failed on Swap Partition");
                }

                return new DeviceCommandResponse(true);
            }
            catch (Exception e)
            {
                return new DeviceCommandResponse(false, e.Message);
            }
        }


        public async Task<byte[]> RequestFirmwareServiceAuthenticationKeyFromZENTAZO(string idCustomer, string apiKey)
        {
            // A null or empty customer id or API key returns an empty array without contacting the
            // device.
            if (string.IsNullOrEmpty(idCustomer) || string.IsNullOrEmpty(apiKey))
            {
                return Enumerable.Empty<byte>().ToArray();
            }

            // Build the message
            var message = new List<byte> { 0x14 };
            // The payload is the UTF-8 text "idCustomer;apiKey" after opcode 0x14.
            message.AddRange(Encoding.UTF8.GetBytes($"{idCustomer};{apiKey}"));

            // Send and receive
            var reply = await performCommand(message.ToArray(), 1000, "", 0x00, false, false);
            
            // Validate
            if (!reply.IsSuccess)
            {
                throw new Exception($"Response to request for Unlock Key was rejected");
            }

            // Return the key without the reply command byte added by 0x80
            return reply.Data.Skip(1).ToArray();
        }
    }
}
