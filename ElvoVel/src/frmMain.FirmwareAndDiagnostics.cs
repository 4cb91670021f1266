/*
 * Runs firmware updates, partition swaps and a set of diagnostic commands for a connected device
 * from the main form. A firmware flash asks the device for an authentication key and trades it
 * with a web service for an unlock key. It then gets the firmware as one image (a local file or a
 * download) or as successive downloaded chunks, and writes it between OpenProgramming and
 * CloseProgramming calls on deviceCommander. The shared _firmware field holds whatever image or
 * chunk was loaded last, and header and block extraction read from it, so each load must finish
 * before extraction. Diagnostic handlers send short command byte arrays through
 * deviceCommander.PerformCommand, decode the returned Data bytes into text in txtOutput, and route
 * exceptions through handleException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElvoVel.Communications;
using ElvoVel.Communications.DataRetrievers;
using ElvoVel.Communications.DeviceCommands;
using ElvoVel.Communications.DeviceCommands.Commands;
using ElvoVel.Communications.Firmware;
using ElvoVel.Communications.Helpers.DataAccess;
using ElvoVel.Communications.DTOs;
using ElvoVel.Helpers;
using System.Net;
using System.IO;
using ElvoVel.Properties;

namespace ElvoVel
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Flashes one whole firmware image. The order is fixed: get the device's authentication
        /// key, trade it for an unlock key, load the image into _firmware, then open programming
        /// with the unlock key, write the blocks and close with the header. Nothing is sent to the
        /// device for programming until an image is loaded, so a cancelled file dialog leaves the
        /// device untouched.
        /// </summary>
        private async Task FlashFirmwareWithOneFile()
        {
            // The device supplies the key from the stored customer id and API key; an empty array
            // skips everything below without any log line or message.
            var authenticationKey = await deviceCommander.RequestFirmwareServiceAuthenticationKeyFromZENTAZO(Settings.IdCustomer, Settings.APIKey);

            if (authenticationKey.Any())
            {
                // The web service takes the key as Base64 text, and this same encoded string is
                // reused below as the credential for the firmware download.
                var encodedAuthenticationKey = Convert.ToBase64String(authenticationKey);

                var unlockCodeResult = await FirmwareRetriever.GenerateFirmwareUnlockKey(ConfigHelper.GetURL(), encodedAuthenticationKey);
                if (unlockCodeResult.Success)
                {
                    // The service's data field is URL-encoded Base64, so it is decoded in two
                    // steps; Convert.FromBase64String throws a FormatException if the decoded text
                    // is not valid Base64.
                    var encodedUnlockKey = WebUtility.UrlDecode(unlockCodeResult.Response.data);
                    byte[] unlockKey = Convert.FromBase64String(encodedUnlockKey);

                    log("Unlock Key Generated: " + ByteConversions.ToAggregate(unlockKey, radHex.Checked), true);

                    log("Retrieving Firmware", true);
                    // Only the local path can set this to false; both cloud paths either fill
                    // _firmware or throw.
                    bool continueFlash = true;
                        if (optLoadLocal.Checked)
                        {
                            // Returns false when the user cancels the file dialog, which stops the
                            // flash before programming is opened.
                            continueFlash = loadFirmwareLocal();
                        }
                        else
                        {
                            using (HttpClient client = new HttpClient())
                            {
                                client.BaseAddress = new Uri(ConfigHelper.GetURL());
                                if (optLatestFirmware.Checked)
                                {
                                    // The key is posted as the form body "=value" with an empty
                                    // field name. URL-encoding it first keeps Base64 characters
                                    // such as + and / from being changed by form decoding.
                                    var value = System.Web.HttpUtility.UrlEncode(encodedAuthenticationKey, UTF8Encoding.UTF8);
                                    var content = new StringContent("=" + value, UTF8Encoding.UTF8, "application/x-www-form-urlencoded"); //URL Encoded          
                                                                                                                                         // HTTP POST
                                    HttpResponseMessage response = await client.PostAsync("v1/NC1701Firmware/DownloadFirmware", content);
                                    // A non-success status throws HttpRequestException here,
                                    // ending the method before _firmware is replaced or anything
                                    // is written to the device.
                                    response.EnsureSuccessStatusCode();

                                    // The body is deserialized as byte[] by the default media type
                                    // formatters and copied into the shared list that header and
                                    // block extraction read.
                                    var bin = await response.Content.ReadAsAsync<byte[]>();
                                    _firmware = bin.ToList<byte>();
                                }
                                else
                                {
                                    FirmwareSpecificRequest request = new FirmwareSpecificRequest();
                                    // SelectedValue must be a string firmware key; the cast throws
                                    // for any other type.
                                    request.firmwareKey = (string)cboFirmwares.SelectedValue;
                                    request.key = encodedAuthenticationKey;

                                    var formatter = new JsonMediaTypeFormatter();

                                    // Unlike the latest-firmware request, this one is JSON and
                                    // carries both the chosen firmware key and the Base64
                                    // authentication key.
                                    var content = new ObjectContent<FirmwareSpecificRequest>(request, formatter);

                                    HttpResponseMessage response = await client.PostAsync("v1/NC1701Firmware/DownloadFirmwareSpecific", content);
                                    response.EnsureSuccessStatusCode();

                                    var bin = await response.Content.ReadAsAsync<byte[]>();
                                    _firmware = bin.ToList<byte>();
                                }
                            }
                        }

                        if (continueFlash)
                        {
                            log("Firmware Loaded", true);
                            // The header tells how many blocks the image declares and is kept for
                            // the CloseProgramming call.
                            FirmwareHeader header = Firmware.ExtractHeader(_firmware);
                            log($"Header Extracted: Record Count {header.TotalBlocks}", true);

                            // The unlock key, not the authentication key, opens the device for
                            // writing; a failed open shows the device's error message and writes
                            // nothing.
                            DeviceCommandResponse openResp = await deviceCommander.OpenProgramming(unlockKey);
                            if (openResp.Success)
                            {
                                log("Programming Open", true);
                                List<byte[]> blocks = Firmware.ExtractDataBlocks(_firmware, header);
                                log($"Firmware Has: {header.TotalBlocks} blocks", true);
                                // Both counts are logged so that a difference between the header's
                                // TotalBlocks and the extracted list shows in the firmware output.
                                log($"We are about to write: {blocks.Count} blocks", true);

                                await deviceCommander.FlashBlocks(blocks);

                                // CloseProgramming gets the same header used for extraction, and
                                // the update is reported complete only after it succeeds.
                                DeviceCommandResponse closeResponse = await deviceCommander.CloseProgramming(header);
                                if (closeResponse.Success)
                                {
                                    log("Programming Closed", true);

                                    // The log tells the user to swap partitions, which
                                    // btnSwap_Click does as a separate step.
                                    log("Update Complete, Partition Needs Swapping", true);
                                }
                                else
                                {
                                    Msg.ShowMessage(closeResponse.ErrorMessage);
                                }
                            }
                            else
                            {
                                Msg.ShowMessage(openResp.ErrorMessage);
                            }
                        }
                   }
                else
                {
                    // A failed unlock-key request surfaces as an exception carrying the service's
                    // user-facing message, for the caller to display.
                    throw new Exception(unlockCodeResult.UserErrorMessage);
                }
            }
        }

        /// <summary>
        /// Flashes firmware downloaded in chunks of cboFirmwareBlocks.Value blocks. Unlike the
        /// single-image path, programming is opened before any download. Each chunk is then fetched
        /// into _firmware, split into blocks and written, and the header of the last chunk closes
        /// programming. Each chunk carries its own header, and its TotalBlocks decides when the
        /// loop ends.
        /// </summary>
        private async Task FlashFirmwareWithManyFiles()
        {
            var authenticationKey = await deviceCommander.RequestFirmwareServiceAuthenticationKeyFromZENTAZO(Settings.IdCustomer,
                                                                                                             Settings.APIKey);

            if (authenticationKey.Any())
            {
                var encodedAuthenticationKey = Convert.ToBase64String(authenticationKey);

                var unlockCodeResult = await FirmwareRetriever.GenerateFirmwareUnlockKey(ConfigHelper.GetURL(), encodedAuthenticationKey);
                if (unlockCodeResult.Success)
                {
                    var encodedUnlockKey = WebUtility.UrlDecode(unlockCodeResult.Response.data);
                    byte[] unlockKey = Convert.FromBase64String(encodedUnlockKey);

                    log("Unlock Key Generated: " + ByteConversions.ToAggregate(unlockKey, radHex.Checked), true);

                    log("Retrieving Firmware Block", true);

                    DeviceCommandResponse openResp = await deviceCommander.OpenProgramming(unlockKey);
                    if (openResp.Success)
                    {
                        log("Programming Open", true);
                        log("", true);

                        // Block numbering starts at 1, so one request covers fromBlock through
                        // fromBlock + blockChunks - 1.
                        int fromBlock = 1;
                        // blockChunks must be at least 1; with 0, fromBlock never advances and the
                        // same request repeats.
                        int blockChunks = Convert.ToInt32(cboFirmwareBlocks.Value);
                        FirmwareHeader header;
                        // A do loop fetches one chunk before TotalBlocks is known. Example: with
                        // 25 total blocks and chunks of 10, it requests 1-10, 11-20 and 21-30;
                        // after the third pass fromBlock is 31, which is above 25, so the loop
                        // ends.
                        do
                        {
                            // Replaces _firmware with this chunk. Any download error is rethrown,
                            // which leaves the loop and skips CloseProgramming.
                            await downloadFirmwareBlockFromCloud(encodedAuthenticationKey, fromBlock, blockChunks);

                            log(string.Format("Firmware Block Requested {0}-{1}", fromBlock, fromBlock + blockChunks - 1), true);

                            header = Firmware.ExtractHeader(_firmware);
                            log(string.Format("Header Extracted: Total Blocks {0}", header.TotalBlocks), true);

                            List<byte[]> blocks = Firmware.ExtractDataBlocks(_firmware, header);
                            // TransmittedBlocks is the chunk header's own block count, logged
                            // beside the extracted count for comparison.
                            log(string.Format("Should have received: {0} blocks", header.TransmittedBlocks), true);
                            log($"We're about to write: {blocks.Count} blocks", true);

                            await deviceCommander.FlashBlocks(blocks);
                            log($"Done Writing {blocks.Count} blocks", true);

                            log("", true);

                            fromBlock += blockChunks;

                        } while (fromBlock <= header.TotalBlocks);

                        // header holds the last chunk's header, the same one the loop condition
                        // tested.
                        DeviceCommandResponse closeResponse = await deviceCommander.CloseProgramming(header);
                        if (closeResponse.Success)
                        {
                            log("Programming Closed", true);

                            log("Update Complete, Partition Needs Swapping", true);
                        }
                        else
                        {
                            Msg.ShowMessage(closeResponse.ErrorMessage);
                        }
                    }
                    else
                    {
                        Msg.ShowMessage(openResp.ErrorMessage);
                    }

                }
                else
                {
                    throw new Exception(unlockCodeResult.UserErrorMessage);
                }
            }
        }

        /// <summary>
        /// Fetches blocks firstChunk through firstChunk + numChunks - 1 with a JSON request and
        /// stores the returned bytes in _firmware, replacing what was there. Errors are logged to
        /// txtOutput only and then rethrown, so the caller's loop stops.
        /// </summary>
        private async Task downloadFirmwareBlockFromCloud(string key, int firstChunk, int numChunks)
        {
            using (HttpClient client = new HttpClient())
            {
                client.BaseAddress = new Uri(ConfigHelper.GetURL());

                FirmwareBlockRequest request = new FirmwareBlockRequest
                {
                    key = key,
                    firstChunk = firstChunk,
                    numChunks = numChunks
                };

                // firmwareKey is set only when a specific version is chosen; for the latest
                // firmware it is left unset.
                if (optLatestFirmware.Checked == false)
                {
                    request.firmwareKey = (string)cboFirmwares.SelectedValue;
                }

                var formatter = new JsonMediaTypeFormatter();
                var content = new ObjectContent<FirmwareBlockRequest>(request, formatter);
                try
                {
                    HttpResponseMessage response = await client.PostAsync("v1/NC1701Firmware/DownloadFirmwareBlock", content);
                    // The server's error body is logged before the status throws.
                    if (!response.IsSuccessStatusCode) log(await response.Content.ReadAsStringAsync(), false);
                    response.EnsureSuccessStatusCode();

                    var bin = await response.Content.ReadAsAsync<byte[]>();
                    _firmware = bin.ToList<byte>();
                }
                catch (WebException ex)
                {

                    // A protocol error carries the server's response, and its body is logged in
                    // place of the exception text.
                    if (ex.Status == WebExceptionStatus.ProtocolError)
                    {
                        using (Stream stream = ex.Response.GetResponseStream())
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            log(reader.ReadToEnd(), false);
                        }
                    }
                    else
                    {
                        log(ex.ToString(), false);
                    }

                    // Rethrown after logging so that FlashFirmwareWithManyFiles stops instead of
                    // flashing the previous contents of _firmware.
                    throw ex;
                }
                catch (Exception ex)
                {
                    log(ex.ToString(), false);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns true only when a file was chosen, and only then replaces _firmware with the
        /// file's whole contents; a cancel leaves the previous image in place.
        /// </summary>
        private bool loadFirmwareLocal()
        {
            string fileName = selectLocalFirmwareFile();
            if (!string.IsNullOrEmpty(fileName))
            {
                _firmware = File.ReadAllBytes(fileName).ToList();
            }

            return !string.IsNullOrEmpty(fileName);
        }

        /// <summary>
        /// Returns the chosen .ncf path, or an empty string when the dialog is not confirmed with
        /// OK.
        /// </summary>
        private string selectLocalFirmwareFile()
        {
            string fileName = string.Empty;

            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                Filter = "NCF file|*.ncf"
            };

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                fileName = openFileDialog.FileName;
            }

            return fileName;
        }

        /// <summary>
        /// Reads a .bin config file chosen by the user and returns null when the dialog is
        /// cancelled, so callers must check for null.
        /// </summary>
        private byte[] loadConfigFile()
        {
            var fileName = string.Empty;

            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                Filter = "Config File|*.bin"
            };

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                fileName = openFileDialog.FileName;
                if (!string.IsNullOrEmpty(fileName))
                {
                    return File.ReadAllBytes(fileName);
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the active partition, passes it to SwapPartition, then reads tool info again so
        /// the log shows the partition the device reports afterwards.
        /// </summary>
        private async void btnSwap_Click(object sender, EventArgs e)
        {
            try
            {
                var toolInfo = await _scan.GetToolInfo(getConnectionString(), true);

                log("", false);
                log("", false);
                log("Swapping Partition from: " + toolInfo.ActivePartition.ToString(), false);

                var swapResponse = await deviceCommander.SwapPartition(toolInfo.ActivePartition);
                if (swapResponse.Success)
                {
                    // This second read takes the new active partition from the device rather than
                    // inferring it.
                    toolInfo = await _scan.GetToolInfo(getConnectionString(), true);

                    log("", false);
                    log("***********", false);
                    log("Partition Swapped: " + toolInfo.ActivePartition.ToString(), false);
                }
                else
                {
                    Msg.ShowMessage(swapResponse.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                handleException(ex);
            }
        }

        /// <summary>
        /// Shows the exception's message and adds a hint for a write timeout. The match is exact
        /// and case-insensitive on the whole message, and on a match the COM port is closed through
        /// _scan first. Example with hasBle true: "TimeOut Writing Data - please ensure a valid COM
        /// port or BLE device is selected."
        /// </summary>
        private void handleException(Exception ex)
        {
            string exceptionMessage = ex.Message;
            if (string.Compare(ex.Message, "TimeOut Writing Data", StringComparison.OrdinalIgnoreCase) == 0 )
            {
                _scan.CloseComPort();

                exceptionMessage += string.Format(" - please ensure a valid COM port {0}is selected.", hasBle ? "or BLE device " : string.Empty);
            }

            Msg.ShowMessage(exceptionMessage);
        }

        /// <summary>
        /// Appends one line to txtOutput and, when includeInFirmwareOutput is true, to
        /// txtFirmwareOutput too; the text boxes are changed inside RunOnUI. A message that already
        /// ends in a newline gets a second one, which leaves a blank line.
        /// </summary>
        private void log(string message, bool includeInFirmwareOutput = false)
        {
            message = message + Environment.NewLine;
            RunOnUI(delegate ()
            {
                txtOutput.AppendText(message);
                if (includeInFirmwareOutput) txtFirmwareOutput.AppendText(message);
            });
        }

        /// <summary>
        /// Writes only to txtSimulationOutput, and any exception from AppendText is discarded, so
        /// logging here never interrupts the caller.
        /// </summary>
        private void simpleLog(string message, bool addNewLine = true)
        {
            if (addNewLine) message = message + Environment.NewLine;
            RunOnUI(delegate ()
            {
                try
                {
                    txtSimulationOutput.AppendText(message);
                }
                catch (Exception)
                {
                }
            });
        }

        private void optLoadLocal_CheckedChanged(object sender, EventArgs e)
        {
            toggleCheck();
        }

        private void optLoadCloud_CheckedChanged(object sender, EventArgs e)
        {
            toggleCheck();
        }

        /// <summary>
        /// Keeps the two source options opposite each other and ties the mode to the source.
        /// Chunked flashing always downloads, so choosing a local file forces optFirmware_One and
        /// disables optFirmware_Many. Both source radio handlers call this.
        /// </summary>
        private void toggleCheck()
        {
            optLoadCloud.Checked = !optLoadLocal.Checked;
            optFirmware_Many.Enabled = optLoadCloud.Checked;
            if (optLoadLocal.Checked) { optFirmware_One.Checked = true; }
        }

        private async void btnSettings_Click(object sender, EventArgs e)
        {
            await ShowSettings();
        }

        /// <summary>
        /// Settings are reloaded through RetrieveValues only when the dialog closes with OK; the
        /// using block disposes the form either way.
        /// </summary>
        private async Task ShowSettings()
        {
            using (frmSettings setfrm = new frmSettings())
            {
                var res = setfrm.ShowDialog();

                if (res == System.Windows.Forms.DialogResult.OK)
                {
                    await RetrieveValues();
                }
            }
        }

        private void optFirmware_One_CheckedChanged(object sender, EventArgs e)
        {
            pnlFirmwareBlocks.Visible = false;
        }

        private void optFirmware_Many_CheckedChanged(object sender, EventArgs e)
        {
            pnlFirmwareBlocks.Visible = true;
        }

        private void DisableFirmwareUI()
        {
            pnlFirmwareBlocks.Enabled = false;
            btnSwap.Enabled = false;
            btnLoadFirmwareFile.Enabled = false;
            optFirmware_Many.Enabled = false;
            optFirmware_One.Enabled = false;
            optLoadCloud.Enabled = false;
            optLoadLocal.Enabled = false;
        }

        /// <summary>
        /// optFirmware_Many is turned back on only when the cloud source is selected, the same rule
        /// toggleCheck applies.
        /// </summary>
        private void EnableFirmwareUI()
        {
            pnlFirmwareBlocks.Enabled = true;
            btnSwap.Enabled = true;
            btnLoadFirmwareFile.Enabled = true;
            optLoadCloud.Enabled = true;
            optLoadLocal.Enabled = true;
            optFirmware_One.Enabled = true;
            optFirmware_Many.Enabled = optLoadCloud.Checked;
        }

        private void pnlOptions_Paint(object sender, PaintEventArgs e)
        {

        }

        private async void btnAnalyzeObdPort_Click(object sender, EventArgs e)
        {
            try
            {
                txtOutput.Clear();
                var response = await AnalyzeObdPort();
                if (response.IsSuccess)
                {
                    //4 bytes: 1st is always 56, 2nd is status, 3rd and 4rth are the bit masking
                    int data = response.Data[2] << 8 | response.Data[3];
                    // The mask is Data[2] as the high byte and Data[3] as the low byte, and only
                    // the five tested bits print a line. Example: 0x00 and 0x1A give 0x001A, which
                    // lists CAN HS 6/14, CAN HS 3/8 and CAN LS 1/9.
                    txtOutput.AppendText("Availabe Buses:\r\n");
                    if ((data & 0x0002) == 0x0002) txtOutput.AppendText("\tCAN HS 6/14\r\n");
                    if ((data & 0x0004) == 0x0004) txtOutput.AppendText("\tCAN HS 3/11\r\n");
                    if ((data & 0x0008) == 0x0008) txtOutput.AppendText("\tCAN HS 3/8\r\n");
                    if ((data & 0x0010) == 0x0010) txtOutput.AppendText("\tCAN LS 1/9\r\n");
                    if ((data & 0x0020) == 0x0020) txtOutput.AppendText("\tCAN SW 1\r\n");

                }
            }
            catch (Exception ex)
            {
                handleException(ex);
            }
        }

        /// <summary>
        /// Both firmware-choice handlers read optSpecificFirmware.Checked, so the combo is enabled
        /// only for a specific version, whichever handler fires.
        /// </summary>
        private void optSpecificFirmware_CheckedChanged(object sender, EventArgs e)
        {
            cboFirmwares.Enabled = optSpecificFirmware.Checked;
        }

        private void optLatestFirmware_CheckedChanged(object sender, EventArgs e)
        {
            cboFirmwares.Enabled = optSpecificFirmware.Checked;
        }

        /// <summary>
        /// If the download fails, _FirmwareVersions keeps its previous value, and the control is
        /// repopulated in both cases.
        /// </summary>
        private async void btnRefreshFw_Click(object sender, EventArgs e)
        {
            try
            {
                _FirmwareVersions = await DataHelper.GetFirmwareVersions();
            }
            catch (Exception ex)
            {
                Msg.ShowMessage("We could not connect to Orbis Devices to download the information required for this App to work. Error: " + ex.Message);
            }

            populateFirmwareVersionControl();
        }

        /// <summary>
        /// The label is reset to "?" before the query, so it stays "?" when the command throws or
        /// does not succeed.
        /// </summary>
        private async void btnCheckIgnitionStatus_Click(object sender, EventArgs e)
        {
            txtOutput.Clear();
            lblStatus_Ignition.Text = "?";
            await processCheckIgnition();
        }

        private async Task processCheckIgnition()
        {
            try
            {
                var response = await readIgnitionStatus();
                // The text box and label are updated inside RunOnUI. Data[1] is the status byte
                // compared against ParamStatusConstants, and any other value shows UNKNOWN.
                RunOnUI(delegate ()
                {
                    if (response.IsSuccess)
                    {
                        //results are 2 bytes: first is response (193), 2nd one is the value 1,2,3 
                        //according to the API: Ignition Off = 1, Ignition On = 2, Ignition Undetermined = 4, Error 3
                        switch (response.Data[1])
                        {
                            case ParamStatusConstants.True:
                                txtOutput.AppendText("Ignition Status: ON\r\n");
                                lblStatus_Ignition.Text = "ON";
                                break;
                            case ParamStatusConstants.False:
                                txtOutput.AppendText("Ignition Status: OFF\r\n");
                                lblStatus_Ignition.Text = "OFF";
                                break;
                            case ParamStatusConstants.Undetermined:
                                txtOutput.AppendText("Ignition Status: Undetermined\r\n");
                                lblStatus_Ignition.Text = "UNDETERMINED";
                                break;
                            default:
                                txtOutput.AppendText("Ignition Status: Unknown\r\n");
                                lblStatus_Ignition.Text = "UNKNOWN";
                                break;
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                handleException(ex);
            }
        }

        private async void btnCheckVehicleInMotion_Click(object sender, EventArgs e)
        {
            txtOutput.Clear();
            lblStatus_VehicleSpeed.Text = "?";
            await processCheckMotion();
        }

        /// <summary>
        /// The sub-command asks whether the vehicle is not in motion, so True maps to STATIONARY
        /// and False to IN MOTION; the label starts at "?" as with ignition.
        /// </summary>
        private async Task processCheckMotion()
        {
            try
            {
                var response = await deviceCommander.PerformCommand(new byte[] { DevicesCommandConstants.ReadPID, DevicesCommandConstants.ReadPID_Sub_CheckVehicleNotInMotion },
                                                                    C_READTIMEOUTMS,
                                                                    string.Empty,
                                                                    DevicesResponseCodeConstants.ReadPID_SuccessResponseCode);
                RunOnUI(delegate ()
                {
                    if (response.IsSuccess)
                    {
                        switch (response.Data[1])
                        {
                            case ParamStatusConstants.True:
                                txtOutput.AppendText("Vehicle Speed Status: Stationary\r\n");
                                lblStatus_VehicleSpeed.Text = "STATIONARY";
                                break;
                            case ParamStatusConstants.False:
                                txtOutput.AppendText("Vehicle Speed Status: In Motion\r\n");
                                lblStatus_VehicleSpeed.Text = "IN MOTION";
                                break;
                            case ParamStatusConstants.Undetermined:
                                txtOutput.AppendText("Vehicle Speed Status: Undetermined\r\n");
                                lblStatus_VehicleSpeed.Text = "UNDETERMINED";
                                break;
                            default:
                                txtOutput.AppendText("Vehicle Speed Status: Unknown\r\n");
                                lblStatus_VehicleSpeed.Text = "UNKNOWN";
                                break;
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                handleException(ex);
            }
        }

        /// <summary>
        /// Both unit radio handlers save the same value taken from rbMile.Checked, and nothing is
        /// saved while _isLoading is true.
        /// </summary>
        private void rbKm_CheckedChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                if (rbMile.Checked)
                {
                    Properties.Settings.Default.DistanceInMiles = true;
                }
                else
                {
                    Properties.Settings.Default.DistanceInMiles = false;
                }

                Properties.Settings.Default.Save();
            }
        }

        private void rbMile_CheckedChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                if (rbMile.Checked)
                {
                    Properties.Settings.Default.DistanceInMiles = true;
                }
                else
                {
                    Properties.Settings.Default.DistanceInMiles = false;
                }

                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// After a Yes answer, sends the reset-to-default sub-command and clears the PID list on
        /// success. 0x00 is passed where other calls pass an expected success response code.
        /// </summary>
        private async void btnResetConfigFile_Click(object sender, EventArgs e)
        {
            var ans = Msg.AskYesNoQuestion("Are you sure you want to reset the Configuration File to the default one?");
            if (ans == DialogResult.Yes)
            {
                try
                {
                    var cmdr = deviceCommander;
                    txtOutput.Clear();

                    var bytes = new List<byte> { DevicesCommandConstants.DownloadConfigFile, DevicesCommandConstants.DownloadConfigFile_Sub_ResetToDefault };
                    var response = await cmdr.PerformCommand(bytes.ToArray(),
                                                            C_READTIMEOUTMS,
                                                            string.Empty,
                                                            0x00);
                    if (response.IsSuccess)
                    {
                        log(string.Format("Device Configuration File Reset to Default{0}{1}", Environment.NewLine, Environment.NewLine), false);
                        lvPidReadings.Items.Clear();
                    }	
                }
                catch (Exception ex)
                {
                    handleException(ex);
                }
            }

        }

        /// <summary>
        /// Reads present DTCs. Data[0] must equal the OBD2 success code, and Data[1] is the number
        /// of codes, each two bytes from index 2; a count of 0 logs "No DTCs available".
        /// </summary>
        private async void btnReadObd2Dtcs_Click(object sender, EventArgs e)
        {
            try
            {
                var cmdr = deviceCommander;
                txtOutput.Clear();

                var bytes = new List<byte> { DevicesCommandConstants.OBD2Commands, DevicesCommandConstants.OBD2Commands_Sub_ReadPresentDtcs };
                var response = await cmdr.PerformCommand(bytes.ToArray(),
                                                        C_READTIMEOUTMS,
                                                        string.Empty,
                                                        0x00);
                if (response.IsSuccess)
                {
                    if (response.Data[0] == DevicesResponseCodeConstants.OBD2Commands_SuccessResponseCode && response.Data[1] > 0)
                    {
                        log("DTCs found:" + Environment.NewLine, false);
                        log(ConvertArrayToDtc(response.Data[1], response.Data, 2), false);
                    }
                    else
                        log("No DTCs available" + Environment.NewLine, false);
                }
            }
            catch (Exception ex)
            {
                handleException(ex);
            }
        }

        /// <summary>
        /// Same request and response layout as btnReadObd2Dtcs_Click, with the pending-DTC
        /// sub-command.
        /// </summary>
        private async void btnReadObd2PendingDtcs_Click(object sender, EventArgs e)
        {
            try
            {
                var cmdr = deviceCommander;
                txtOutput.Clear();

                var bytes = new List<byte> { DevicesCommandConstants.OBD2Commands, DevicesCommandConstants.OBD2Commands_Sub_ReadPendingDtcs };
                var response = await cmdr.PerformCommand(bytes.ToArray(),
                                                        C_READTIMEOUTMS,
                                                        string.Empty,
                                                        0x00);
                if (response.IsSuccess)
                {
                    if (response.Data[0] == DevicesResponseCodeConstants.OBD2Commands_SuccessResponseCode && response.Data[1] > 0)
                    {
                        log("DTCs found:" + Environment.NewLine, false);
                        log(ConvertArrayToDtc(response.Data[1], response.Data, 2), false);
                    }
                    else
                        log("No DTCs available" + Environment.NewLine, false);
                }
            }
            catch (Exception ex)
            {
                handleException(ex);
            }
        }

        /// <summary>
        /// After a Yes answer the erase command is sent, but its response is not checked; only a
        /// thrown exception is reported.
        /// </summary>
        private async void btnEraseObd2Dtcs_Click(object sender, EventArgs e)
        {
            var ans = Msg.AskYesNoQuestion("Are you sure you want to Erase OBD2 Fault Codes?");
            if (ans == System.Windows.Forms.DialogResult.Yes)
            {
                try
                {
                    var cmdr = deviceCommander;
                    txtOutput.Clear();

                    var bytes = new List<byte> { DevicesCommandConstants.OBD2Commands, DevicesCommandConstants.OBD2Commands_Sub_EraseDtcs };
                    await cmdr.PerformCommand(bytes.ToArray(),
                                                            C_READTIMEOUTMS,
                                                            string.Empty,
                                                            0x00);
                }
                catch (Exception ex)
                {
                    handleException(ex);
                }
            }

        }

        /// <summary>
        /// Sends ReadPID with the ignition sub-command and returns the raw response for
        /// processCheckIgnition to decode.
        /// </summary>
        private async Task<DataResponse> readIgnitionStatus()
        {
            var cmdr = deviceCommander;
            var response = await cmdr.PerformCommand(new byte[] { DevicesCommandConstants.ReadPID, DevicesCommandConstants.ReadPID_Sub_CheckIgnitionStatus },
                                                 C_READTIMEOUTMS,
                                                 string.Empty,
                                                 DevicesResponseCodeConstants.ReadPID_SuccessResponseCode);
            return response;
        }

        /// <summary>
        /// The basic VIN scan uses the same ReadVIN command with a fixed timeout of 10000 instead
        /// of C_READTIMEOUTMS.
        /// </summary>
        private async Task<DataResponse> readVIN_Basic()
        {
            var cmdr = deviceCommander;
            var bytes = new List<byte> { DevicesCommandConstants.ReadVIN, DevicesCommandConstants.ReadVIN_BasicScan };
            var response = await cmdr.PerformCommand(bytes.ToArray(), //read VIN
                                                        10000,
                                                        string.Empty,
                                                        DevicesResponseCodeConstants.ReadVIN_SuccessResponseCode);
            return response;
        }

        private async Task<DataResponse> readVIN_Full()
        {
            var cmdr = deviceCommander;
            var bytes = new List<byte> { DevicesCommandConstants.ReadVIN, DevicesCommandConstants.ReadVIN_FullScan };
            var response = await cmdr.PerformCommand(bytes.ToArray(), //read VIN
                                                        15000, //needs more time as it depends if the vehicle replies to each of the 3 messages
                                                        string.Empty,
                                                        DevicesResponseCodeConstants.ReadVIN_SuccessResponseCode);
            return response;
        }

        /// <summary>
        /// Sends the one-byte port analysis command and expects response code 194;
        /// btnAnalyzeObdPort_Click decodes Data[2] and Data[3].
        /// </summary>
        private async Task<DataResponse> AnalyzeObdPort()
        {
            var cmdr = deviceCommander;
            var bytes = new List<byte> { DevicesCommandConstants.ObdPortAnalysis };
            var response = await cmdr.PerformCommand(bytes.ToArray(),
                                                        10000,
                                                        string.Empty,
                                                        194);
            return response;
        }

        /// <summary>
        /// Builds one line per DTC from big-endian byte pairs: pair i is Data[startIndex + 2i] and
        /// Data[startIndex + 2i + 1]. Example: with startIndex 2 and Data {x, 2, 0x03, 0x01, 0x41,
        /// 0x23} it returns "P0301 - ?" and "C0123 - ?". Data must hold numberOfDtcs full pairs or
        /// the indexing throws.
        /// </summary>
        private string ConvertArrayToDtc(int numberOfDtcs, byte[] Data, int startIndex)
        {
            string resp = "";
            int dtcCode;

            for (int i = 0; i < numberOfDtcs; i++)
            {
                dtcCode = (Data[startIndex + (i << 1)] * 256) + Data[startIndex + (i << 1) + 1];
                resp = resp + ToOBDFormat(dtcCode) + " - ?" + Environment.NewLine;
            }

            return resp;
        }

        /// <summary>
        /// Formats a 16-bit code as a letter plus four hex digits. The top two bits pick P, C, B or
        /// U, bits 0x3000 give the first digit (0 to 3), and the lower three nibbles give the rest.
        /// Example: 0x4123 has top bits 01, giving C, then digits 0, 1, 2 and 3, so the result is
        /// "C0123".
        /// </summary>
        private string ToOBDFormat(int Code)
        {
            byte byteA, byteB, byteC, byteD, byteE;
            string strHex = "";
            string strOBD = "";

            byteA = (byte)(Code & 0x0F);
            byteB = (byte)((Code & 0xF0) / 0x10);
            byteC = (byte)((Code & 0xF00) / 0x100);
            byteD = (byte)((Code & 0x3000) / 0x1000);
            byteE = (byte)((Code & 0xC000) / 0x4000);
            strHex = byteD.ToString("X") + byteC.ToString("X") + byteB.ToString("X") + byteA.ToString("X");


            switch (byteE)
            {
                case 0:
                    strOBD = "P";
                    break;
                case 1:
                    strOBD = "C";
                    break;
                case 2:
                    strOBD = "B";
                    break;
                case 3:
                    strOBD = "U";
                    break;
            }


            return strOBD + strHex;
        }
        /// <summary>
        /// Select All checks every item and Select None unchecks the checked ones; any other menu
        /// item name is ignored.
        /// </summary>
        private void mnuList_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            switch (e.ClickedItem.Name)
            {
                case "mnuSelectAll":
                    foreach (ListViewItem item in lvPidReadings.Items)
                    {
                        item.Checked = true;
                    }
                    break;
                case "mnuSelectNone":
                    foreach (ListViewItem item in lvPidReadings.CheckedItems)
                    {
                        item.Checked = false;
                    }
                    break;
            }
        }
        /// <summary>
        /// Sends GoToSleep followed by two bit masks built from the checkboxes. Example: both wake
        /// options give 0x03, and only the ignition-off precondition gives 0x02, so the bytes are
        /// the command, 0x03 and 0x02. On success the PID list is cleared.
        /// </summary>
        private async void btnGoToSleep_Click(object sender, EventArgs e)
        {
            try
            {
                var cmdr = deviceCommander;
                txtOutput.Clear();

                //1st param
                byte wakeUpEvents = 0;
                //Bit 0 being first cable change, bit 1 being CAN wakeup
                if (chWakeOnBattChange.Checked) wakeUpEvents += 0x01;
                if (chWakeOnCan.Checked) wakeUpEvents += 0x02;

                //2nd param
                byte preconditionEvents = 0;
                if (chkPreconditionNoCanActivity.Checked) preconditionEvents += 0x01;
                //Bit 0 = No CAN activity, Bit 1 = Ignition Off
                if (chkPreconditionIgnitionOff.Checked) preconditionEvents += 0x02;

                var bytes = new List<byte> { DevicesCommandConstants.GoToSleep, wakeUpEvents, preconditionEvents };
                var response = await cmdr.PerformCommand(bytes.ToArray(),
                                                    C_READTIMEOUTMS,
                                                    string.Empty,
                                                    0x00);
                if (response.IsSuccess)
                {
                    lvPidReadings.Items.Clear();
                }
            }
            catch (Exception ex)
            {
                handleException(ex);
            }

        }

        /// <summary>
        /// Sends ReadDeviceInformation and ignores the response; only a thrown exception is
        /// reported.
        /// </summary>
        private async void btnWakeUp_Click(object sender, EventArgs e)
        {
            try
            {
                var cmdr = deviceCommander;
                txtOutput.Clear();

                var bytes = new List<byte> { DevicesCommandConstants.ReadDeviceInformation };
                await cmdr.PerformCommand(bytes.ToArray(),
                                                        C_READTIMEOUTMS,
                                                        string.Empty,
                                                        0x00);
            }
            catch (Exception ex)
            {
                handleException(ex);
            }
        }

        /// <summary>
        /// Same request and response layout as btnReadObd2Dtcs_Click, with the historic-DTC
        /// sub-command.
        /// </summary>
        private async void btnReadObd2HistoricDtcs_Click(object sender, EventArgs e)
        {
            try
            {
                var cmdr = deviceCommander;
                txtOutput.Clear();

                var bytes = new List<byte> { DevicesCommandConstants.OBD2Commands, DevicesCommandConstants.OBD2Commands_Sub_ReadHistoricDtcs };
                var response = await cmdr.PerformCommand(bytes.ToArray(),
                                                        C_READTIMEOUTMS,
                                                        string.Empty,
                                                        0x00);
                if (response.IsSuccess)
                {
                    if (response.Data[0] == DevicesResponseCodeConstants.OBD2Commands_SuccessResponseCode && response.Data[1] > 0)
                    {
                        log("DTCs found:" + Environment.NewLine, false);
                        log(ConvertArrayToDtc(response.Data[1], response.Data, 2), false);
                    }
                    else
                        log("No DTCs available" + Environment.NewLine, false);
                }
            }
            catch (Exception ex)
            {
                handleException(ex);
            }
        }

        private void btnExportValues_Click(object sender, EventArgs e)
        {
            if (showSaveValuesDialog())
            {
                Msg.ShowMessage("Values were saved");
            }
        }

        /// <summary>
        /// Proposes "PIDs_&lt;VIN&gt;.xlsx", or "PIDs_NO_VIN.xlsx" when txtVin is empty, and writes
        /// lvPidReadings to the chosen file. Returns true only after a successful export. A cancel
        /// or an export error returns false, and the error message is shown here. The dialog is
        /// kept in the _saveDialog field.
        /// </summary>
        private bool showSaveValuesDialog()
        {
            _saveDialog = new SaveFileDialog
            {
                Filter = "Excel file (*.xlsx) | *.xlsx",
                FileName = "PIDs_" + (!string.IsNullOrEmpty(txtVin.Text) ? txtVin.Text : "NO_VIN") + ".xlsx"
            };

            if (_saveDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    ExportHelper.ListViewToExcel(lvPidReadings, _saveDialog.FileName, false, "PID Readings", txtVin.Text);

                    return true;
                }
                catch (Exception ex)
                {
                    Msg.ShowErrorMessage("Error during saving: " + ex.Message);
                    return false;
                }
            }
            return false;
        }

        private void rbPermanentConfig_CheckedChanged(object sender, EventArgs e)
        {
            CheckDemoStatus();
        }
    }
}
