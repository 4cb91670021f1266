/*
 * A Windows Forms window that connects to a diagnostic device over a serial port or BLE, reads its
 * tool information, gets a device-made authentication key to download a configuration file from a
 * web service, sends that file to the device as a header and a body, and lists the parameter ids
 * the device then reports. On start the constructor reads timeout and response-code settings, and
 * the Shown handler either asks for credentials or downloads the parameter descriptions and
 * firmware versions into dictionaries used later. Connecting builds the ZENTAZO instance in _scan,
 * and every later device command goes through the deviceCommander property, which wraps the
 * current _scan in a new DeviceCommander. Shared state includes _scan, _configData, _script,
 * _ParameterDescriptions, _FirmwareVersions and isConnected, so a connect must come before device
 * commands, a download before a transfer, and a successful RetrieveValues before GetAvailablePids.
 */
using ElvoVel.Bluetooth;
using ElvoVel.Bluetooth.BLE;
using ElvoVel.Communications;
using ElvoVel.Communications.DeviceCommands;
using ElvoVel.Communications.DeviceCommands.Commands;
using ElvoVel.Communications.DTOs;
using ElvoVel.Communications.Exceptions;
using ElvoVel.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Windows.Devices.Enumeration;

namespace ElvoVel
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// The constructor attaches frmMain_UpdateReading as the handler, so raising this event
        /// runs that method with the id and the formatted values.
        /// </summary>
        private event UpdateReadingHandler UpdateReading;
        /// <summary>
        /// The constructor attaches log, and the logger action given to each DeviceCommander raises
        /// this event with includeInFirmwareOutput false, so command messages reach log without the
        /// commander holding a reference to the form.
        /// </summary>
        private event LogHandler OnLog;

        /// <summary>
        /// Every read builds a new DeviceCommander that captures the current _scan and the Hex
        /// radio state. Methods copy it into a local so that one operation uses one instance
        /// throughout.
        /// </summary>
        private DeviceCommander deviceCommander
        {
            get
            {
                // getConnectionString is passed as a lambda, so its value is taken when the
                // commander calls it rather than now; radHex.Checked, in contrast, is read at this
                // moment and is fixed for the life of the returned commander.
                return new DeviceCommander(
                    _scan,
                    _readWriteTimeoutMs,
                    _showResponseCodes,
                    () => getConnectionString(),
                    loggerAction: (message) => { OnLog?.Invoke(message, false); }, radHex.Checked);
            }
        }

        /// <summary>
        /// Used as the fallback for _readWriteTimeoutMs and as the command timeout for segment
        /// spacing, the config header transfer and the available-parameter request.
        /// </summary>
        private const int C_READTIMEOUTMS = 8000;
        /// <summary>
        /// Index 0 of the subitem array built by createRow, which holds the parameter id.
        /// </summary>
        private const int C_COLUMN_PID = 0;
        /// <summary>
        /// Index 8 of the subitem array built by createRow, which holds the max timeout text.
        /// </summary>
        private const int C_COLUMN_TIMEOUT = 8;
        private const int C_LITTLEENDIANBYTEORDER = 0;
        private const int C_BIGENDIANBYTEORDER = 1;
        private const byte cmdRestore = 76;

        /// <summary>
        /// Set only in the constructor, from the app setting or the 8000 ms fallback, and passed to
        /// every DeviceCommander the property builds.
        /// </summary>
        private readonly int _readWriteTimeoutMs;
        /// <summary>
        /// Null until the first connect attempt; btnConnect_Click replaces it with a new instance
        /// around either a BLE or a classic communicator, and the deviceCommander property reads
        /// whatever it holds at that moment.
        /// </summary>
        private ZENTAZO _scan;
        /// <summary>
        /// Records the link type picked at connect time, so code after GetToolInfo can tell whether
        /// to send BLE-only commands such as segment spacing.
        /// </summary>
        private ComBleDevice.DeviceType currentDeviceConnectionType;
        /// <summary>
        /// This field has the same name as the Settings class, so Settings.X inside this class
        /// reads the shared Default instance through the field.
        /// </summary>
        private ElvoVel.Properties.Settings Settings = ElvoVel.Properties.Settings.Default;
        /// <summary>
        /// Null means no usable file: the authentication-key step clears it, a download with data
        /// sets it, and DisplayConfigFileStatus and btnTransferFile_Click both decide by checking
        /// it for null.
        /// </summary>
        private ConfigDetails _configData;
        /// <summary>
        /// Written by retrieveScriptFromService and processResultsFromService; null whenever the
        /// latest request gave no script.
        /// </summary>
        private byte[] _script;
        private byte[] _scriptResponse;
        /// <summary>
        /// Checked in cboComPorts_SelectedIndexChanged so selection changes made while filling the
        /// combo box are not written to settings.
        /// </summary>
        private bool _isLoading;
        private readonly bool _showResponseCodes;
        /// <summary>
        /// Filled by RetrieveValues; btnConnect_Click compares the device firmware against the last
        /// key, and the check is skipped while this is null or empty.
        /// </summary>
        private Dictionary<string, string> _FirmwareVersions;
        /// <summary>
        /// Keyed by parameter id and filled by RetrieveValues; GetAvailablePids looks each reported
        /// id up here to fill the row's description, unit and scaling columns.
        /// </summary>
        private Dictionary<int, DescriptionsResponse> _ParameterDescriptions;
        private SaveFileDialog _saveDialog;
        /// <summary>
        /// Changed only by toggleConnect; btnConnect_Click reads it to decide whether to build a
        /// new _scan.
        /// </summary>
        private bool isConnected;
        private bool _ReadingPIDs;
        private DeviceWatcher deviceWatcher;
        /// <summary>
        /// When true, toggleConnect starts and stops the device watcher and the connect prompt asks
        /// for a port or a BLE device.
        /// </summary>
        private bool hasBle;
        private bool _DoingT31;
        /// <summary>
        /// A BindingList raises change notifications, so a control bound to it follows added and
        /// removed devices.
        /// </summary>
        private readonly BindingList<ComBleDevice> comBleDeviceList = new BindingList<ComBleDevice>();
        private List<ComBleDevice> devicesGainedWhenConnected = new List<ComBleDevice>();
        private List<string> devicesLostWhenConnected = new List<string>();
        private IEnumerable<byte> _firmware = new List<byte>();
        private List<Control> _Disabled = new List<Control>();

        private IContainer components;
        private Button btnConnect;
        private Button btnDisconnect;
        private ComboBox cboComPorts;
        private Label label2;
        private Label label3;
        private RadioButton radHex;
        private RadioButton radDec;
        private Button btnClearOutput;
        private Button btnExit;
        private TextBox txtOutput;
        private Button btnSettings;
        private TabPage tabPage1;
        private FlowLayoutPanel pnlFirmware;
        private RadioButton optLatestFirmware;
        private RadioButton optSpecificFirmware;
        private Label lblFirmwares;
        private ComboBox cboFirmwares;
        private Button btnRefreshFw;
        private FlowLayoutPanel pnlOptions;
        private FlowLayoutPanel pnlFirmwareFiles;
        private RadioButton optFirmware_One;
        private RadioButton optFirmware_Many;
        private FlowLayoutPanel pnlLocalCloud;
        private RadioButton optLoadCloud;
        private RadioButton optLoadLocal;
        private TextBox txtFirmwareOutput;
        private FlowLayoutPanel pnlFirmwareBlocks;
        private Label lblNumChunks;
        private NumericUpDown cboFirmwareBlocks;
        private Button btnSwap;
        private Button btnLoadFirmwareFile;
        private TabPage tabConfigFileDownload;
        private GroupBox pnlMainBox;
        private Button btnCheckVehicleInMotion;
        private Button btnCheckIgnitionStatus;
        private Button btnAnalyzeObdPort;
        private Button btnGetAvailablePIDs;
        private Button btnReadPIDs;
        private Label lblConfigFileStatus;
        private Label label5;
        private Button btnDownloadConfigFile;
        private ListView lvPidReadings;
        private ColumnHeader colId;
        private ColumnHeader colDescription;
        private ColumnHeader colUnScaledValue;
        private ColumnHeader colUnit;
        private ColumnHeader colUnitid;
        private ColumnHeader colScalingFactor;
        private ColumnHeader colScalingInfo;
        private ColumnHeader colMaxTimeout;
        private ColumnHeader colErrorCode;
        private Button btnTransferFile;
        private Button btnReadVIN;
        private TabControl tabContainer;
        private TextBox txtVin;
        private Label label6;
        private Label label8;
        private Label label7;
        private Label lblStatus_VehicleSpeed;
        private Label lblStatus_Ignition;
        private ColumnHeader colValue;
        private FlowLayoutPanel flowLayoutPanel1;
        private RadioButton rbKm;
        private RadioButton rbMile;
        private Button btnResetConfigFile;
        internal PictureBox PictureBox1;
        private TabPage tabDtcReading;
        private Button btnEraseObd2Dtcs;
        private Button btnReadObd2PendingDtcs;
        private Button btnReadObd2Dtcs;
        private TextBox textBox1;
        private Label lblDeviceSerial;
        private Label lblDeviceFirmware;
        private ContextMenuStrip mnuList;
        private ToolStripMenuItem mnuSelectAll;
        private ToolStripMenuItem mnuSelectNone;
        private TabPage tabLowPowerModes;
        private CheckBox chWakeOnCan;
        private CheckBox chWakeOnBattChange;
        private Button btnGoToSleep;
        private Button btnWakeUp;
        private Button btnReadObd2HistoricDtcs;
        private Button btnExportValues;
        private CheckBox chkPreconditionIgnitionOff;
        private CheckBox chkPreconditionNoCanActivity;
        private Button btnRefresh;
        private FlowLayoutPanel pnlDemoFile;
        private RadioButton rbDemoConfig;
        private RadioButton rbPermanentConfig;
        private Label label1;
        private Button cmdT31;
        private TabPage tabSimulation;
        public TextBox txtSimulationOutput;
        private Button btnReadPIDsOnce;
        private TabPage tabScripts;
        private Button btnRequestScript;
        private Button btnExecuteScript;
        private Button btnProcessScriptResults;
        private Button btnResetScriptExecution;
        private Button btnRequestDTCs;
        private TabPage tabSpecialCommands;
        private Label lblReadCounter;
        private Button cmdCopy;
        private Button cmdRestoreCrash;
        private Button cmdCrash;
        private Button btnReportConfigFile;
        private FlowLayoutPanel flowLayoutPanel2;
        private Label label4;
        private NumericUpDown spinWaitSimulation;
        private Label label9;
        private GroupBox grpDTCs;
        private Button btnViewDTCsResults;
        private Button btnExecuteDTCs;
        private Button btnProcessDTCsResults;
        private GroupBox grpIdent;
        private Button cmdActivateNfxMode;
        private TabPage tabOBD2PIDs;
        private Button btnReadObd2Pids;
        private TextBox txtOBDPIDoutput;
        private Button btnCheckAvailableOBD2PIDs;
        private ComboBox cbOBD2Pids;
        private TextBox txtSerialNumber;

        public frmMain()
        {
            // The designer controls must exist before the handlers below are wired and before any
            // setting is read into them.
            InitializeComponent();

            // Shown fires after the window is first displayed, so the credential prompt and any
            // message boxes appear over a visible main window.
            Shown += frmMain_Shown;

            UpdateReading += frmMain_UpdateReading;
            OnLog += log;

            // A missing or non-numeric setting falls back to 8000 ms.
            if (!int.TryParse(ConfigurationManager.AppSettings.Get("DefaultComPortReadWriteTimeout"), out _readWriteTimeoutMs))
            {
                _readWriteTimeoutMs = C_READTIMEOUTMS;
            }

            // If parsing fails, _showResponseCodes stays false.
            bool.TryParse(ConfigurationManager.AppSettings.Get("ShowResponseCodes"), out _showResponseCodes);

            // Settings saved by an earlier install are carried over once; clearing the flag stops
            // the upgrade from running again.
            if (Settings.MustUpgrade)
            {
                Settings.Upgrade();
                Settings.MustUpgrade = false;
                Settings.Save();
            }
        }

        /// <summary>
        /// Runs before Shown, so the device list, unit choice and config status are in place when
        /// the window first appears.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            bindComBleDevices();

            // Only the mile option is set here; when the setting is false the designer's default
            // choice stays checked.
            if (ElvoVel.Properties.Settings.Default.DistanceInMiles)
            {
                rbMile.Checked = true;
            }

            // _configData is still null at this point, so the label starts as "Not Downloaded".
            DisplayConfigFileStatus();
            Text = "ElvoVel (v" + Application.ProductVersion + ")";
        }
        private async void frmMain_Shown(object sender, EventArgs e)
        {
            // Without both a customer id and an API key, the settings dialog is shown. If either
            // is still empty, the app exits instead of loading the remote values.
            if (string.IsNullOrEmpty(Settings.IdCustomer) || string.IsNullOrEmpty(Settings.APIKey))
            {
                // The settings dialog is awaited and both credentials are checked again
                // afterwards; in this method RetrieveValues is only called from the else branch.
                await ShowSettings();
                if (string.IsNullOrEmpty(Settings.IdCustomer) || string.IsNullOrEmpty(Settings.APIKey))
                {
                    Msg.ShowMessage("You must complete your Customer ID and API Key to use this App.");
                    Application.Exit();
                }
            }
            else
            {
                await RetrieveValues();
            }

            // Runs after either branch, so the firmware version control is filled whether or not
            // RetrieveValues ran.
            populateFirmwareVersionControl();
        }

        /// <summary>
        /// Downloads the lookup data the rest of the form relies on, in order: parameter
        /// descriptions, then firmware versions, then the app version check.
        /// </summary>
        private async Task RetrieveValues()
        {
            try
            {
                // Both downloads share one try block, so if this call throws, the firmware
                // versions are not requested and _FirmwareVersions keeps its earlier value, which
                // is null on first load.
                _ParameterDescriptions = await DataHelper.GetParameterDescriptions();
                _FirmwareVersions = await DataHelper.GetFirmwareVersions();

                // The update check is skipped under a debugger.
                if (!Debugger.IsAttached)
                {
                    // The remote version is compared against the entry assembly version, so only a
                    // strictly newer version prompts the user.
                    if (await DataHelper.GetVersion() > Assembly.GetEntryAssembly().GetName().Version)
                    {
                        // Only a Yes answer opens the download address; No leaves the app running
                        // on its current version.
                        if (Msg.AskYesNoQuestion("There is a newer version of the Demo App available. Do you want to download it now?") == DialogResult.Yes)
                        {
                            Process.Start("http://downloads.vendor.example/download/ElvoVel.zip");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is only shown; the app keeps running with whatever dictionaries were
                // set before the failure, so later lookups may find them null.
                Msg.ShowMessage("We could not connect to NorvoNia to download the information required for this App to work. Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Called on load and in the finally block of the download, so the label always matches
        /// _configData after a download attempt, including a failed one.
        /// </summary>
        public void DisplayConfigFileStatus()
        {
            lblConfigFileStatus.Text = _configData != null ? "Downloaded" : "Not Downloaded";
        }

        private void btnClearOutput_Click(object sender, EventArgs e)
        {
            try
            {
                // Any exception from clearing is shown in a message box instead of reaching the
                // event loop.
                clearOutput();
            }
            catch (Exception ex)
            {
                Msg.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Empties all three output boxes: general, firmware and simulation.
        /// </summary>
        private void clearOutput()
        {
            txtOutput.Clear();
            txtFirmwareOutput.Clear();
            txtSimulationOutput.Clear();
        }

        /// <summary>
        /// This flips the connection state. Disconnecting re-enables port selection and restarts
        /// BLE watching. Connecting locks port selection and stops the watcher, so the device list
        /// stays fixed while connected.
        /// </summary>
        private void toggleConnect()
        {
            // The branch is chosen by isConnected, which this method alone changes, so each call
            // flips the form between the two states.
            if (isConnected)
            {
                // RunOnUI is used for the control changes because toggleConnect is also called
                // from the finally block of btnConnect_Click after awaits.
                RunOnUI(() =>
                {
                    cboComPorts.Enabled = true;
                    btnRefresh.Enabled = true;
                    btnConnect.Enabled = true;
                    btnDisconnect.Enabled = false;
                });

                // The BLE watcher is restarted only when the machine has BLE, so a disconnect
                // picks up devices again.
                if (hasBle)
                {
                    startWatcher();
                }

                // Clears the serial and firmware labels and disables the tabs, so no command can
                // be started without a new connection.
                resetForm();
                isConnected = false;
                // isConnected is set to false before processBleChanges, so the changes queued
                // while connected are applied as disconnected.
                processBleChanges();
            }
            else
            {
                // Port selection and Connect are locked first, so the selected item cannot change
                // while the link is being opened.
                RunOnUI(() =>
                {
                    cboComPorts.Enabled = false;
                    btnRefresh.Enabled = false;
                    btnConnect.Enabled = false;
                });

                if (hasBle)
                {
                    // The watcher is stopped, so the port list does not change under an open
                    // connection.
                    stopWatcher();
                }

                // Set before the link is opened; btnConnect_Click's finally block calls
                // toggleConnect again to undo this when the connect fails.
                isConnected = true;
            }
        }

        private void resetForm()
        {
            // The tab container stays disabled until btnConnect_Click enables it after a
            // successful GetToolInfo.
            RunOnUI(() =>
            {
                lblDeviceSerial.Text = "Serial:";
                txtSerialNumber.Text = " ?";
                lblDeviceFirmware.Text = "FW Version: ?";
                tabContainer.Enabled = false;
            });
        }
        private async void btnConnect_Click(object sender, EventArgs e)
        {
            // With nothing selected, the method returns before any state changes, so isConnected
            // and the controls stay as they were.
            if (cboComPorts.SelectedItem == null)
            {
                if (hasBle)
                {
                    Msg.ShowMessage("Please select a port or BLE device before continuing.");
                }
                else
                {
                    Msg.ShowMessage("Please select a port before continuing.");
                }
                return;
            }

            // Becomes true only after every step of the connect succeeds; the finally block uses
            // it to undo the connected UI state.
            var success = false;

            try
            {
                clearOutput();

                // When a connection is already open, the existing _scan is reused and only the
                // tool info is read again; a failure then still reverts the form to disconnected
                // through the finally block.
                if (!isConnected)
                {
                    // The UI is put into the connected state before the link is opened. The
                    // finally block reverts it whenever success is not reached.
                    toggleConnect();

                    // The combo box items are ComBleDevice entries, so the cast gives the port or
                    // BLE device picked by the user.
                    ComBleDevice comBleDevice = (ComBleDevice)cboComPorts.SelectedItem;

                    if (comBleDevice.Type == ComBleDevice.DeviceType.Ble)
                    {
                        // For a BLE entry the communicator is built from the device's
                        // DeviceInformation; the second constructor argument is passed as null.
                        _scan = new ZENTAZO(getBleDeviceCommunicator(comBleDevice), null);
                    }
                    else
                    {
                        // Every entry that is not BLE uses the classic communicator.
                        _scan = new ZENTAZO(new DeviceCommunicatorClassic(), null);
                    }

                    // Saved so the BLE-only steps below and later code can tell which link type is
                    // in use.
                    currentDeviceConnectionType = comBleDevice.Type;
                }

                // Connect stays disabled while GetToolInfo runs, which blocks a second concurrent
                // attempt.
                btnConnect.Enabled = false;

                // The first exchange with the device; the exception types caught below come from
                // this call or the communicator opening the link.
                var toolInfo = await _scan.GetToolInfo(getConnectionString());
                log("Serial Number: " + toolInfo.SerialNumber + Environment.NewLine);
                log($"Firmware Version: {toolInfo.FirmwareVersionFormatted}");
                log($"Firmware Status: {toolInfo.FirmwareStatus}");
                log($"Tool Type: {toolInfo.ToolType}");
                log("Tool Name: " + toolInfo.ToolName);
                log($"Active Partition: {toolInfo.ActivePartition}");
                log($"Partition Bit Value: {toolInfo.PartitionBitValue}");

                // The serial number shown here is the one from this GetToolInfo reply.
                txtSerialNumber.Text = toolInfo.SerialNumber;
                lblDeviceFirmware.Text = "FW Version: " + toolInfo.FirmwareVersionFormatted.ToString();

                // The segment spacing command is sent only over BLE; serial connections skip this
                // block.
                if (currentDeviceConnectionType == ComBleDevice.DeviceType.Ble)
                {
                    txtOutput.AppendText(Environment.NewLine + Environment.NewLine + Environment.NewLine);

                    // Over BLE the unit is told to send 20-byte segments spaced 20 ms apart.
                    await setBleSegmentSpacing(20, 20);

                    // Moves the caret to the start so the box scrolls back to the tool info lines
                    // at the top.
                    txtOutput.SelectionStart = 0;
                    txtOutput.ScrollToCaret();
                }

                // Null when RetrieveValues failed or did not run, and the version check is then
                // skipped.
                if (_FirmwareVersions != null && _FirmwareVersions.Any())
                {
                    // Versions are compared as ordinal strings against the last dictionary key, so
                    // the last key is taken as the newest version.
                    if (_FirmwareVersions.Last().Key.CompareTo(toolInfo.FirmwareVersionString) > 0)
                    {
                        // Reached when the last key sorts after the device's version string, for
                        // example a last key of "2.1" against a device reporting "2.0"; equal
                        // strings give 0 and no warning.
                        Msg.ShowWarningMessage("The evaluation board you connected to, is not using the latest firmware version available.\n\nWe recomend that you update it before you continue using this software.");
                        if (Msg.AskYesNoQuestion("Do you want to update it now?") == DialogResult.Yes)
                        {
                            // Only switches to tabPage1; no update starts from here.
                            tabContainer.SelectTab(tabPage1);
                        }
                    }
                }

                // These controls are enabled only after every step above has succeeded.
                btnConnect.Enabled = true;
                btnDisconnect.Enabled = true;
                tabContainer.Enabled = true;
                // Setting success stops the finally block from reverting the connected state.
                success = true;
            }
            catch (ComPortCouldNotBeOpenException)
            {
                // The port is closed here, before the finally block reverts the UI to
                // disconnected.
                _scan.CloseComPort();
                Msg.ShowMessage("COM Port could not be opened");
            }
            catch (CommunicationFailedException)
            {
                _scan.CloseComPort();
                Msg.ShowMessage("Communication with the device failed");
            }
            catch (DeviceNotFoundAtComPortException)
            {
                _scan.CloseComPort();
                Msg.ShowMessage("Device not found at COM port");
            }
            catch (DeviceNotPresentException)
            {
                _scan.CloseComPort();
                Msg.ShowMessage("Device not present");
            }
            catch (TimeOutWritingData ex)
            {
                // This exception type goes to handleException instead of a plain message box.
                handleException(ex);
            }
            catch (Exception ex)
            {
                _scan.CloseComPort();
                Msg.ShowMessage(ex.Message);
            }
            finally
            {
                // On any failure toggleConnect flips back: port selection is re-enabled, the
                // watcher restarts, and the form is reset.
                if (!success)
                {
                    toggleConnect();
                }
            }
        }

        /// <summary>
        /// Returns whether the device accepted the command; btnConnect_Click awaits it but does not
        /// check the result.
        /// </summary>
        private async Task<bool> setBleSegmentSpacing(byte segmentSize, byte segmentSpacingMilliseconds)
        {
            // Command 0x4D with sub-command 1, then the segment size and spacing in ms.
            // resetBleSegmentSpacing sends 0 for both.
            var setBleSegmentSpacingCommands = new List<byte> { DevicesCommandConstants.SegmentSpacing, DevicesCommandConstants.SegmentSpacing_Sub, segmentSize, segmentSpacingMilliseconds };
            // Uses a fresh commander from the property, with the 8000 ms timeout and 0x00 as the
            // expected response code.
            var result = await deviceCommander.PerformCommand(setBleSegmentSpacingCommands.ToArray(), C_READTIMEOUTMS, "", 0x00);

            return result.IsSuccess;
        }

        private async Task<bool> resetBleSegmentSpacing()
        {
            return await setBleSegmentSpacing(0, 0);
        }

        /// <summary>
        /// Wraps the selected device's DeviceInformation in a WindowsBLEDevice; both boolean flags
        /// are passed as true.
        /// </summary>
        private Bluetooth.BLEDeviceCommunicator getBleDeviceCommunicator(ComBleDevice comBleDevice)
        {
            return new Bluetooth.BLEDeviceCommunicator(
                new WindowsBLEDevice(comBleDevice.DeviceInformation, true), true
            );
        }

        private async void btnDisconnect_Click(object sender, EventArgs e)
        {

            // All disconnect handling is in disconnect, which is called here with true.
            await disconnect(true);
        }

        private async void btnDownloadConfigFile_Click(object sender, EventArgs e)
        {
            try
            {
                txtOutput.Clear();
                // If the key step throws, the catch below shows the error; _configData has already
                // been cleared by then, so the label reads "Not Downloaded".
                var authenticationKey = await retrieveBase64EncodedAuthenticationKeyFromZENTAZO();

                // The demo/permanent choice is read before any await, so changing it during the
                // download has no effect.
                bool isDemo = rbDemoConfig.Checked;

                if (!String.IsNullOrEmpty(authenticationKey))
                {
                    // The serial number read from the device is what gets passed to the service as
                    // the IMEI argument.
                    var serialNumber = await readDeviceSerialNumber();
                    await retrieveConfigFileFromService(authenticationKey, serialNumber, isDemo);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the key, serial or download step ends here as one message box.
                Msg.ShowMessage("Unable to download configuration file due to error: " + ex.Message);
            }
            finally
            {
                DisplayConfigFileStatus();
            }
        }

        private async Task<string> retrieveBase64EncodedAuthenticationKeyFromZENTAZO()
        {
            // One commander instance is used for the whole key request.
            var deviceCommander = this.deviceCommander;
            // The old config is cleared and transfer is disabled before the request, so a failed
            // download cannot leave stale data ready to send.
            _configData = null;
            btnTransferFile.Enabled = false;

            var commands = new List<byte>();
            // The command byte goes first, and the vehicle config values are appended after it.
            commands.Add(Convert.ToByte(NC1701Commands.RetrieveConfigFileAuthenticationKey));

            var vehicleConfigValues = await getVehicleConfigValues();
            var authenticationKey = "";
            // With no vehicle config values the command is never sent and an empty string is
            // returned, so btnDownloadConfigFile_Click does nothing further.
            if (vehicleConfigValues.Any())
            {
                commands.AddRange(vehicleConfigValues);
                // Uses a 5000 ms timeout and expects the key-specific success code instead of
                // 0x00.
                var result = await deviceCommander.PerformCommand(commands.ToArray(), 5000, "", DevicesResponseCodeConstants.RetrieveAuthKey_SuccessResponseCode);

                if (result.IsSuccess && result.Data != null && result.Data.Length > 0)
                {
                    // The first reply byte is dropped and only the remaining bytes form the key. A
                    // reply holding just one byte therefore gives an empty key, and the caller
                    // then skips the download.
                    var key = result.Data.Skip(1).ToArray();
                    // The key bytes are sent to the service as Base64; for example, the reply
                    // bytes after the first, 0x01 0x02 0x03, become "AQID".
                    authenticationKey = Convert.ToBase64String(key);
                }
                else
                {
                    // Logs the command byte in hex, so a failed request can be matched to the
                    // command that was sent.
                    log("Could not create Authentication Key from command: " + commands[0].ToHex());
                }
            }

            return authenticationKey;
        }

        /// <summary>
        /// The service reply gives three outcomes: no reply, a reply without data, or data that
        /// becomes _configData and enables the transfer.
        /// </summary>
        private async Task retrieveConfigFileFromService(string authenticationKey, string IMEI, bool isDemo)
        {
            log("Requesting config file from service");
            // The authentication key, the device serial and the demo flag all go to the web
            // service call.
            var configResponse = await downloadConfigFileFromWebService(authenticationKey, IMEI, isDemo);
            if (configResponse != null)
            {
                if (configResponse.data != null)
                {
                    // The downloaded file is split at byte 11: the first 11 bytes go out as the
                    // header (sub-command 0x01) and the rest as the body (sub-command 0x02) in
                    // btnTransferFile_Click.
                    _configData = new ConfigDetails
                    {
                        HeaderConfig = configResponse.data.ExtractBytes(0, 11),
                        BodyConfig = configResponse.data.ExtractBytes(11)
                    };

                    log(string.Format("Config File size: {0}\t Message: {1}\t Status: {2}\r\n\r\n", configResponse.data.Length, configResponse.message,
                        configResponse.status));
                    // Transfer is enabled only here, after _configData has been filled.
                    btnTransferFile.Enabled = true;
                }
                else
                {
                    // With no data, _configData stays null and the transfer button stays disabled
                    // from the key step, while the service message and status are still shown.
                    txtOutput.AppendText(string.Format("Config File size: null\t Message: {0}\t Status: {1}\r\n\r\n", configResponse.message,
                        configResponse.status));
                }
            }
            else
            {
                log("No Config File response was received\r\n\r\n");
            }
        }

        private async Task uploadConfigFileVerification(string authenticationKey, byte[] data)
        {
            log("Uploading Config File Verification data to MECH5");
            // Reads the tool info again to get the serial number sent with the upload.
            var toolInfo = await _scan.GetToolInfo(getConnectionString());
            var configUploader = new CloudHandlers.ConfigFileVerificationUploader();
            // The verification bytes are sent as Base64 together with the authentication key and
            // serial number.
            await configUploader.UploadVerification(authenticationKey,
                Convert.ToBase64String(data), toolInfo.SerialNumber);

        }

        private async Task retrieveScriptFromService(string authenticationKey, int scriptType, string IMEI)
        {
            log("Requesting script from service");
            // Cleared before the request, so a missing or empty reply leaves no earlier script
            // behind.
            _script = null;
            var scriptResponse = await downloadScriptFromWebService(authenticationKey, scriptType, IMEI);
            if (scriptResponse != null)
            {
                if (scriptResponse.Script != null)
                {
                    // The script bytes are kept in _script for a later command to use.
                    _script = scriptResponse.Script;

                    log(string.Format("Script size: {0}\t Message: {1}\t Status: {2}\r\n\r\n", scriptResponse.Script.Length, scriptResponse.Message,
                        scriptResponse.Status));
                }
                else
                {
                    txtOutput.AppendText(string.Format("Script size: null\t Message: {0}\t Status: {1}\r\n\r\n", scriptResponse.Message,
                        scriptResponse.Status));
                }
            }
            else
            {
                log("No Script response was received\r\n\r\n");
            }
        }

        private async Task<string> retrieveLastDTCResults(string customerId, string apiKey, string vin, string IMEI)
        {
            log("Requesting DTC results from service");
            // The returned JSON string is passed back unchanged; null means no result was
            // received.
            var json = await downloadLastDTCResultsFromWebService(customerId, apiKey, vin, IMEI);
            if (json != null)
            {
                log("Last DTC result supplied\r\n\r\n");
            }
            else
            {
                log("No last DTC response was received\r\n\r\n");
            }

            return json;
        }

        private async Task resetScriptExecutionWithService(string authenticationKey, string IMEI)
        {
            log("Resetting any script execution with service");
            // Only the service's message and status are logged; nothing in the form's state
            // changes.
            var response = await processResetScriptExecutionWithService(authenticationKey, IMEI);
            if (response != null)
            {
                log(string.Format("Message: {0}\t Status: {1}\r\n\r\n", response.Message,
                        response.Status));
            }
            else
            {
                log("No reset any script execution response was received\r\n\r\n");
            }
        }

        /// <summary>
        /// Returns the service status, or null when no reply came, and sets _script as a side
        /// effect.
        /// </summary>
        private async Task<int?> processResultsFromService(string customerId, string apiKey, string vin, string IMEI,
            byte[] replyData)
        {
            int? result = null;

            log("Processing results with service");
            var response = await processResultsWithService(customerId, apiKey, vin, IMEI, replyData);
            if (response != null)
            {
                log(string.Format("Message: {0}\t Status: {1}\r\n\r\n", response.Message,
                        response.Status));

                // Status 2 is the only case where the service returns a follow-up script to run.
                // Any other status clears _script.
                if (response.Status == (int)ENScript.Results.FailedIntrusive)
                {
                    // The follow-up script from the reply replaces _script.
                    _script = response.Script;
                }
                else
                {
                    _script = null;
                }
                // The status is returned to the caller whether or not a script came with it.
                result = response.Status;
                
            }
            else
            {
                log("No process results response was received\r\n\r\n");
            }

            return result;
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private async void btnTransferFile_Click(object sender, EventArgs e)
        {
            try
            {
                var deviceCommander = this.deviceCommander;
                // Without a downloaded file, nothing is sent and the user is told to download
                // first.
                if (_configData != null)
                {
                    txtOutput.Clear();

                    // The header must be sent before the body. The body is still sent even if the
                    // header fails; only the log records that failure.
                    var commandsHeader = new List<byte> { DevicesCommandConstants.DownloadConfigFile, DevicesCommandConstants.DownloadConfigFile_Sub_DownloadHeaderData };
                    commandsHeader.AddRange(_configData.HeaderConfig);

                    // The header is sent with the 8000 ms timeout and 0x00 as the expected
                    // response code.
                    if ( (await deviceCommander.PerformCommand(commandsHeader.ToArray(), C_READTIMEOUTMS, "", 0x00)).IsSuccess)
                        log("Header transferred OK" + Environment.NewLine + Environment.NewLine);
                    else
                        log("Failed to transfer Config Header" + Environment.NewLine + Environment.NewLine);

                    var commandsBody = new List<byte> { DevicesCommandConstants.DownloadConfigFile, DevicesCommandConstants.DownloadConfigFile_Sub_DownloadBodyData };
                    commandsBody.AddRange(_configData.BodyConfig);

                    // The body is sent with a 5000 ms timeout.
                    if ( (await deviceCommander.PerformCommand(commandsBody.ToArray(), 5000, "", 0x00)).IsSuccess)
                    {
                        txtOutput.AppendText("Body transferred OK" + Environment.NewLine + Environment.NewLine);
                        // Once the body is accepted, the parameter list is refreshed without
                        // clearing the log, so the transfer messages stay visible.
                        await GetAvailablePids(false);
                    }
                    else
                        txtOutput.AppendText("Failed to transfer Config Body" + Environment.NewLine + Environment.NewLine);

                    // Enabled after the transfer attempt whatever the body result was.
                    btnGetAvailablePIDs.Enabled = true;
                }
                else
                {
                    Msg.ShowMessage("No config file was downloaded from the web server, please download this before transferring the file to the VCI");
                }
            }
            catch (Exception ex)
            {
                handleException(ex);
            }
        }

        private void cboComPorts_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The chosen port is not saved while the list is being filled programmatically
            // (_isLoading).
            if (!_isLoading && cboComPorts.SelectedItem != null)
            {
                // The saved value is the selected item's ToString text, so it matches entries by
                // that text on a later start.
                ElvoVel.Properties.Settings.Default.Port = cboComPorts.SelectedItem.ToString();
                ElvoVel.Properties.Settings.Default.Save();
            }
        }

        private async void btnGetAvailablePIDs_Click(object sender, EventArgs e)
        {
            // true clears the output box before the request.
            await GetAvailablePids(true);
        }

        /// <summary>
        /// Asks the device for its configured parameter ids and rebuilds the list view from the
        /// reply, with every row checked.
        /// </summary>
        private async Task GetAvailablePids(bool clearLog)
        {
            try
            {
                var deviceCommander = this.deviceCommander;
                if (clearLog)
                {
                    txtOutput.Clear();
                }

                // Uses the available-parameters sub-command and the read-parameter success code.
                var result = await deviceCommander.PerformCommand(new byte[] { DevicesCommandConstants.ReadPID, DevicesCommandConstants.ReadPID_Sub_GetAvailable }, C_READTIMEOUTMS, "", DevicesResponseCodeConstants.ReadPID_SuccessResponseCode);
                if (result.IsSuccess)
                {
                    // The list view's own items, so Clear and Add act directly on lvPidReadings.
                    var lvItems = lvPidReadings.Items;
                    // Earlier rows are removed, so the list shows only this reply's parameters.
                    lvItems.Clear();

                    // Each record in the reply is 4 bytes, starting at offset 2: a 2-byte
                    // parameter id, then a 2-byte max timeout, both read with the same byte-order
                    // flag. A reply with 10 data bytes yields records at offsets 2 and 6. A
                    // trailing partial record still enters the loop, and Take then returns fewer
                    // than 2 bytes.
                    for (var i = 2; i < result.Data.Length; i += 4)
                    {
                        // The byte-order argument is true for both the id and the timeout.
                        var id = ByteConversions.ToInt(result.Data.Skip(i).Take(2), true);

                        var maxTimeoutBytes = result.Data.Skip(i + 2).Take(2);
                        var maxTimeout = ByteConversions.ToInt(maxTimeoutBytes, true);

                        // An id with no downloaded description is shown as a customer-specific
                        // row. _ParameterDescriptions is only filled by RetrieveValues, so this
                        // line needs that download to have succeeded first.
                        _ParameterDescriptions.TryGetValue(id, out var description);
                        // TryGetValue leaves description null when the id is missing, which picks
                        // the customer-specific row.
                        if (description == null)
                        {
                            // 0x7F is passed as the error code for every row, and createRow shows
                            // it through ConfigHelper.ErrorCodesEnum.
                            lvItems.Add(createRow(id, $"(CUSTOMER SPECIFIC ID)", "-", "-", 0, "-", "-", (int)ConfigHelper.ErrorCodesEnum.NOT_EVALUATED));
                        }
                        else
                        {
                            // The description, unit, unit id, scaling factor and scaling info come
                            // from the downloaded entry, and the max timeout from the device
                            // reply.
                            lvItems.Add(createRow(id, description.description, description.unitReference, description.unitId, description.scalingFactor, description.scalingInfo.ToString(), maxTimeout.ToString(), (int)ConfigHelper.ErrorCodesEnum.NOT_EVALUATED));
                        }

                        // The row just added is always the last item, so checking Items[Count - 1]
                        // marks every listed parameter as selected for reading.
                        lvPidReadings.Items[lvPidReadings.Items.Count - 1].Checked = true;
                    }
                    // The list and the read button are enabled only after a successful reply; a
                    // failed one leaves them as they were.
                    lvPidReadings.Enabled = true;
                    btnReadPIDs.Enabled = true;
                }

            }
            catch (Exception ex)
            {
                handleException(ex);
            }
        }
        /// <summary>
        /// Builds one row whose subitems go id, description, value, unscaled value, unit, unit id,
        /// scaling factor, scaling info, timeout and error code, so index 0 is the id and index 8
        /// the timeout.
        /// </summary>
        private ListViewItem createRow(int id, string description, string unitReference, string unitId, double scalingFactor, string scalingInfo, string timeout, int errorCode)
        {
            // The int is cast straight to the enum, so an undefined value shows as its number.
            string errorCodeString = ((ConfigHelper.ErrorCodesEnum)errorCode).ToString();
            // The value and unscaled-value columns start as "-" until a reading arrives. Name is
            // set to the id so the row can be found by key.
            return new ListViewItem(new string[]{ id.ToString(), description, "-", "-", unitReference, unitId, scalingFactor.ToString(), scalingInfo, timeout, errorCodeString})
            {
                Name = id.ToString(),
                Selected = true
            };
        }
    }
}
