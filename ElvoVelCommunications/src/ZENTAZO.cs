/*
 * Queries a connected tool through a device communicator and turns its device-information reply
 * into a ToolInfo. GetToolInfo and SendDecCommand share one lazily created CommManager: each
 * creates it on first use, opens the link when it is closed, and throws
 * CommunicationFailedException if the link is still closed. fillDeviceInfo sends the one-byte
 * information request and retries while the tool answers 195. It checks that the reply code is the
 * request plus 128, then fills fields from fixed byte offsets. The cached ToolInfo lets
 * CloseComPort wait after closing a Bluetooth link, and Dispose closes the port and disposes the
 * manager once.
 */
using System.Collections.Generic;
using System.Linq;

using System;
using System.Threading.Tasks;

using ElvoVel.Communications.DeviceCommands.Commands;
using ElvoVel.Communications.Exceptions;

namespace ElvoVel.Communications
{
    public class ZENTAZO: IDisposable
    {
        readonly IDeviceCommunicator _deviceCommunicator;
        readonly Action<byte[]> _lastBufferAction;
        /// <summary>
        /// Null until the first GetToolInfo or SendDecCommand call; both methods then reuse the
        /// same manager.
        /// </summary>
        private CommManager _Scan = null;

        public ZENTAZO(IDeviceCommunicator deviceCommunicator, Action<byte[]> lastBufferAction = null)
        {
            _deviceCommunicator = deviceCommunicator;
            _lastBufferAction = lastBufferAction;
        }

        /// <summary>
        /// Reports false before the manager exists, so checking it never opens a connection.
        /// </summary>
        public bool IsLinkOpen => _Scan != null && _Scan.IsLinkOpen;
        public string PortName => _deviceCommunicator.PortName;
        public void CloseComPort()
        {
            bool wasBluetoothMode = false;
            // _ToolInfo is null before any query, and after a failed query it is an empty ToolInfo
            // whose status defaults to Disconnected, so neither case waits.
            if (_ToolInfo != null)
            {
                if (_ToolInfo.ConnectionStatus == ToolInfo.eToolStatus.ConnectedByBluetooth)
                {
                    wasBluetoothMode = true;
                }
            }
            if (_Scan != null)
            {
                _Scan.CloseLink();
            }
            if (wasBluetoothMode)
            {
                // Blocks the calling thread for 3.5 seconds after a Bluetooth link is closed;
                // every other status returns at once.
                Task.Delay(3500).Wait();
            }
        }
        /// <summary>
        /// Request shared by all instances; its first byte plus 128 is the reply code
        /// fillDeviceInfo accepts, and waitForWakeup resends it.
        /// </summary>
        readonly static List<byte> _cmdToolInfo = new List<byte> { DevicesCommandConstants.ReadDeviceInformation };
        private ToolInfo _ToolInfo = null;

        public async Task<ToolInfo> GetToolInfo(string connectionString, bool updateToolInfo = true)
        {
            try
            {
                if (_Scan == null)
                {
                    _Scan = new CommManager(_deviceCommunicator, _lastBufferAction);
                    // Closes the new manager's link so the open check below starts from a closed
                    // state.
                    _Scan.CloseLink();
                }

                if (!_Scan.IsLinkOpen)
                {
                    await _Scan.OpenLink(connectionString);
                }

                ToolInfo pInfo = null;

                if (_Scan.IsLinkOpen)
                {
                    // With updateToolInfo false the reply is parsed without firmware version or
                    // connection string, and the cached info keeps its old value.
                    pInfo = await fillDeviceInfo(connectionString, updateToolInfo);

                    if (updateToolInfo)
                    {
                        _ToolInfo = pInfo;
                    }
                }
                else
                {
                    _ToolInfo = new ToolInfo();
                    throw new CommunicationFailedException();
                }
                return pInfo;
            }
            catch (Exception)
            {
                // Any failure, including one thrown while parsing, resets the cached info to an
                // empty one before rethrowing, so CloseComPort later sees Disconnected.
                _ToolInfo = new ToolInfo();
                throw;
            }
        }

