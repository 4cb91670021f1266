/*
 * Drives the main form's device test tools: a background T31 loop that keeps reconnecting and
 * replaying a fixed command sequence, OBD2 PID discovery and single reads, device crash and
 * restore commands, config file loading, and a three-step script workflow (request, execute,
 * process) against a service. Button handlers lock the UI with DisableControls, which records in
 * _Disabled exactly the controls it turned off so that EnableControls can undo only those. The T31
 * loop runs on a worker thread and reaches the UI only through RunOnUI. Its stop signal is the
 * _DoingT31 flag, which cmdT31_Click sets and clears. The script handlers share _script and
 * _scriptResponse and keep their order by enabling only the next button of each group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ElvoVel.Communications;
using ElvoVel.Helpers;
using ElvoVel.Properties;
using System.Threading.Tasks;
using ElvoVel.Communications.DTOs;
using ElvoVel.Communications.DeviceCommands;
using ElvoVel.Communications.DeviceCommands.Commands;

namespace ElvoVel
{

    public partial class frmMain : Form
    {
        #region Properties

        /// <summary>
        /// Only the licensed choice triggers the confirmation. When the user answers No, the
        /// selection moves back to rbDemoConfig, and a Yes keeps the licensed choice. With
        /// rbPermanentConfig unchecked the method does nothing.
        /// </summary>
        private void CheckDemoStatus()
        {
            if (rbPermanentConfig.Checked)
            {
                var response = MessageBox.Show($"A Licensed Configuration File will discount one credit from your account the first time you download the File for that VIN." + Environment.NewLine + Environment.NewLine + "In other words, we will only charge you once for each Licensed VIN." + Environment.NewLine + Environment.NewLine + "If you require further explanation on Demo vs Licensed Configuration files please read the Technical Documentation for ZENTAZO." + Environment.NewLine + Environment.NewLine + "Do you wish to use Licensed Configuration Files?", "ZENTAZO", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (response == DialogResult.No)
                {
                    rbDemoConfig.Checked = true;
                    return;
                }
            }
        }

        #endregion

        #region Generic Methods

        /// <summary>
        /// Control.Invoke runs the delegate on the UI thread and blocks the caller until it
        /// finishes, so values assigned inside the lambda are ready when RunOnUI returns. DoDaT31
        /// relies on this to read the port and the connection string before its loop. Only
        /// ObjectDisposedException is caught here; other exceptions from the work are not handled.
        /// </summary>
        void RunOnUI(Action work)
        {
            try
            {
                Invoke(work);
            }
            catch (ObjectDisposedException)
            {
                // Can happen if the app quit while
                // a task was running on the UI thread
            }
        }

        /// <summary>
        /// The same button starts and stops the simulation, and _DoingT31 decides which. Stopping
        /// only clears the flag and shows a waiting caption. The worker notices at its next flag
        /// check, finishes the current pass or pause step, and then restores the caption and
        /// controls itself.
        /// </summary>
        private void cmdT31_Click(object sender, EventArgs e)
        {
            if (_DoingT31 == false)
            {
                // Starting needs a selected port, because DoDaT31 casts SelectedItem to
                // ComBleDevice and reads its Type on every pass.
                if (cboComPorts.SelectedItem == null)
                {
                    Msg.ShowMessage("Please select a port before continuing.");
                    return;
                }

                // Set before the worker starts, so the worker's while condition is true at its
                // first check.
                _DoingT31 = true;

                txtSimulationOutput.Clear();

                // Update UI components on the UI thread
                RunOnUI(() =>
                {
                    cmdT31.Text = "Stop Simulation";
                    // DisableControls turns off every enabled button and selector, so the toggle
                    // button and the simulation tab are switched back on to leave a way to stop
                    // the run.
                    DisableControls(this);
                    cmdT31.Enabled = true;
                    tabSimulation.Enabled = true;
                });

                // Read here on the UI thread and passed by value, so the worker never touches the
                // spin control; the cast truncates the decimal to whole minutes.
                int maxRunMinutes = (int)spinWaitSimulation.Value;

                // Work goes on the background thread,
                // so that the UI will remain responsive
                var worker = Task.Run(() =>
                {
                    // DoDaT31 is async void, so the Task.Run task completes at its first await;
                    // the loop itself keeps running and is not tracked through worker.
                    DoDaT31(maxRunMinutes);
                });
            }
            else
            {
                // Update UI components on the UI thread
                RunOnUI(() =>
                {
                    // The button is disabled so repeated clicks cannot restart the run before the
                    // worker has exited. The worker's final RunOnUI restores the caption, and
                    // EnableControls brings the button back because DisableControls recorded it at
                    // start.
                    cmdT31.Text = "Stopping...Wait...";
                    cmdT31.Enabled = false;
                });

                // This is the only stop signal for DoDaT31. The worker reads this plain field at
                // each loop check and at each step of the sleep pause.
                _DoingT31 = false;
            }
        }

        /// <summary>
        /// Background loop for the T31 simulation. It runs until _DoingT31 is cleared from the UI
        /// thread. Each pass rebuilds the ZENTAZO connection, sends the whole command set, and
        /// closes the port again. When the run exceeds maxRunMinutes, it pauses so the device can
        /// sleep. Failures are logged and the loop keeps going.
        /// </summary>
        private async void DoDaT31(int maxRunMinutes)
        {
            // timeStart marks the start of the current run window. It is reset after each sleep
            // pause, so maxRunMinutes is measured again from there.
            DateTime timeStart = DateTime.Now;
            // The pause length grows by one second per pause and wraps around: 80, 81, ... 120,
            // then 50, 51, ... 120 again.
            int delaySeconds = 80;
            // A pause is considered only after a pass that reached its end without an exception.
            bool wasSuccessful = false;
            string connectionString = "";
            ComBleDevice comBleDevice = null;

            // Both values come from UI controls, so they are captured once on the UI thread before
            // the loop. Every pass then reuses these same values.
            RunOnUI(() =>
            {
                connectionString = getConnectionString();
                comBleDevice = (ComBleDevice)cboComPorts.SelectedItem;
            });

            while (_DoingT31 == true)
            {
                wasSuccessful = false;
                try
                {
                    // Each pass starts from a fresh connection object. The previous object is
                    // closed and disposed first, including one left open by a pass that threw
                    // before reaching its own CloseComPort.
                    if (_scan != null)
                    {
                        _scan.CloseComPort();
                        _scan.Dispose();
                    }

                    // BLE devices get a communicator built from the selected device; any other
                    // type gets the classic communicator.
                    if (comBleDevice.Type == ComBleDevice.DeviceType.Ble)
                        _scan = new Communications.ZENTAZO(getBleDeviceCommunicator(comBleDevice), null);
                    else
                        _scan = new Communications.ZENTAZO(new DeviceCommunicatorClassic(), null);

                    var deviceCommander = this.deviceCommander;

                    simpleLog($"Starting T31 Command Set: {DateTime.Now}");
                    simpleLog($"TX - Get Device Info: {connectionString}");
                    // GetToolInfo runs at both the start and the end of the pass, framing the
                    // command set. A null toolInfo makes the SerialNumber access throw, which ends
                    // the pass through the catch block.
                    var toolInfo = await _scan.GetToolInfo(connectionString, true);
                    simpleLog($"RX - Get Device Info. Serial Number: {toolInfo.SerialNumber}");
                    simpleLog("");

                    // Each step logs a TX line before sending and an RX line with the outcome,
                    // followed by a blank line.
                    simpleLog($"TX - Read DTCs");
                    var commandBytes = new List<byte> {
                                0x46,   // Fn = Diag, Read DTCs
                                0x4     // Get HC of codes requested. 2 = HC, 4 = Emissions
                             };
                    // The response code argument is 0 here, and the reply's first byte is compared
                    // with the OBD2 success code below.
                    var response = await deviceCommander.PerformCommand(commandBytes.ToArray(), C_READTIMEOUTMS, connectionString, 0, false);
                    if (response.IsSuccess)
                    {
                        // Data[0] is the status byte and Data[1] is treated as a count. Any other
                        // status, or a zero count, is logged as no DTCs.
                        if (response.Data[0] == DevicesResponseCodeConstants.OBD2Commands_SuccessResponseCode && response.Data[1] > 0)
                            simpleLog($"RX - Read DTCs: DTCs found");
                        else
                            simpleLog($"RX - Read DTCs: No DTCs available");
                    }
                    else
                    {
                        simpleLog($"RX - Read DTCs: Read Failed");
                    }
                    simpleLog("");


                    simpleLog($"TX - Read VIN Basic");
                    commandBytes = new List<byte> {
                                0x42,   // Fn = Diag, Read VIN Basic
                                0x00    // No data
                             };
                    // This step uses a fixed 10000 ms timeout instead of C_READTIMEOUTMS, and
                    // passes the VIN success code.
                    response = await deviceCommander.PerformCommand(commandBytes.ToArray(), 10000, connectionString, DevicesResponseCodeConstants.ReadVIN_SuccessResponseCode, false);
                    if(response.IsSuccess)
                    {
                        // Byte 0 of the reply is skipped and the remaining bytes are decoded as
                        // ASCII text.
                        simpleLog($"RX - VIN Read: {Encoding.ASCII.GetString(response.Data.Skip(1).ToArray())}");
                    }
                    else
                    {
                        simpleLog($"RX - VIN Read Failed");
                    }
                    simpleLog("");


                    simpleLog($"TX - Get Parameters");
                    commandBytes = new List<byte> {
                                0x41,   // Fn = Data Hub
                                0x1     // Code for Get Parameters
                             };
                    // The same success code is reused for the stream requests below.
                    byte responseCode = DevicesResponseCodeConstants.ReadPID_SuccessResponseCode;
                    response = await deviceCommander.PerformCommand(commandBytes.ToArray(), C_READTIMEOUTMS, connectionString, responseCode, false);
                    var parameterIndexValuePairs = new List<Tuple<int, int>>();
                    if (response.IsSuccess)
                    {
                        // Do regular data stuff
                        simpleLog($"RX - Get Parameters: Count {(response.Data.Length - 2) / 4}");
                        // The reply has two leading bytes, then 4-byte entries, each a 2-byte
                        // index followed by a 2-byte value. Example: a 10-byte reply gives (10 -
                        // 2) / 4 = 2 entries, read at offsets 2 and 6.
                        for (int i = 2; i < response.Data.Length; i += 4)
                        {
                            int parameterIndex = ByteConversions.ToInt(response.Data.Skip(i).Take(2));
                            int parameterValue = ByteConversions.ToInt(response.Data.Skip(i + 2).Take(2));
                            parameterIndexValuePairs.Add(new Tuple<int, int>(parameterIndex, parameterValue));
                        }
                        simpleLog("");

                        // Let's ask for the same PIDs now
                        commandBytes = new List<byte> {
                                    0x41,   // Fn = Data Hub
                                    0x2,    // Code for Add parameters to stream
                                    (byte)parameterIndexValuePairs.Count            // Count of the index value pairs that we'll send
                        };
                        // The stream timeout is the base read timeout plus the sum of all returned
                        // values. Example: values 100 and 250 give C_READTIMEOUTMS + 350 ms.
                        int rwTimeoutMs = C_READTIMEOUTMS;
                        // Each index is appended after the three header bytes. The count byte in
                        // that header is a cast from int, so only its low 8 bits are sent.
                        foreach (Tuple<int, int> indexValuePair in parameterIndexValuePairs)
                        {
                            commandBytes.AddRange(ByteConversions.ToBytes(indexValuePair.Item1));
                            rwTimeoutMs += indexValuePair.Item2;
                        }
                        // The same add-to-stream request is sent four times in a row with the same
                        // timeout. Each result is logged on its own, and a failure does not stop
                        // the remaining sends.
                        for (int i = 0; i < 4; i++)
                        {
                            simpleLog($"TX - Parameters Read");
                            response = await deviceCommander.PerformCommand(commandBytes.ToArray(), rwTimeoutMs, connectionString, responseCode, false);
                            if (response.IsSuccess)
                            {
                                simpleLog($"RX - Parameters Read OK");
                            }
                            else
                            {
                                simpleLog($"RX - Parameters Read Failed");
                            }
                        }
                    }
                    else
                    {
                        simpleLog($"RX - Get Parameters Failed");
                    }
                    simpleLog("");

                    simpleLog($"TX - Get Device Info");
                    toolInfo = await _scan.GetToolInfo(connectionString, true);
                    simpleLog($"RX - Get Device Info. Serial Number: {toolInfo.SerialNumber}");
                    simpleLog("");
                    simpleLog("End T31 Command Set");
                    simpleLog("");
                    simpleLog($"*** Closing Comms ***");
                    // The port is closed at the end of every completed pass; the next pass
                    // disposes this object and builds a new one.
                    _scan.CloseComPort();
                    simpleLog($"*** Comms  Closed ***");

                    // Set only once the whole set, including the port close, has finished without
                    // an exception.
                    wasSuccessful = true;
                }
                catch (Exception err)
                {
                    // Any exception ends the pass early. After a two-second wait the loop goes on,
                    // and wasSuccessful stays false, so no sleep pause follows this pass.
                    simpleLog("ERROR: " + err.Message);
                    simpleLog("Waiting two seconds...");
                    await Task.Delay(2000);
                }
                simpleLog("");
                simpleLog("----------------------------------------------------- ");
                simpleLog("");

                // Example: with maxRunMinutes at 5, the first good pass that ends more than 5
                // minutes after timeStart triggers a pause. A failed pass at that point moves the
                // pause to the next good one. With 0, every good pass triggers a pause.
                if ((DateTime.Now.Subtract(timeStart).TotalMinutes > maxRunMinutes) && wasSuccessful == true)
                {
                    simpleLog($"*** Been running for more than {maxRunMinutes} minutes. Stopping for {delaySeconds} seconds so ZENTAZO can go to sleep ***");
                    var delayStart = DateTime.Now;
                    wasSuccessful = false;
                    // Waits in one-second steps, printing a dot each time. It leaves early when
                    // the stop flag is cleared, so a stop click takes effect within about a
                    // second.
                    while (DateTime.Now.Subtract(delayStart).TotalSeconds < delaySeconds && _DoingT31 == true)
                    {
                        await Task.Delay(1000);
                        simpleLog(".", false);
                    }
                    // The run window restarts after the pause ends, not after the pass.
                    timeStart = DateTime.Now;
                    simpleLog("");
                    simpleLog("");
                    delaySeconds++;
                    if (delaySeconds > 120) delaySeconds = 50;
                }
                else
                {
                    // A one-second gap is left between passes when no pause is due.
                    await Task.Delay(1000);
                }
            }

            // Update UI components on the UI thread
            RunOnUI(() =>
            {
                // Runs once the flag is cleared and the current pass or pause has ended.
                // EnableControls re-enables the controls that DisableControls turned off when the
                // run started.
                cmdT31.Text = "Start Simulation";
                EnableControls(this);
            });
        }

        /// <summary>
        /// Each call must be paired with EnableControls. The record of disabled controls is cleared
        /// at the start, so a second call before EnableControls loses the first call's record.
        /// After the recursive pass, the form, the tab container, the simulation tab and the
        /// clear-output button are switched back on, so output can still be viewed and cleared.
        /// </summary>
        private void DisableControls(Control con)
        {
            _Disabled.Clear();
            disableControlsLoop(con);
            this.Enabled = true;
            this.tabContainer.Enabled = true;
            tabSimulation.Enabled = true;
            btnClearOutput.Enabled = true;
        }

        /// <summary>
        /// Children are walked before the control itself. Only buttons, radio buttons, tab
        /// controls, check boxes and combo boxes are touched, and only if they are currently
        /// enabled, so controls that were already off are not recorded and stay off after
        /// EnableControls.
        /// </summary>
        private void disableControlsLoop(Control con)
        {
            foreach (Control sub in con.Controls)
                disableControlsLoop(sub);

            if (con is Button || con is RadioButton || con is TabControl || con is CheckBox || con is ComboBox)
            {
                if (con.Enabled == true)
                {
                    con.Enabled = false;
                    _Disabled.Add(con);
                }
            }
        }

        /// <summary>
        /// Works only from the _Disabled list filled by the most recent DisableControls call.
        /// </summary>
        private void EnableControls(Control con)
        {
            foreach (Control sub in _Disabled)
                sub.Enabled = true;
        }

        /// <summary>
        /// When the list is empty, it is filled from the device first; then at least one checked
        /// item is required before reading. The finally block calls EnableControls on every exit
        /// path.
        /// </summary>
        async void btnReadPIDsOnce_Click(object sender, EventArgs e)
        {
            try
            {
                if (lvPidReadings.Items.Count == 0)
                {
                    await GetAvailablePids(true);     // This is here in case the user reads PIDs before checking what's available in this Vehicle
                }
                if (lvPidReadings.CheckedItems.Count == 0)
                {
                    MessageBox.Show("Please choose which parameters you want to read first.");
                    return;
                }
                var inputList = new List<byte>();               // This is our list of PIDs chosen
                int expectedResponseSizeBytes = 0;      // Can't be longer than the response buffer

                string connectionString = getConnectionString();
                txtOutput.Clear();
                DisableControls(this);

                // getParametersChosen fills both values through ref. readPIDsOnce then reads the
                // chosen PIDs once, using the connection string taken above.
                getParametersChosen(ref inputList, ref expectedResponseSizeBytes);

                // Start reading PIDs
                await readPIDsOnce(inputList, expectedResponseSizeBytes, connectionString);
            }
            catch (Exception err)
            {
                handleException(err);
            }
            finally
            {
                EnableControls(this);
            }
        }

        /// <summary>
        /// Output is cleared and controls are locked while the report runs. 'Complete' is logged
        /// only when the report call returns without throwing, and the controls come back in every
        /// case.
        /// </summary>
        private async void btnReportConfigFile_Click(object sender, EventArgs e)
        {
            try
            {
                txtOutput.Clear();
                DisableControls(this);

                await reportConfigFileToMECH5();

                log("Complete", false);
            }
            catch (Exception err)
            {
                handleException(err);
            }
            finally
            {
                EnableControls(this);
            }
        }

        private void cmdCopy_Click(object sender, EventArgs e)
        {
            // Clipboard.SetText throws on an empty string, so empty output is not copied.
            if (!string.IsNullOrEmpty(txtOutput.Text))
                Clipboard.SetText(txtOutput.Text);
        }

        /// <summary>
        /// Loads a config binary and, when one is returned, splits it at offset 11 into the header
        /// and body of a new _configData. Only then is the transfer button enabled. A null result
        /// logs a null size and leaves _configData and the transfer button as they were.
        /// DisplayConfigFileStatus runs in the finally block after either outcome or an error.
        /// </summary>
        private void LoadConfigFileFromBinaryFile()
        {
            try
            {
                // Open config binary file
                txtOutput.Clear();
                var firmware = loadConfigFile();
                if (firmware != null)
                {
                    _configData = new ConfigDetails();
                    _configData.HeaderConfig = firmware.ExtractBytes(0, 11);
                    _configData.BodyConfig = firmware.ExtractBytes(11);
                    log($"Config File size: {firmware.Length}\t Message: ---\t Status: ---\r\n\r\n", false);
                    btnTransferFile.Enabled = true;
                }
                else
                    txtOutput.AppendText($"Config File size: null\t Message: ---\t Status: ---\r\n\r\n");
            }
            catch (Exception err)
            {
                Msg.ShowMessage("Unable to load configuration file due to error: " + err.Message);
            }
            finally
            {
                DisplayConfigFileStatus();
            }
        }

        /// <summary>
        /// The caption is saved before it changes, so the finally block can put it back whether
        /// crashZENTAZO returns true, returns false or throws.
        /// </summary>
        private async void cmdCrash_Click(object sender, EventArgs e)
        {
            txtOutput.Clear();
            var buttonText = cmdCrash.Text;
            try
            {
                DisableControls(this);
                cmdCrash.Text = "Crashing...please wait...";

                if (await crashZENTAZO())
                {
                    log("ZENTAZO has crashed.", false);
                    log("ZENTAZO has crashed.", false);
                    log("ZENTAZO has crashed.", false);
                }
                else
                {
                    log("ZENTAZO could not be crashed...try again?", false);
                }
            }
            catch (Exception err)
            {
                handleException(err);
            }
            finally
            {
                EnableControls(this);
                cmdCrash.Text = buttonText;
            }
        }

        /// <summary>
        /// Sends two commands: a mode-change notice whose reply is ignored, then a parameter read
        /// whose reply is checked. The result is true only when byte 2 of the read's reply data
        /// equals 0x6E. Both calls pass an empty connection string and a one-second timeout.
        /// </summary>
        private async Task<bool> crashZENTAZO()
        {
            const int iCrashDevice = 0x08;
            const int iChangingMode = 50;
            const int iGetParam = 1;
            const int iResponseFailed = 0x6E; // 110

            var deviceCommander = this.deviceCommander;

            // Inform the device we are changing mode so it doesn't exit into OBD mode
            var commandChangingMode = new byte[] { iCrashDevice, iChangingMode };
            // The reply to this notice is not examined, so its outcome does not change the result.
            await deviceCommander.PerformCommand(commandChangingMode, 1000, "", 0, false);

            // Ask for a parameter that doesn't exists to try to get a failure response
            var results = await deviceCommander.PerformCommand(new byte[] { DevicesCommandConstants.ReadPID, iGetParam }, 1000, "", DevicesResponseCodeConstants.ReadPID_SuccessResponseCode, false);

            var data = results.Data;
            // Byte 2 is indexed directly, so the reply data must hold at least three bytes.
            return (data[2] == iResponseFailed);
        }

        /// <summary>
        /// Uses the same caption save and restore pattern as cmdCrash_Click, this time around
        /// restoreZENTAZO.
        /// </summary>
        private async void cmdRestoreCrash_Click(object sender, EventArgs e)
        {
            txtOutput.Clear();
            var buttonText = cmdRestoreCrash.Text;
            try
            {
                DisableControls(this);
                cmdRestoreCrash.Text = "Restoring...please wait...";

                // comms
                if (await restoreZENTAZO())
                {
                    log("ZENTAZO is alive again!", false);
                    log("ZENTAZO is alive again!", false);
                    log("ZENTAZO is alive again!", false);
                }
                else
                {
                    log("ZENTAZO could not be restored back to normal...try again?", false);
                }
            }
            catch (Exception err)
            {
                handleException(err);
            }
            finally
            {
                EnableControls(this);
                cmdRestoreCrash.Text = buttonText;
            }
        }

        /// <summary>
        /// Sends a one-byte reset notice and ignores its reply, then reads a parameter, passing
        /// 0xC1 as the response code. The result is that read's IsSuccess. The notice uses
        /// C_READTIMEOUTMS and the read uses one second.
        /// </summary>
        private async Task<bool> restoreZENTAZO()
        {
            const int iPerformReset = 0x4c;
            const int iGetParam = 1;
            const int iResponseSuccessful = 0xc1; // 193

            var deviceCommander = this.deviceCommander;

            // Inform device a reset is coming
            var commandReset = new byte[] { iPerformReset };
            await deviceCommander.PerformCommand(commandReset, C_READTIMEOUTMS, "", 0, false);

            // Ask for a regular parameter to restore comms to normal
            var results = await deviceCommander.PerformCommand(new byte[] { DevicesCommandConstants.ReadPID, iGetParam }, 1000, "", iResponseSuccessful, false);

            return results.IsSuccess;
        }

        /// <summary>
        /// The identification group's execute and process buttons are turned off before the
        /// request, so a failed request leaves only the request step available for that group.
        /// </summary>
        private async void btnRequestScript_Click(object sender, EventArgs e)
        {
            btnExecuteScript.Enabled = false;
            btnProcessScriptResults.Enabled = false;

            await requestScript(1);
        }

        /// <summary>
        /// Does the same as the script request, but for the DTC group. This group also turns off
        /// its view-results button, which comes back only through resetScriptsPage.
        /// </summary>
        private async void btnRequestDTCs_Click(object sender, EventArgs e)
        {
            btnExecuteDTCs.Enabled = false;
            btnProcessDTCsResults.Enabled = false;
            btnViewDTCsResults.Enabled = false;

            await requestScript(2);
        }

        /// <summary>
        /// scriptType 1 is the identification group and 2 is the DTC group. The key comes from the
        /// device and the serial from _scan; without a key, no service call is made. On success,
        /// only the requested group's execute button is enabled, and every button of the other
        /// group is disabled.
        /// </summary>
        private async Task requestScript(int scriptType)
        {
            // Disabling the group boxes blocks every button inside them while each button keeps
            // its own Enabled value. The finally call therefore restores the earlier states plus
            // any changes made here.
            setScriptsCanInteract(false);

            try
            {
                txtOutput.Clear();

                // An empty VIN returns early; the finally block still re-enables the groups.
                if (string.IsNullOrWhiteSpace(txtVin.Text))
                {
                    log("The VIN can't be empty, please enter a valid VIN", false);
                    return;
                }

                _script = null;
                var authenticationKey = await retrieveBase64EncodedAuthenticationKeyFromZENTAZO();

                if (!string.IsNullOrEmpty(authenticationKey))
                {
                    // The serial number is awaited as an argument before retrieveScriptFromService
                    // runs, so the device is queried twice in a row: first for the key, then for
                    // the serial.
                    await retrieveScriptFromService(authenticationKey, scriptType, await readDeviceSerialNumber());
                }

                // _script was cleared above, so execute is enabled only for a script this fetch
                // downloaded.
                if (_script != null)
                {
                    if (scriptType == 1)
                    {
                        disableScriptsDTC();

                        btnExecuteScript.Enabled = true;
                    }
                    else
                    {
                        disableScriptsIdent();

                        btnExecuteDTCs.Enabled = true;
                    }
                }
            }
            catch (Exception err)
            {
                Msg.ShowMessage("Unable to download script due to error: " + err.Message);
            }
            finally
            {
                setScriptsCanInteract(true);
            }
        }

        private async void btnExecuteScript_Click(object sender, EventArgs e)
        {
            await executeScript(1);
        }

        private async void btnExecuteDTCs_Click(object sender, EventArgs e)
        {
            await executeScript(2);
        }

        /// <summary>
        /// The request frame is the execute command byte, its sub byte, and then the downloaded
        /// _script bytes unchanged. _script must have been set by requestScript, and the button
        /// states keep that order. On success, the reply data becomes _scriptResponse for
        /// processScript, and the group moves from its execute step to its process step.
        /// </summary>
        private async Task executeScript(int scriptType)
        {
            setScriptsCanInteract(false);

            try
            {
                txtOutput.Clear();

                var commandScript = new List<byte> { DevicesCommandConstants.ExecuteScript, DevicesCommandConstants.ExecuteScript_Sub };
                commandScript.AddRange(_script);

                // A 30-second timeout gives the device time to run the whole script before
                // replying.
                var resultsRunScript = await deviceCommander.PerformCommand(commandScript.ToArray(), 30000, "", 0, false);

                if (resultsRunScript.IsSuccess)
                {
                    _scriptResponse = resultsRunScript.Data;

                    if (scriptType == 1)
                    {
                        btnExecuteScript.Enabled = false;
                        btnProcessScriptResults.Enabled = true;
                    }
                    else
                    {
                        btnExecuteDTCs.Enabled = false;
                        btnProcessDTCsResults.Enabled = true;
                    }
                }
                else
                {
                    // On failure the buttons are left as they were, so execute can be tried again.
                    log($"Script execution failed.", false);
                }
            }
            catch (Exception err)
            {
                handleException(err);
            }

            setScriptsCanInteract(true);
        }

        private async void btnProcessScriptResults_Click(object sender, EventArgs e)
        {
            await processScript(1);
        }


        private async void btnProcessDTCsResults_Click(object sender, EventArgs e)
        {
            await processScript(2);
        }

        /// <summary>
        /// Sends the stored _scriptResponse to the service, together with the customer id and API
        /// key from settings, the VIN text and the device serial. The returned status then sets the
        /// buttons. Rejected resets the whole page; FailedIntrusive returns the group to its
        /// execute step with the same _script; any other status leaves the buttons unchanged.
        /// </summary>
        private async Task processScript(int scriptType)
        {
            setScriptsCanInteract(false);

            try
            {
                txtOutput.Clear();

                if (string.IsNullOrWhiteSpace(txtVin.Text))
                {
                    log("The VIN can't be empty, please enter a valid VIN", false);
                    return;
                }

                // The credentials come from application settings, not from the device.
                var idCustomer = Settings.Default.IdCustomer;
                var apiKey = Settings.Default.APIKey;
                var vin = txtVin.Text;

                var resultStatus = await processResultsFromService(idCustomer, apiKey, vin, await readDeviceSerialNumber(), _scriptResponse);

                switch (resultStatus)
                {
                    // The status arrives as an int and is compared with ENScript.Results values
                    // cast to int.
                    case (int)Helpers.ENScript.Results.Rejected:
                        resetScriptsPage();
                        break;

                    case (int)Helpers.ENScript.Results.FailedIntrusive:
                        if (scriptType == 1)
                        {
                            btnExecuteScript.Enabled = true;
                            btnProcessScriptResults.Enabled = false;
                        }
                        else
                        {
                            btnExecuteDTCs.Enabled = true;
                            btnProcessDTCsResults.Enabled = false;
                        }
                        break;
                }
            }
            catch (Exception err)
            {
                Msg.ShowMessage("Unable to process script results due to error: " + err.Message);
            }
            finally
            {
                setScriptsCanInteract(true);
            }
        }

        /// <summary>
        /// Fetches the last DTC results for this VIN and device serial and shows them in a modal
        /// dialog; a null result shows nothing. The using block disposes the dialog after
        /// ShowDialog returns, because a form closed from ShowDialog is not disposed automatically.
        /// </summary>
        private async void btnViewDTCsResults_Click(object sender, EventArgs e)
        {
            setScriptsCanInteract(false);

            try
            {
                txtOutput.Clear();

                if (string.IsNullOrWhiteSpace(txtVin.Text))
                {
                    log("The VIN can't be empty, please enter a valid VIN", false);
                    return;
                }

                var idCustomer = Settings.Default.IdCustomer;
                var apiKey = Settings.Default.APIKey;
                var vin = txtVin.Text;

                // The serial is read from the device before the service call is made.
                var jsonResults = await retrieveLastDTCResults(idCustomer, apiKey, vin, await readDeviceSerialNumber());

                if (jsonResults != null)
                {
                    using (var frm = new frmDTCResults(jsonResults))
                    {
                        frm.ShowDialog();
                    }
                }
            }
            catch (Exception err)
            {
                Msg.ShowMessage("Unable to download last DTC results due to error: " + err.Message);
            }
            finally
            {
                setScriptsCanInteract(true);
            }
        }

        /// <summary>
        /// Asks the service to reset script execution when the device returns a key. The buttons
        /// are reset even when no key was returned.
        /// </summary>
        private async void btnResetScriptExecution_Click(object sender, EventArgs e)
        {
            setScriptsCanInteract(false);

            try
            {
                txtOutput.Clear();

                if (string.IsNullOrWhiteSpace(txtVin.Text))
                {
                    log("The VIN can't be empty, please enter a valid VIN", false);
                    return;
                }

                var authenticationKey = await retrieveBase64EncodedAuthenticationKeyFromZENTAZO();

                if (!string.IsNullOrEmpty(authenticationKey))
                {
                    await resetScriptExecutionWithService(authenticationKey, await readDeviceSerialNumber());
                }

                // Runs whether or not the service call was made, leaving both groups at their
                // request step.
                resetScriptsPage();
            }
            catch (Exception err)
            {
                Msg.ShowMessage("Unable to reset any script execution due to error: " + err.Message);
            }
            finally
            {
                setScriptsCanInteract(true);
            }
        }

        /// <summary>
        /// Asks _scan for the device info using the current connection string, so _scan must
        /// already exist. A null info or a null serial yields an empty string.
        /// </summary>
        private async Task<string> readDeviceSerialNumber()
        {
            var connectionString = getConnectionString();
            var toolInfo = await _scan.GetToolInfo(connectionString, true);

            return toolInfo?.SerialNumber ?? "";
        }

        /// <summary>
        /// Sets the start state of the script page: both request buttons and the DTC view button
        /// on, every execute and process button off.
        /// </summary>
        private void resetScriptsPage()
        {
            btnRequestScript.Enabled = true;
            btnExecuteScript.Enabled = false;
            btnProcessScriptResults.Enabled = false;

            btnRequestDTCs.Enabled = true;
            btnExecuteDTCs.Enabled = false;
            btnProcessDTCsResults.Enabled = false;
            btnViewDTCsResults.Enabled = true;
        }

        /// <summary>
        /// Turns off the whole identification group; requestScript calls this when a DTC script is
        /// fetched.
        /// </summary>
        private void disableScriptsIdent()
        {
            btnRequestScript.Enabled = false;
            btnExecuteScript.Enabled = false;
            btnProcessScriptResults.Enabled = false;
        }

        /// <summary>
        /// Turns off the whole DTC group, including its view button; requestScript calls this when
        /// an identification script is fetched.
        /// </summary>
        private void disableScriptsDTC()
        {
            btnRequestDTCs.Enabled = false;
            btnExecuteDTCs.Enabled = false;
            btnProcessDTCsResults.Enabled = false;
            btnViewDTCsResults.Enabled = false;
        }

        /// <summary>
        /// Toggles the containers rather than the buttons, so each button's own state survives a
        /// disable and enable cycle.
        /// </summary>
        private void setScriptsCanInteract(bool enabled)
        {
            grpIdent.Enabled = enabled;
            grpDTCs.Enabled = enabled;
            btnResetScriptExecution.Enabled = enabled;
        }

        #endregion

        /// <summary>
        /// Reads the one OBD2 PID chosen in cbOBD2Pids and prints each ECU's answer; nothing
        /// happens without a selected port. The selected item is a KeyValuePair whose Value is the
        /// hex text built by btnCheckAvailableOBD2PIDs_Click, and ByteConversions.ToByte turns that
        /// text back into the PID byte.
        /// </summary>
        async void btnReadObd2Pids_Click(object sender, EventArgs e)
        {
            int baseIndex = 1;
            try
            {
                var deviceCommander = this.deviceCommander;

                txtOutput.Clear();
                txtOBDPIDoutput.Clear();

                if (cboComPorts.SelectedItem != null)
                {
                    byte pidSelected = ByteConversions.ToByte(((KeyValuePair<Byte, String>)cbOBD2Pids.SelectedItem).Value);
                    const byte DiagCommand = 0x46;
                    const byte DiagReadObdPid = 0x03;
                    const byte DiagReadObdPidProperty1 = 0x01;
                    var diagnosticsCommand = new List<byte> {
                                    DiagCommand,
                                    DiagReadObdPid,
                                    DiagReadObdPidProperty1,
                                    pidSelected
                                 };

                    var response = await deviceCommander.PerformCommand(diagnosticsCommand.ToArray(), C_READTIMEOUTMS, "", 0, false);
                    if (response.IsSuccess)
                    {
                        // Do regular data stuff
                        if (response.Data[0] == DevicesResponseCodeConstants.OBD2Commands_SuccessResponseCode && response.Data[1] >= 5)   // response length has to be 5 or more. Minimum returned data must contain a PID, an ECU and a value
                        {
                            int responseDataLength;
                            // The reply is a list of records starting at index 1: a length byte L,
                            // four ECU bytes, then L - 4 value bytes, with the next record
                            // starting L + 1 bytes later. Example: L = 6 at index 1 puts the ECU
                            // at 2..5, two value bytes at 6..7, and the next record at 8.
                            while (baseIndex < response.Data.Length)
                            {
                                responseDataLength = response.Data[baseIndex];
                                // The ECU id is read big-endian: bytes 00 00 01 02 give 0x102,
                                // which is printed in hex.
                                var ecu = response.Data[baseIndex + 1] * 0x1000000 + response.Data[baseIndex + 2] * 0x10000 + response.Data[baseIndex + 3] * 0x100 + response.Data[baseIndex + 4];
                                var responseData = ByteConversions.ToAggregate(response.Data.Skip(baseIndex + 5).Take(responseDataLength - 4));
                                txtOBDPIDoutput.AppendText("ECU: " + ecu.ToString("X") + " -> " + responseData + Environment.NewLine + Environment.NewLine);
                                baseIndex = (baseIndex + responseDataLength + 1);
                            }
                        }
                        else
                        {
                            log("PID not available" + Environment.NewLine, false);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                handleException(err);
            }
        }

        /// <summary>
        /// Discovers supported PIDs by reading PID 0x00, then reading each next range start (0x20,
        /// 0x40, 0x60, 0x80, 0xA0) only when the previous reply listed it. The PIDs found fill a
        /// sorted list without duplicates in the combo. When none are found, the combo and the read
        /// button are disabled.
        /// </summary>
        async void btnCheckAvailableOBD2PIDs_Click(object sender, EventArgs e)
        {
            try
            {
                var deviceCommander = this.deviceCommander;

                txtOutput.Clear();

                txtOBDPIDoutput.Clear();
                // The old binding is cleared first, because Items.Clear is not allowed while
                // DataSource is set.
                cbOBD2Pids.DataSource = null;
                cbOBD2Pids.DisplayMember = null;
                cbOBD2Pids.ValueMember = null;
                cbOBD2Pids.Items.Clear();

                var availablePidList = new List<byte>();

                const byte DiagCommand = 0x46;
                const byte DiagReadObdPid = 0x03;
                const byte DiagReadObdPidProperty1 = 0x01;
                // The query starts at PID 0x00, whose bitmap covers PIDs 0x01 to 0x20.
                byte pid = 0x00;
                var readOBDPID = new List<byte> {
                                DiagCommand,
                                DiagReadObdPid,
                                DiagReadObdPidProperty1,
                                pid
                             };
                var response = await deviceCommander.PerformCommand(readOBDPID.ToArray(), C_READTIMEOUTMS, "", 0, false);

                if (response.IsSuccess)
                {
                    printObdPidData(pid, response.Data, availablePidList);
                }

                // Each nested query needs the previous bitmap to report the next range's PID,
                // which is the last bit of that bitmap. For PID 0x00, bit 0 of the fourth byte
                // maps to 0x00 + 32 = 0x20.
                if (availablePidList.Contains(0x20))
                {
                    pid = 0x20;
                    // Only the PID byte changes between requests; the other three bytes are
                    // reused.
                    readOBDPID[3] = pid;
                    response = await deviceCommander.PerformCommand(readOBDPID.ToArray(), C_READTIMEOUTMS, "", 0, false);

                    if (response.IsSuccess)
                    {
                        printObdPidData(pid, response.Data, availablePidList);
                    }
                    if (availablePidList.Contains(0x40))
                    {
                        pid = 0x40;
                        readOBDPID[3] = pid;
                        response = await deviceCommander.PerformCommand(readOBDPID.ToArray(), C_READTIMEOUTMS, "", 0, false);
                        if (response.IsSuccess)
                        {
                            printObdPidData(pid, response.Data, availablePidList);
                        }
                        if (availablePidList.Contains(0x60))
                        {
                            pid = 0x60;
                            readOBDPID[3] = pid;
                            response = await deviceCommander.PerformCommand(readOBDPID.ToArray(), C_READTIMEOUTMS, "", 0, false);

                            if (response.IsSuccess)
                            {
                                printObdPidData(pid, response.Data, availablePidList);
                            }
                            if (availablePidList.Contains(0x80))
                            {
                                pid = 0x80;
                                readOBDPID[3] = pid;
                                response = await deviceCommander.PerformCommand(readOBDPID.ToArray(), C_READTIMEOUTMS, "", 0, false);
                                if (response.IsSuccess)
                                {
                                    printObdPidData(pid, response.Data, availablePidList);
                                }
                                if (availablePidList.Contains(0xA0))
                                {
                                    pid = 0xA0;
                                    readOBDPID[3] = pid;
                                    response = await deviceCommander.PerformCommand(readOBDPID.ToArray(), C_READTIMEOUTMS, "", 0, false);
                                    if (response.IsSuccess)
                                    {
                                        printObdPidData(pid, response.Data, availablePidList);
                                    }
                                }
                            }
                        }
                    }
                }

                // The read controls are enabled only when at least one PID was found.
                if (availablePidList.Count > 0)
                {
                    Dictionary<byte, string> dictDataSource = new Dictionary<byte, string>();
                    // The list can hold repeats across replies or ECUs, so the dictionary keeps
                    // one entry per PID, in ascending order.
                    foreach (byte availablePidKey in availablePidList.OrderBy(p => p))
                    {
                        if (!dictDataSource.ContainsKey(availablePidKey))
                        {
                            var displayPid = ByteConversions.ToHex(availablePidKey);
                            dictDataSource.Add(availablePidKey, displayPid);
                        }
                    }
                    // Binding a BindingSource over the dictionary makes each combo item a
                    // KeyValuePair, which btnReadObd2Pids_Click relies on. Both display and value
                    // use the hex text.
                    cbOBD2Pids.DataSource = new BindingSource(dictDataSource, null);
                    cbOBD2Pids.DisplayMember = "Value";
                    cbOBD2Pids.ValueMember = "Value";
                    cbOBD2Pids.Enabled = true;
                    btnReadObd2Pids.Enabled = true;
                }
                else
                {
                    cbOBD2Pids.Enabled = false;
                    btnReadObd2Pids.Enabled = false;
                }
            }
            catch (Exception err)
            {
                handleException(err);
            }
        }

        /// <summary>
        /// Parses a supported-PIDs reply. For each ECU record it prints the ECU id and the four
        /// bitmap bytes, then adds one PID per set bit to availablePidList. Unless the reply has
        /// the success status and data[1] is at least 10, nothing is printed or added.
        /// </summary>
        private void printObdPidData(byte pid, byte[] data, List<byte> availablePidList)
        {
            int baseIndex = 1;
            int responseDataLength;

            if (data[0] == DevicesResponseCodeConstants.OBD2Commands_SuccessResponseCode && data[1] >= 10)
            {
                while (baseIndex < data.Length)
                {
                    responseDataLength = data[baseIndex];
                    // A record is parsed only when 11 bytes are available from its length byte,
                    // which covers the bitmap at offsets 7 to 10. Shorter records are skipped but
                    // still advance baseIndex by their length.
                    if ((data.Length) >= (baseIndex + 11))
                    {
                        var ecu = data[baseIndex + 1] * 0x1000000 + data[baseIndex + 2] * 0x10000 + data[baseIndex + 3] * 0x100 + data[baseIndex + 4];
                        var pidByte1 = data[baseIndex + 7];
                        var pidByte2 = data[baseIndex + 8];
                        var pidByte3 = data[baseIndex + 9];
                        var pidByte4 = data[baseIndex + 10];
                        var responseData = ByteConversions.ToAggregate(data.Skip(baseIndex + 7).Take(4));
                        txtOBDPIDoutput.AppendText("ECU: " + ecu.ToString("X") + "  -  PID " + ByteConversions.ToHex(pid) + " -> " + responseData + Environment.NewLine + Environment.NewLine);
                        const int BASE_INDEX = 8;
                        int bitIndex;
                        // Bit 7 of the first byte is the lowest PID in the range. Example for pid
                        // 0x00: bit 7 gives 0 + 8 - 7 = 0x01 and bit 0 gives 0x08, and in the
                        // second byte bit 7 gives 16 - 7 = 0x09.
                        for (bitIndex = 7; bitIndex >= 0; bitIndex--)
                        {

                            // Math.Pow yields 128 down to 1 as bitIndex goes from 7 to 0.
                            byte bitMask = Convert.ToByte(Math.Pow(2, bitIndex));
                            if ((pidByte1 & bitMask) == bitMask)
                            {
                                byte pidBit = Convert.ToByte(pid + BASE_INDEX - bitIndex);
                                txtOBDPIDoutput.AppendText("PID " + ByteConversions.ToHex(pidBit) + Environment.NewLine);
                                availablePidList.Add(pidBit);
                            }
                        }
                        for (bitIndex = 7; bitIndex >= 0; bitIndex--)
                        {
                            byte bitMask = Convert.ToByte(Math.Pow(2, bitIndex));
                            if ((pidByte2 & bitMask) == bitMask)
                            {
                                byte pidBit = Convert.ToByte(pid + (BASE_INDEX * 2) - bitIndex);
                                txtOBDPIDoutput.AppendText("PID " + ByteConversions.ToHex(pidBit) + Environment.NewLine);
                                availablePidList.Add(pidBit);
                            }
                        }
                        for (bitIndex = 7; bitIndex >= 0; bitIndex--)
                        {
                            byte bitMask = Convert.ToByte(Math.Pow(2, bitIndex));
                            if ((pidByte3 & bitMask) == bitMask)
                            {
                                byte pidBit = Convert.ToByte(pid + (BASE_INDEX * 3) - bitIndex);
                                txtOBDPIDoutput.AppendText("PID " + ByteConversions.ToHex(pidBit) + Environment.NewLine);
                                availablePidList.Add(pidBit);
                            }
                        }
                        for (bitIndex = 7; bitIndex >= 0; bitIndex--)
                        {
                            byte bitMask = Convert.ToByte(Math.Pow(2, bitIndex));
                            if ((pidByte4 & bitMask) == bitMask)
                            {
                                // The largest value reached is 0xA0 + 32 = 0xC0, inside byte
                                // range, so Convert.ToByte does not overflow for the ranges
                                // queried.
                                byte pidBit = Convert.ToByte(pid + (BASE_INDEX * 4) - bitIndex);
                                txtOBDPIDoutput.AppendText("PID " + ByteConversions.ToHex(pidBit) + Environment.NewLine);
                                availablePidList.Add(pidBit);
                            }
                        }
                    }
                    // Advances by the record's length byte plus one for the length byte itself.
                    baseIndex = baseIndex + responseDataLength + 1;
                }
                txtOBDPIDoutput.AppendText(Environment.NewLine);
            }
        }

        /// <summary>
        /// Designer components are disposed only on an explicit dispose; the base Form then
        /// disposes itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
