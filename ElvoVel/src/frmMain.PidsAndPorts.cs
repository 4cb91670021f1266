/*
 * Reads parameter values (PIDs) from a connected device over and over, closes the COM or BLE link,
 * wraps the cloud service calls, and keeps the port picker's list of COM and BLE devices up to
 * date. A Read PIDs click builds one command from the checked rows. A thread-pool loop then sends
 * that command through deviceCommander and splits each reply into per-PID records. SetValue scales
 * each record and raises UpdateReading, and that event's handler writes the row on the UI thread.
 * The click handler and the loop share the _ReadingPIDs flag, and clearing it from either side
 * ends the loop. comBleDeviceList is bound to the combo box, so changes to it go through RunOnUI
 * with _isLoading raised, and BLE changes seen while connected wait in two queues until
 * processBleChanges applies them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElvoVel.Communications;
using ElvoVel.Communications.DeviceCommands;
using ElvoVel.Communications.DeviceCommands.Commands;
using ElvoVel.Communications.DTOs;
using ElvoVel.Communications.Exceptions;
using ElvoVel.Helpers;
using Windows.Devices.Enumeration;

namespace ElvoVel
{
    public partial class frmMain : Form
    {
        #region Read PIDS 

        /// <summary>
        /// Toggles continuous reading. A click while reading only clears the flag and disables the
        /// button; the background loop finishes its current pass and restores the caption.
        /// Otherwise the handler builds the command from the checked rows and starts readPIDs on
        /// the thread pool without awaiting it, so the handler returns at once.
        /// </summary>
        private async void btnReadPIDs_Click(object sender, EventArgs e)
        {
            if (_ReadingPIDs)
            {
                RunOnUI(() =>
                {
                    btnReadPIDs.Text = "Stopping...Wait...";
                    // The button stays disabled so a second click can't arrive while the loop
                    // winds down; readPIDs' exit path puts the caption back.
                    btnReadPIDs.Enabled = false;
                });
                // readPIDs checks this flag only between passes, so a pass already in progress
                // still completes.
                _ReadingPIDs = false;
                return;
            }

            // Retrieve the available pids if they haven't already been obtained.
            if (lvPidReadings.Items.Count == 0)
                await GetAvailablePids(true);

            // Make sure a configuration parameter has been chosen...
            if (lvPidReadings.CheckedItems.Count == 0)
            {
                MessageBox.Show("Please choose which parameters you want to read first.");
                return;
            }

            // Get the command.
            List<byte> cmd = new List<byte>();
            int totalTimeout = 0;
            // The timeout grows with each checked parameter, so reading more PIDs waits longer for
            // the single reply.
            getParametersChosen(ref cmd, ref totalTimeout);

            // Clear the output window.
            txtOutput.Clear();
            DisableControls(this);

            // Get the connection string...
            var connectionString = getConnectionString();

            lblReadCounter.Visible = true;
            btnReadPIDs.Text = "Stop Reading &PIDs";
            btnReadPIDs.Enabled = true;
            // Set before the task starts so the loop's first check sees true; the connection
            // string was captured above on this thread and is handed in, so the loop never reads
            // the combo box.
            _ReadingPIDs = true;
            Task.Run(() => readPIDs(cmd, totalTimeout, connectionString)); 
        }

        /// <summary>
        /// Builds the payload: ReadPID, its GetValues sub-command, the number of checked rows, then
        /// the ToBytes encoding of each row's PID. The timeout starts at C_READTIMEOUTMS and adds
        /// each row's timeout column; a cell that fails to convert adds 150 ms instead. Example:
        /// rows with timeouts "200" and "x" give C_READTIMEOUTMS + 350.
        /// </summary>
        private void getParametersChosen(ref List<byte> cmd, ref int totalTimeout)
        {
            totalTimeout = C_READTIMEOUTMS;
            cmd.Add(DevicesCommandConstants.ReadPID);
            cmd.Add(DevicesCommandConstants.ReadPID_Sub_GetValues);
            // The row count travels as a single byte.
            cmd.Add((byte)lvPidReadings.CheckedItems.Count);


            foreach (ListViewItem lvi in lvPidReadings.CheckedItems)
            {
                // The PID column text must be a decimal integer; Convert.ToInt32 throws otherwise,
                // and that exception is not caught here.
                cmd.AddRange(ByteConversions.ToBytes(Convert.ToInt32(lvi.SubItems[C_COLUMN_PID].Text), true));
                try
                {
                    totalTimeout += Convert.ToInt32(lvi.SubItems[C_COLUMN_TIMEOUT].Text);
                }
                catch
                {
                    totalTimeout += 150;
                }
            }
        }

        /// <summary>
        /// Each pass reads the values, then the remaining config time, then bumps the counter
        /// label. An exception that escapes readPIDsOnce is passed to handleException and also
        /// clears _ReadingPIDs, so a failed device command stops continuous reading. Whether the
        /// loop was stopped by the user or by an error, controls are re-enabled and the caption
        /// restored on the UI thread.
        /// </summary>
        private async void readPIDs(List<byte> cmd, int rwTimeoutMs, string connectionString)
        {
            int timesRead = 0;

            while (_ReadingPIDs)
            {
                try
                {
                    await readPIDsOnce(cmd, rwTimeoutMs, connectionString);
                    await readRemainingTime(connectionString); // to keep up with the remaining config file time.
                    timesRead++;
                    // RunOnUI is needed because this loop runs on a thread-pool thread, not the UI
                    // thread.
                    RunOnUI(() => lblReadCounter.Text = $"Read Counter: {timesRead}");
                }
                catch (Exception e)
                {
                    _ReadingPIDs = false;

                    handleException(e);
                }
            }

            RunOnUI(() =>
            {
                EnableControls(this);
                btnReadPIDs.Text = "Read &PIDs Continuously";
            });
        }

        /// <summary>
        /// Fetches the authentication key, asks the device to verify its config file expecting
        /// response code 0xC1, and uploads the device's reply data only when the key is non-empty
        /// and the command succeeded. The device command is sent even when the key comes back
        /// empty.
        /// </summary>
        private async Task reportConfigFileToMECH5()
        {
            var authenticationKey = await retrieveBase64EncodedAuthenticationKeyFromZENTAZO();

            var cmd = new List<byte> { DevicesCommandConstants.DownloadConfigFile, DevicesCommandConstants.DownloadConfigFile_Sub_VerifyConfigFile };

            var replyFeedback = await deviceCommander.PerformCommand(cmd.ToArray(), C_READTIMEOUTMS, getConnectionString(), 0xC1); 

            if (!string.IsNullOrEmpty(authenticationKey) && replyFeedback.IsSuccess)
                await uploadConfigFileVerification(authenticationKey, replyFeedback.Data);
        }

        /// <summary>
        /// Sends the read command once and parses the reply as 7-byte records starting at offset 3:
        /// two bytes PID, four bytes unscaled value, one byte error code. Example: a 17-byte reply
        /// holds records at offsets 3 and 10. Exceptions from PerformCommand propagate to readPIDs
        /// and stop the loop; exceptions from parsing and the follow-up checks go to
        /// handleException here, and the loop continues.
        /// </summary>
        async Task readPIDsOnce(List<byte> cmd, int rwTimeoutMs, string connectionString)
        {
            var response = await deviceCommander.PerformCommand(cmd.ToArray(), rwTimeoutMs, connectionString, DevicesResponseCodeConstants.ReadPID_SuccessResponseCode);

            try
            {
                if (response.IsSuccess)
                {
                    for (int i = 3; i < response.Data.Length; i += 7)
                    {
                        // Param Id
                        int id = ByteConversions.ToInt(response.Data.Skip(i).Take(2), true);
                        // Unscaled Value
                        int unScaledValue = ByteConversions.ToInt(response.Data.Skip(i + 2).Take(4), true);
                        // Error code
                        int errorCode = ByteConversions.ToInt(response.Data.Skip(i + 6).Take(1), true);


                        DescriptionsResponse ds;
                        _ParameterDescriptions.TryGetValue(id, out ds);
                        SetValue(id, unScaledValue, ds.unitReference, ds.unitId, ds.scalingFactor, errorCode, rbMile.Checked);
                    }
                }

                // Read remaining config time left
                await readRemainingTime(connectionString);

                // process check ignition status off if possible
                await processCheckIgnition();

                // process check vehicle in motion if possible
                await processCheckMotion();
            }
            catch (Exception e)
            {
                handleException(e);
            }
        }

        /// <summary>
        /// Disables the connection, config-file, PID and status buttons and three tabs, marshalled
        /// through RunOnUI so it can be called from any thread.
        /// </summary>
        void disableUIForReading()
        {
            RunOnUI(() => {
                btnConnect.Enabled = false;
                btnReadVIN.Enabled = false;
                btnAnalyzeObdPort.Enabled = false;
                btnDownloadConfigFile.Enabled = false;
                btnTransferFile.Enabled = false;
                btnResetConfigFile.Enabled = false;
                btnGetAvailablePIDs.Enabled = false;
                btnCheckIgnitionStatus.Enabled = false;
                btnCheckVehicleInMotion.Enabled = false;
                tabDtcReading.Enabled = false;
                tabPage1.Enabled = false;
                tabLowPowerModes.Enabled = false;
            });
        }

        /// <summary>
        /// Queries the device's remaining config-file time, expecting response code 0xC1. Byte 2 of
        /// the reply holds the hours, and 255 means there is nothing to log; replies of two bytes
        /// or fewer are ignored. Example: a third byte of 12 logs "Remaining Configuration File
        /// Time: 12 hours".
        /// </summary>
        async private Task readRemainingTime(string connectionString)
        {
            var result = await deviceCommander.SendTxCommand(new byte[] { DevicesCommandConstants.DownloadConfigFile, DevicesCommandConstants.DownloadConfigFile_CheckRemainingTime }, 
                connectionString, null, C_READTIMEOUTMS, true, 0xC1);
            if (result.Value.Data.Length > 2)
            {
                if (result.Value.Data[2] != 255)
                {
                    // log Remaining Configuration File Time
                    OnLog?.Invoke($"Remaining Configuration File Time: {result.Value.Data[2]} hours{Environment.NewLine}", false);
                }
            }
        }

        /// <summary>
        /// Turns one raw reading into display strings and raises UpdateReading. Only OK and
        /// TIME_OUT_OK produce a value; any other code shows "-" for both the value and the raw
        /// number. The value is unscaled times scalingFactor, followed by unitReference. When miles
        /// are chosen and unitId matches DISTANCE_KM or SPEED_KMH, it is divided by 1.609344 and
        /// rounded to whole mi or mph. Example: 1000 × 0.1 = 100 → 62.137 → "62 mph".
        /// </summary>
        void SetValue(int id, int unScaledValue, string unitReference, string unitId, double scalingFactor, int errorCode, bool convertKmToMiles = false)
        {
            string convertedValue = "-";
            string unScaledValueString = unScaledValue.ToString();

            // Get error message
            var errDescriptionTemp = Enum.IsDefined(typeof(ConfigHelper.ErrorCodesEnum), errorCode)
                ? (ConfigHelper.ErrorCodesEnum)errorCode
                : ConfigHelper.ErrorCodesEnum.UNKNOWN_ERROR;
            // Codes outside the enum print as UNKNOWN_ERROR rather than as a bare number.
            var errDescription = $"{errDescriptionTemp}";

            var code = (ConfigHelper.ErrorCodesEnum)errorCode;
            if (code == ConfigHelper.ErrorCodesEnum.OK || code ==
                ConfigHelper.ErrorCodesEnum.TIME_OUT_OK)
            {
                var val = unScaledValue * scalingFactor;

                convertedValue = $"{val} {unitReference}";

                // unitId must be integer text when miles are selected, since int.Parse throws on
                // anything else. Math.Round by default rounds midpoints to even, so 2.5 becomes 2.
                if (!string.IsNullOrEmpty(unitId) & convertKmToMiles)
                {
                    if (int.Parse(unitId) == UnitConstants.DISTANCE_KM)
                    {
                        val = Math.Round(val / 1.609344);
                        convertedValue = $"{val} mi";
                    }
                    else if (int.Parse(unitId) == UnitConstants.SPEED_KMH)
                    {
                        val = Math.Round(val / 1.609344);
                        convertedValue = $"{val} mph";
                    }
                }
            }
            else
            {
                unScaledValueString = "-";
                convertedValue = "-";
            }

            UpdateReading?.Invoke(id.ToString(), convertedValue, unScaledValueString, errDescription);
        }

        /// <summary>
        /// Writes the reading into the row whose key equals the PID's decimal string; a reading
        /// with no such row is dropped. Columns 2, 3 and 9 get the converted value, the raw value
        /// and the error text, and export is enabled once any row has been updated.
        /// </summary>
        private void frmMain_UpdateReading(string id, string convertedValue, string unScaledValueString, string errDescription)
        {
            RunOnUI(() =>
            {
                var index = lvPidReadings.Items.IndexOfKey(id);
                if (index > -1)
                {
                    var lvp = lvPidReadings.Items[index];
                    lvp.SubItems[2].Text = convertedValue;
                    lvp.SubItems[3].Text = unScaledValueString;
                    lvp.SubItems[9].Text = errDescription;
                    btnExportValues.Enabled = true;
                }
            });
        }

        #endregion Read PIDS

        #region Connecting/Disconnecting


        /// <summary>
        /// Closes the current link if _scan exists. For BLE, segment spacing is reset first, while
        /// the link is still open. IsLinkOpen is read before CloseComPort so the message says
        /// whether a port was actually open. toggleConnect runs after closing; failures are shown
        /// in a message box and not rethrown.
        /// </summary>
        async Task disconnect(bool showPortClosingMessage)
        {
            try
            {
                if (_scan != null)
                {
                    if (currentDeviceConnectionType == ComBleDevice.DeviceType.Ble)
                        await resetBleSegmentSpacing();

                    var isLinkOpen = _scan.IsLinkOpen;
                    _scan.CloseComPort();

                    if (showPortClosingMessage)
                    {
                        txtOutput.Clear();
                        if (isLinkOpen)
                        {
                            txtOutput.AppendText(
                                "Closed COM/BLE port: " + _scan.PortName + Environment.NewLine);
                        }
                        else
                        {
                            txtOutput.AppendText(
                                "No active / open COM link detected" + Environment.NewLine);
                        }
                    }

                    toggleConnect();
                }
            }
            catch (Exception ex)
            {
                Msg.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// This and the following wrappers each create a new retriever per call and return its
        /// awaited result unchanged.
        /// </summary>
        async Task<ConfigResponse> downloadConfigFileFromWebService(
            string authenticationKey, 
            string IMEI, 
            bool isDemo)
        {
            var service = new CloudHandlers.ConfigFileRetriever();
            return await service.GetConfigFile(authenticationKey, IMEI, isDemo);
        }

        async Task<ScriptResponse> downloadScriptFromWebService(
            string authenticationKey, 
            int scriptType, 
            string IMEI)
        {
            
            var service = new CloudHandlers.ScriptRetriever();
            return await service.GetScript(authenticationKey, scriptType, IMEI);
        }


        async Task<string> downloadLastDTCResultsFromWebService(
            string customerId, 
            string apiKey, 
            string vin, 
            string IMEI)
        {
            var service = new CloudHandlers.ScriptRetriever();
            return await service.GetLastDTCResults(customerId, apiKey, vin, IMEI);
        }
        async Task<ScriptResetResponse> processResetScriptExecutionWithService(
            string authenticationKey, 
            string IMEI)
        {
            var service = new CloudHandlers.ScriptRetriever();
            return await service.ResetScript(authenticationKey, IMEI);
        }

        async Task<ProcessScriptResponse> processResultsWithService(string customerId, string apiKey, 
           string vin, string IMEI, byte[] replyData)
        {
            var service = new CloudHandlers.ScriptRetriever();
            return await service.ProcessResults(customerId, apiKey, vin, IMEI, replyData);

        }

        /// <summary>
        /// Closes the link without writing anything to the output box.
        /// </summary>
        async void frmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            await disconnect(false);
        }

        /// <summary>
        /// Reads the selected item through RunOnUI; the selected ComBleDevice's text is both the
        /// connection string given to deviceCommander and the value matched against the saved Port
        /// setting.
        /// </summary>
        string getConnectionString()
        {
            string response = null;

            RunOnUI(() => { response = cboComPorts.SelectedItem.ToString(); });

            return response;
        }
        /// <summary>
        /// Builds an ASCII payload of nine semicolon-separated fields: customer id, API key, the
        /// VIN from the text box, the device serial, four empty fields and "0", as in
        /// "id;key;vin;sn;;;;;0".
        /// </summary>
        async Task<byte[]> getVehicleConfigValues()
        {
            var customerId = Settings.IdCustomer;

            var apiKey = Settings.APIKey;

            var vin = txtVin.Text;

            var scriptNoResultPresents = "0";

            // retrieve unit serial number
            var serialNumber = await readDeviceSerialNumber();

            var pertinentValues = $"{customerId};{apiKey};{vin};{serialNumber};;;;;{scriptNoResultPresents}";

            return Encoding.ASCII.GetBytes(pertinentValues);
        }

        #endregion Connecting/Disconnecting

        #region BLE and COM Port Binding and Refreshing

        /// <summary>
        /// Binds the combo box to comBleDeviceList so that later list changes appear in it, loads
        /// the COM ports, starts the background refresh, then checks for BLE support.
        /// </summary>
        private void bindComBleDevices()
        {      
            cboComPorts.DataSource = comBleDeviceList;

            loadComPorts();
            comPortRefreshLoop();
            scanForBleDevices();

        }

        /// <summary>
        /// Syncs the COM entries with the system port list: "COM7" is parsed to 7, entries whose
        /// number has gone are removed, and new ports are added, while BLE entries are left alone.
        /// A name that isn't COM followed by digits makes int.Parse throw. Changes go through
        /// RunOnUI because the list is bound to the combo box and this also runs from the
        /// background refresh.
        /// </summary>
        private void loadComPorts()
        {
            var portNames = new HostInfo().GetPortNames()
                .Select(c => int.Parse(c.Replace("COM", string.Empty)));

            var removedItems = comBleDeviceList
                .Where(d => d.Type == ComBleDevice.DeviceType.Com 
                    && !portNames.Any(p => p == d.Port))
                .ToArray();

            _isLoading = true;
            RunOnUI(() =>
            {
                foreach (var item in removedItems)
                    comBleDeviceList.Remove(item);

                foreach (var port in portNames)
                {
                    if (!comBleDeviceList.Any(c => c.Type == ComBleDevice.DeviceType.Com 
                    && c.Port == port))
                        comBleDeviceList.Add(new ComBleDevice(port));
                }
            });

            sortDeviceList();
            trySelectPreviousPort();

            _isLoading = false;
        }

        /// <summary>
        /// Every 5 seconds reloads the ports unless connected. ContinueWith reschedules after each
        /// pass whatever its outcome, so the refresh keeps running; each pass starts a new task
        /// rather than nesting calls on a stack.
        /// </summary>
        private void comPortRefreshLoop()
        {
            Task.Run(async () => {
                await Task.Delay(5000);
                if (!isConnected)
                    loadComPorts();
             }).ContinueWith((t) => comPortRefreshLoop());
        }



        /// <summary>
        /// BLE watching needs Windows 10 build 15063 or later, or a higher minor or major version.
        /// When hasBle is false after the check, the layout shrinks: the label is renamed, the
        /// combo box moves, Refresh is hidden, and Connect and Disconnect shift 108 px left.
        /// </summary>
        private void scanForBleDevices()
        {
            var os = Environment.OSVersion;
            if (os.Platform == PlatformID.Win32NT && os.Version.Major >= 10)
            { 
               if (os.Version.Major > 10 
                    || os.Version.Minor > 0 
                    || os.Version.Build >= 15063)
                {                    
                    bindBleWatcher();
                }
            }

            if (!hasBle)
            {
                label2.Text = "Port:";
                cboComPorts.Location = new Point(48, 13);
                btnRefresh.Visible = false;
                btnConnect.Location = new Point(btnConnect.Location.X - 108, btnConnect.Location.Y);
                btnDisconnect.Location = new Point(btnDisconnect.Location.X - 108, btnDisconnect.Location.Y);
            }
        }


        /// <summary>
        /// Creates a watcher for unpaired BLE association endpoints and requests the IsPresent
        /// property that DeviceWatcher_Added reads. Each start runs a single scan:
        /// EnumerationCompleted stops the watcher, and Stopped re-enables Refresh.
        /// </summary>
        private void bindBleWatcher()
        {
            hasBle = true;


            deviceWatcher =
                DeviceInformation.CreateWatcher(
                    Windows.Devices.Bluetooth.BluetoothLEDevice.GetDeviceSelectorFromPairingState(false),
                    new string[] { "System.Devices.Aep.IsPresent" },
                    DeviceInformationKind.AssociationEndpoint);

            deviceWatcher.Added += DeviceWatcher_Added;
            deviceWatcher.Removed += DeviceWatcher_Removed;
            deviceWatcher.Updated += DeviceWatcher_Updated;
            deviceWatcher.EnumerationCompleted += DeviceWatcher_EnumerationCompleted;
            deviceWatcher.Stopped += DeviceWatcher_Stopped;

            deviceWatcher.Start();
        }
        private void DeviceWatcher_Stopped(DeviceWatcher sender, object args)
        {
            RunOnUI(() =>
            {
                btnRefresh.Text = "Refresh BLE";
                btnRefresh.Enabled = !isConnected;
            });
        }

        /// <summary>
        /// Starts only from Created, Stopped or Aborted; in any other state a scan is running or
        /// stopping, and the click does nothing.
        /// </summary>
        private void startWatcher()
        {
            if (new[] 
            { 
                DeviceWatcherStatus.Created, 
                DeviceWatcherStatus.Stopped, 
                DeviceWatcherStatus.Aborted }.Contains(deviceWatcher.Status))
            {
                RunOnUI(() =>
                {                
                    btnRefresh.Text = "Scanning...";
                    btnRefresh.Enabled = false;
                });

                deviceWatcher.Start();                
            }
        }

        private void stopWatcher()
        {
            if (deviceWatcher.Status == DeviceWatcherStatus.Started)
            {
                deviceWatcher.Stop();
            }
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            startWatcher();
        }

        /// <summary>
        /// Matches entries by ToString against the saved Port setting; when nothing matches, the
        /// selection is left unchanged.
        /// </summary>
        private void trySelectPreviousPort()
        {
            if (!string.IsNullOrWhiteSpace(ElvoVel.Properties.Settings.Default.Port))
            {
                ComBleDevice prevItem = null;
                try
                {
                    prevItem = comBleDeviceList
                        .FirstOrDefault(d => d.ToString() == ElvoVel.Properties.Settings.Default.Port);
                }
                catch (Exception)
                {

                }
                if (prevItem != null)
                    RunOnUI(() => cboComPorts.SelectedItem = prevItem);

            }
        }

        /// <summary>
        /// Accepts only devices that are named, present, unpaired, able to pair, and whose name
        /// matches a prefix; a device whose Id is already listed is ignored. While connected, the
        /// device goes into devicesGainedWhenConnected and is removed from the lost queue, so only
        /// its latest state is applied later.
        /// </summary>
        private void  DeviceWatcher_Added(DeviceWatcher sender, DeviceInformation args)
        {
            if (!string.IsNullOrWhiteSpace(args.Name)
                && (bool)args.Properties["System.Devices.Aep.IsPresent"]
                && !args.Pairing.IsPaired
                && args.Pairing.CanPair
                && isBLEConfigFileDevice(args.Name))
            {
                _isLoading = true;
                if (!comBleDeviceList.Any(d => d.Type == ComBleDevice.DeviceType.Ble
                    && d.DeviceInformation.Id == args.Id))
                {
                    var newDevice = new ComBleDevice(args);
                    if (!isConnected)
                    {
                       
                        RunOnUI(() => comBleDeviceList.Add(newDevice));
                       
                        sortDeviceList();
                        trySelectPreviousPort();
                    }
                    else
                    {
                        devicesGainedWhenConnected.Add(newDevice);
                        devicesLostWhenConnected.RemoveAll(d => d == args.Id);
                    }

                }
                _isLoading = false;
            }
        }

        /// <summary>
        /// Puts COM entries first, because descending on a bool puts true first, then sorts by port
        /// number, then by name. The list is cleared and refilled on the UI thread so the bound
        /// combo box shows the new order; callers then run trySelectPreviousPort to restore the
        /// selection.
        /// </summary>
        private void sortDeviceList()
        {
            var sorted = comBleDeviceList
                .OrderByDescending(d => d.Type == ComBleDevice.DeviceType.Com)
                .ThenBy(d => d.Port)
                .ThenBy(d => d.Name)
                .ToArray();

            RunOnUI(() =>
            { 
                comBleDeviceList.Clear();
                foreach (var item in sorted)
                    comBleDeviceList.Add(item);
            });
        }

        /// <summary>
        /// The name is lowercased and trimmed before comparing, so prefixes must be lowercase to
        /// match. A null or blank name returns false.
        /// </summary>
        private bool isBLEConfigFileDevice(string name)
        {
            var cleanName = name?.ToLower().Trim() ?? "";
            if (string.IsNullOrWhiteSpace(cleanName))
                return false;


            return BLEConfigDevicePrefixes.Any(prefix => cleanName.StartsWith(prefix));
           
        }

        /// <summary>
        /// Mirrors Added: while disconnected, matching BLE entries are removed; while connected,
        /// the Id is queued and any pending addition of it is cancelled.
        /// </summary>
        private void DeviceWatcher_Removed(DeviceWatcher sender, DeviceInformationUpdate args)
        {
           
            _isLoading = true;
            var matchingItems = comBleDeviceList
                    .Where(d => d.Type == ComBleDevice.DeviceType.Ble
                        && d.DeviceInformation.Id == args.Id)
                    .ToArray();
            if (!isConnected)
            {

                RunOnUI(() =>
                {
                    foreach (var item in matchingItems)
                        comBleDeviceList.Remove(item);
                });
            }
            else
            {
                devicesLostWhenConnected.Add(args.Id);
                devicesGainedWhenConnected.RemoveAll(d => d.DeviceInformation.Id == args.Id);
            }
            _isLoading = false;
        }


        /// <summary>
        /// Applies the queued changes: removals first, then additions. Both queues are cleared, and
        /// the list is re-sorted with the saved selection restored.
        /// </summary>
        private void processBleChanges()
        {
            _isLoading = true;

            var devicesToRemove = comBleDeviceList
                .Where(d => d.Type == ComBleDevice.DeviceType.Ble
                    && devicesLostWhenConnected.Any(l => l == d.DeviceInformation.Id))
                .ToArray();

            RunOnUI(() => {
                foreach (var item in devicesToRemove)
                {
                    comBleDeviceList.Remove(item);
                }
            });

            devicesLostWhenConnected.Clear();

            RunOnUI(() => {
            foreach (var newDevice in devicesGainedWhenConnected)
                {
                    comBleDeviceList.Add(newDevice);
                }
            });

            devicesGainedWhenConnected.Clear();

            sortDeviceList();
            trySelectPreviousPort();
            _isLoading = false;
        }

        /// <summary>
        /// Stopping here ends the scan once the initial enumeration is done, which in turn fires
        /// Stopped.
        /// </summary>
        private void DeviceWatcher_EnumerationCompleted(DeviceWatcher sender, object args)
        {
            if (deviceWatcher.Status == DeviceWatcherStatus.EnumerationCompleted)
            {
                deviceWatcher.Stop();
            }
        }

        private void DeviceWatcher_Updated(DeviceWatcher sender, DeviceInformationUpdate args)
        {                
            
        }


        #endregion


        #region Firmware Flashing

        /// <summary>
        /// Binds only a non-empty collection; each element's Key becomes the selected value and its
        /// Value is displayed.
        /// </summary>
        private void populateFirmwareVersionControl()
        {
            if (_FirmwareVersions != null && _FirmwareVersions.Any())
            {
                cboFirmwares.DataSource = new BindingSource(_FirmwareVersions, null);
                cboFirmwares.DisplayMember = "Value";
                cboFirmwares.ValueMember = "Key";
            }
        }
        #endregion


        #region Flashing With One file

        /// <summary>
        /// Flashes firmware from one file or from many, depending on the option chosen.
        /// TimeOutWritingData goes to handleException, other exceptions are logged as full text,
        /// and the firmware UI is re-enabled in finally either way.
        /// </summary>
        private async void btnLoadFirmwareFile_Click(object sender, EventArgs e)
        {
            try
            {
                DisableFirmwareUI();

                if (optFirmware_One.Checked)
                    await FlashFirmwareWithOneFile();
                else
                    await FlashFirmwareWithManyFiles();
            }
            catch (TimeOutWritingData to)
            {
                handleException(to);
            }
            catch (Exception ex)
            {
                log(ex.ToString(), false);
            }
            finally
            {
                EnableFirmwareUI();
            }

        }

        #endregion

    }
}