        /// <summary>
        /// Sends any command over the same lazily opened link and returns the raw reply; unlike
        /// GetToolInfo it leaves the cached ToolInfo unchanged on failure.
        /// </summary>
        public async Task<List<byte>> SendDecCommand(IEnumerable<byte> command, string connectionString, int timeout)
        {
            List<byte> pRxData = new List<byte>();

            if (_Scan == null)
            {
                _Scan = new CommManager(_deviceCommunicator, _lastBufferAction);
                _Scan.CloseLink();
            }

            if (!_Scan.IsLinkOpen)
            { 
                await _Scan.OpenLink(connectionString);
            }

            if (_Scan.IsLinkOpen)
            {
                pRxData = await _Scan.DecCommand(command, timeout);
            }
            else
            {
                throw new CommunicationFailedException();
            }
            return pRxData;
        }



        async Task<ToolInfo> fillDeviceInfo(string connectionString, bool includeDetail)
        {
            List<byte> pRxData = null;
            ToolInfo pInfo = new ToolInfo();

            // Allows 2000 for the first reply, while each wakeup retry allows 1000.
            pRxData = await _Scan.DecCommand(_cmdToolInfo, 2000);

            // A reply code of 195 means the tool is not yet ready, and triggers the wakeup
            // retries.
            if (pRxData != null
                && pRxData[0] == 195)
            {
                pRxData = await waitForWakeup(pRxData);
            }

            // For request byte b the reply must start with b + 128; a null reply, a reply still
            // 195 after retries, or any other code throws.
            if (pRxData != null
                && pRxData[0] == _cmdToolInfo[0] + 128)
            {
                setToolType(pRxData, pInfo);
                setFirmwareStatus(pRxData, pInfo);
                setSerialNumber(pRxData, pInfo);
                // Must follow setToolType and setSerialNumber, since the name is built only for
                // ZENTAZO and uses the serial number.
                setToolName(pInfo.SerialNumber, pInfo);
                if (includeDetail)
                {
                    await setFirmwareVersion(pRxData, pInfo);
                    pInfo.ConnectionString = connectionString;
                }
                // Partition and swap bit are read from the reply only for ZENTAZO tools; other
                // types keep 0.
                if (pInfo.ToolType == ToolType.ToolTypeEnum.ZENTAZO)
                {
                    setToolPartition(pRxData, pInfo);
                    setSwapBit(pRxData, pInfo);
                }
            }
            else
            {
                throw new CommunicationFailedException();
            }
            
            return pInfo;
        }


        private async Task<List<byte>> waitForWakeup(List<byte> pRxData)
        {
            int wakeUpRetries = 0;

            // Resends at most 5 times, stopping early once the reply is null or carries another
            // code; the last reply is returned for the caller to check.
            while (pRxData != null && pRxData[0] == 195 && wakeUpRetries < 5)
            {
                wakeUpRetries++;
                pRxData = await _Scan.DecCommand(_cmdToolInfo, 1000);
            }

            return pRxData;
        }


        private void setFirmwareStatus(List<byte> pRxData, ToolInfo info)
        {
            // Zero at byte 2 maps to OK and any other value to ProgrammingOpen, so Invalid and
            // Unknown are never set here.
            if (pRxData[ADDR_FirmwareStatus] == 0)
            {
                info.FirmwareStatus = ToolInfo.FirmwareStatusType.OK;
            }
            else
            {
                info.FirmwareStatus = ToolInfo.FirmwareStatusType.ProgrammingOpen;
            }
        }


        const int vciSerialNumberHighAddress = 3;
        const int vciSerialNumberLowAddress = 4;

        private async Task setFirmwareVersion(List<byte> pRxData, ToolInfo info)
        {
            if (info.ToolType == ToolType.ToolTypeEnum.ZENTAZO)
            {
                info.FirmwareBytes = new List<byte> { pRxData[ADDR_FirmwareVersion], pRxData[ADDR_FirmwareRevision] };
                // Bytes 3 and 4 form a big-endian number: 0x02 and 0x10 give 2*256+16 = 528, which
                // FirmwareVersionFormatted shows as 2.16.
                int version = info.FirmwareBytes[0] * 256 + info.FirmwareBytes[1];
                info.FirmwareVersion = version;
                info.ConnectionStatus = ToolInfo.eToolStatus.ConnectedByUSB;
                this.setConnectionMode(pRxData, info);
            }
            else
            {
                // Tools other than ZENTAZO need a separate command 2, whose reply carries the
                // version at bytes 15 and 16.
                List<byte> cmdVciFirmwareArray = new List<byte>()
                { 2 };

                // The version is read from bytes 15 and 16 of this reply without checking its code
                // or length.
                List<byte> rxFwBuf = await _Scan.DecCommand(cmdVciFirmwareArray, 1000);
                int version = rxFwBuf[15] * 256 + rxFwBuf[16];
                info.FirmwareVersion = version;
                info.FirmwareBytes = new List<byte>() { rxFwBuf[15], rxFwBuf[16] };
                this.setConnectionMode(rxFwBuf, info);
            }
        }

        /// <summary>
        /// Offsets into the device-information reply: byte 0 is the reply code and byte 1 the tool
        /// type code.
        /// </summary>
        private const int ADDR_VCIFirmwareCommand = 2;
        private const int ADDR_CommandResultCode = 0;
        private const int ADDR_FirmwareBaseVersion = 1;
        private const int ADDR_FirmwareStatus = 2;
        private const int ADDR_FirmwareVersion = 3;
        private const int ADDR_FirmwareRevision = 4;
        private const int ADDR_VciActivePartition = 5;
        private const int ADDR_PartitionSwapBit = 6;
        private const int ADDR_VciModelSeries = 7;

        private void setSerialNumber(List<byte> pRxData, ToolInfo info)
        {
            const int ADDR_VciSerial1 = 8;
            const int ADDR_VciSerial2 = 9;
            const int ADDR_VciSerial3 = 10;
            const int ADDR_VciSerial4 = 11;

            string sn;
            // Byte 7 becomes one character that both prefixes the serial number and chooses how
            // the next four bytes are formatted.
            char modelSeries = Convert.ToChar(pRxData[ADDR_VciModelSeries]);
            // Bytes 8 to 11; Take yields fewer if the reply is shorter.
            var serialBytes = pRxData.Skip(ADDR_VciSerial1).Take(4);

            // Only series 'A' passes false to ToAggregate, every other series passes true; the
            // spaces are stripped in both cases.
            if (modelSeries == 'A')
            {
                sn = modelSeries.ToString() + ByteConversions.ToAggregate(serialBytes,false).Replace(" ", "");
            }
            else
            {
                sn = modelSeries.ToString() + ByteConversions.ToAggregate(serialBytes, true).Replace(" ", "");
            }
            info.SerialNumber = sn;
        }

        private void setToolName(string serialNumber, ToolInfo info)
        {
            if (info.ToolType == ToolType.ToolTypeEnum.ZENTAZO)
            {
                // Other tool types leave ToolName unset.
                info.ToolName = "ZENTAZO # " + serialNumber;
            }
        }

        private void setToolPartition(List<byte> pRxData, ToolInfo pToolinfo)
        {
            pToolinfo.ActivePartition = pRxData[ADDR_VciActivePartition];
        }

        private void setSwapBit(List<byte> pRxData, ToolInfo pToolinfo)
        {
            pToolinfo.PartitionBitValue = pRxData[ADDR_PartitionSwapBit];
        }

        private void setToolType(List<byte> pRxData, ToolInfo info)
        {
            // A type code of 8 at byte 1 marks a ZENTAZO; any other code leaves ToolType at its
            // default, Unknown.
            if (pRxData[1] == (byte)ToolType.ToolTypeEnum.ZENTAZO)
            {
                info.ToolType = ToolType.ToolTypeEnum.ZENTAZO;
            }
        }

        private void setConnectionMode(List<byte> rxData, ToolInfo info)
        {
            // Ignores rxData and sets USB in every case.
            info.ConnectionStatus = ToolInfo.eToolStatus.ConnectedByUSB;
        }

        #region IDisposable Support
        /// <summary>
        /// Makes Dispose run its cleanup only once, so later calls do nothing.
        /// </summary>
        private bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (_Scan != null)
                    {
                        // Closes the link, including the Bluetooth wait, before disposing the
                        // manager; if no manager was ever created there is nothing to release.
                        CloseComPort();
                        _Scan.Dispose();
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
