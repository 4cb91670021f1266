using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;
using System.Net.Http;
using System.Net.Http.Headers;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Dynamic;
using DocumentFormat.OpenXml;

namespace ElvoVel
{
    /// <summary>
    /// Defines the <see cref="frmMain" />.
    /// </summary>
    public partial class frmMain : Form
    {
        /// <summary>
        /// Builds every control and wires its handlers. Layout stays suspended until all controls
        /// are added. Disconnect, Transfer, Swap and the script groups start disabled. The firmware
        /// block count is limited to 1–20, and the sleep interval to 0–20 minutes.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.btnConnect = new System.Windows.Forms.Button();
            this.btnDisconnect = new System.Windows.Forms.Button();
            this.cboComPorts = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtOutput = new System.Windows.Forms.TextBox();
            this.radHex = new System.Windows.Forms.RadioButton();
            this.radDec = new System.Windows.Forms.RadioButton();
            this.btnClearOutput = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnSettings = new System.Windows.Forms.Button();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.pnlFirmware = new System.Windows.Forms.FlowLayoutPanel();
            this.optLatestFirmware = new System.Windows.Forms.RadioButton();
            this.optSpecificFirmware = new System.Windows.Forms.RadioButton();
            this.lblFirmwares = new System.Windows.Forms.Label();
            this.cboFirmwares = new System.Windows.Forms.ComboBox();
            this.btnRefreshFw = new System.Windows.Forms.Button();
            this.pnlOptions = new System.Windows.Forms.FlowLayoutPanel();
            this.pnlFirmwareFiles = new System.Windows.Forms.FlowLayoutPanel();
            this.optFirmware_One = new System.Windows.Forms.RadioButton();
            this.optFirmware_Many = new System.Windows.Forms.RadioButton();
            this.pnlLocalCloud = new System.Windows.Forms.FlowLayoutPanel();
            this.optLoadCloud = new System.Windows.Forms.RadioButton();
            this.optLoadLocal = new System.Windows.Forms.RadioButton();
            this.txtFirmwareOutput = new System.Windows.Forms.TextBox();
            this.pnlFirmwareBlocks = new System.Windows.Forms.FlowLayoutPanel();
            this.lblNumChunks = new System.Windows.Forms.Label();
            this.cboFirmwareBlocks = new System.Windows.Forms.NumericUpDown();
            this.btnSwap = new System.Windows.Forms.Button();
            this.btnLoadFirmwareFile = new System.Windows.Forms.Button();
            this.tabConfigFileDownload = new System.Windows.Forms.TabPage();
            this.pnlMainBox = new System.Windows.Forms.GroupBox();
            this.btnReadPIDsOnce = new System.Windows.Forms.Button();
            this.pnlDemoFile = new System.Windows.Forms.FlowLayoutPanel();
            this.rbDemoConfig = new System.Windows.Forms.RadioButton();
            this.rbPermanentConfig = new System.Windows.Forms.RadioButton();
            this.btnExportValues = new System.Windows.Forms.Button();
            this.btnResetConfigFile = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.lblStatus_VehicleSpeed = new System.Windows.Forms.Label();
            this.lblStatus_Ignition = new System.Windows.Forms.Label();
            this.btnCheckVehicleInMotion = new System.Windows.Forms.Button();
            this.btnCheckIgnitionStatus = new System.Windows.Forms.Button();
            this.btnAnalyzeObdPort = new System.Windows.Forms.Button();
            this.btnGetAvailablePIDs = new System.Windows.Forms.Button();
            this.btnReadPIDs = new System.Windows.Forms.Button();
            this.lblConfigFileStatus = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.btnDownloadConfigFile = new System.Windows.Forms.Button();
            this.lvPidReadings = new System.Windows.Forms.ListView();
            this.colId = new System.Windows.Forms.ColumnHeader();
            this.colDescription = new System.Windows.Forms.ColumnHeader();
            this.colValue = new System.Windows.Forms.ColumnHeader();
            this.colUnScaledValue = new System.Windows.Forms.ColumnHeader();
            this.colUnit = new System.Windows.Forms.ColumnHeader();
            this.colUnitid = new System.Windows.Forms.ColumnHeader();
            this.colScalingFactor = new System.Windows.Forms.ColumnHeader();
            this.colScalingInfo = new System.Windows.Forms.ColumnHeader();
            this.colMaxTimeout = new System.Windows.Forms.ColumnHeader();
            this.colErrorCode = new System.Windows.Forms.ColumnHeader();
            this.mnuList = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSelectNone = new System.Windows.Forms.ToolStripMenuItem();
            this.btnTransferFile = new System.Windows.Forms.Button();
            this.btnReadVIN = new System.Windows.Forms.Button();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.rbKm = new System.Windows.Forms.RadioButton();
            this.rbMile = new System.Windows.Forms.RadioButton();
            this.tabContainer = new System.Windows.Forms.TabControl();
            this.tabDtcReading = new System.Windows.Forms.TabPage();
            this.btnReadObd2HistoricDtcs = new System.Windows.Forms.Button();
            this.btnEraseObd2Dtcs = new System.Windows.Forms.Button();
            this.btnReadObd2PendingDtcs = new System.Windows.Forms.Button();
            this.btnReadObd2Dtcs = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.tabOBD2PIDs = new System.Windows.Forms.TabPage();
            this.cbOBD2Pids = new System.Windows.Forms.ComboBox();
            this.btnCheckAvailableOBD2PIDs = new System.Windows.Forms.Button();
            this.btnReadObd2Pids = new System.Windows.Forms.Button();
            this.txtOBDPIDoutput = new System.Windows.Forms.TextBox();
            this.tabLowPowerModes = new System.Windows.Forms.TabPage();
            this.chkPreconditionIgnitionOff = new System.Windows.Forms.CheckBox();
            this.chkPreconditionNoCanActivity = new System.Windows.Forms.CheckBox();
            this.btnWakeUp = new System.Windows.Forms.Button();
            this.chWakeOnCan = new System.Windows.Forms.CheckBox();
            this.chWakeOnBattChange = new System.Windows.Forms.CheckBox();
            this.btnGoToSleep = new System.Windows.Forms.Button();
            this.tabScripts = new System.Windows.Forms.TabPage();
            this.grpDTCs = new System.Windows.Forms.GroupBox();
            this.btnViewDTCsResults = new System.Windows.Forms.Button();
            this.btnExecuteDTCs = new System.Windows.Forms.Button();
            this.btnProcessDTCsResults = new System.Windows.Forms.Button();
            this.btnRequestDTCs = new System.Windows.Forms.Button();
            this.grpIdent = new System.Windows.Forms.GroupBox();
            this.btnRequestScript = new System.Windows.Forms.Button();
            this.btnExecuteScript = new System.Windows.Forms.Button();
            this.btnProcessScriptResults = new System.Windows.Forms.Button();
            this.btnResetScriptExecution = new System.Windows.Forms.Button();
            this.tabSpecialCommands = new System.Windows.Forms.TabPage();
            this.cmdActivateNfxMode = new System.Windows.Forms.Button();
            this.btnReportConfigFile = new System.Windows.Forms.Button();
            this.cmdRestoreCrash = new System.Windows.Forms.Button();
            this.cmdCrash = new System.Windows.Forms.Button();
            this.tabSimulation = new System.Windows.Forms.TabPage();
            this.txtSimulationOutput = new System.Windows.Forms.TextBox();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.cmdT31 = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.spinWaitSimulation = new System.Windows.Forms.NumericUpDown();
            this.label9 = new System.Windows.Forms.Label();
            this.txtVin = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.PictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblDeviceSerial = new System.Windows.Forms.Label();
            this.lblDeviceFirmware = new System.Windows.Forms.Label();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.lblReadCounter = new System.Windows.Forms.Label();
            this.cmdCopy = new System.Windows.Forms.Button();
            this.txtSerialNumber = new System.Windows.Forms.TextBox();
            this.tabPage1.SuspendLayout();
            this.pnlFirmware.SuspendLayout();
            this.pnlOptions.SuspendLayout();
            this.pnlFirmwareFiles.SuspendLayout();
            this.pnlLocalCloud.SuspendLayout();
            this.pnlFirmwareBlocks.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboFirmwareBlocks)).BeginInit();
            this.tabConfigFileDownload.SuspendLayout();
            this.pnlMainBox.SuspendLayout();
            this.pnlDemoFile.SuspendLayout();
            this.mnuList.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.tabContainer.SuspendLayout();
            this.tabDtcReading.SuspendLayout();
            this.tabOBD2PIDs.SuspendLayout();
            this.tabLowPowerModes.SuspendLayout();
            this.tabScripts.SuspendLayout();
            this.grpDTCs.SuspendLayout();
            this.grpIdent.SuspendLayout();
            this.tabSpecialCommands.SuspendLayout();
            this.tabSimulation.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spinWaitSimulation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnConnect
            // 
            this.btnConnect.Location = new System.Drawing.Point(339, 12);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(118, 23);
            this.btnConnect.TabIndex = 2;
            this.btnConnect.Text = "&Connect (Tool Info)";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // btnDisconnect
            // 
            this.btnDisconnect.Enabled = false;
            this.btnDisconnect.Location = new System.Drawing.Point(463, 12);
            this.btnDisconnect.Name = "btnDisconnect";
            this.btnDisconnect.Size = new System.Drawing.Size(75, 23);
            this.btnDisconnect.TabIndex = 3;
            this.btnDisconnect.Text = "&Disconnect";
            this.btnDisconnect.UseVisualStyleBackColor = true;
            this.btnDisconnect.Click += new System.EventHandler(this.btnDisconnect_Click);
            // 
            // cboComPorts
            // 
            this.cboComPorts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboComPorts.FormattingEnabled = true;
            this.cboComPorts.Location = new System.Drawing.Point(76, 13);
            this.cboComPorts.Name = "cboComPorts";
            this.cboComPorts.Size = new System.Drawing.Size(149, 21);
            this.cboComPorts.TabIndex = 0;
            this.cboComPorts.SelectedIndexChanged += new System.EventHandler(this.cboComPorts_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(18, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(54, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Port/BLE:";
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(307, 488);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(60, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "RX Output:";
            // 
            // txtOutput
            // 
            this.txtOutput.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtOutput.BackColor = System.Drawing.SystemColors.Window;
            this.txtOutput.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtOutput.Location = new System.Drawing.Point(301, 512);
            this.txtOutput.Multiline = true;
            this.txtOutput.Name = "txtOutput";
            this.txtOutput.ReadOnly = true;
            this.txtOutput.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtOutput.Size = new System.Drawing.Size(821, 157);
            this.txtOutput.TabIndex = 8;
            // 
            // radHex
            // 
            this.radHex.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.radHex.AutoSize = true;
            this.radHex.Location = new System.Drawing.Point(370, 486);
            this.radHex.Name = "radHex";
            this.radHex.Size = new System.Drawing.Size(44, 17);
            this.radHex.TabIndex = 22;
            this.radHex.Text = "Hex";
            this.radHex.UseVisualStyleBackColor = true;
            // 
            // radDec
            // 
            this.radDec.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.radDec.AutoSize = true;
            this.radDec.Checked = true;
            this.radDec.Location = new System.Drawing.Point(420, 486);
            this.radDec.Name = "radDec";
            this.radDec.Size = new System.Drawing.Size(63, 17);
            this.radDec.TabIndex = 23;
            this.radDec.TabStop = true;
            this.radDec.Text = "Decimal";
            this.radDec.UseVisualStyleBackColor = true;
            // 
            // btnClearOutput
            // 
            this.btnClearOutput.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClearOutput.Location = new System.Drawing.Point(1015, 483);
            this.btnClearOutput.Name = "btnClearOutput";
            this.btnClearOutput.Size = new System.Drawing.Size(107, 23);
            this.btnClearOutput.TabIndex = 24;
            this.btnClearOutput.Text = "Clear";
            this.btnClearOutput.UseVisualStyleBackColor = true;
            this.btnClearOutput.Click += new System.EventHandler(this.btnClearOutput_Click);
            // 
            // btnExit
            // 
            this.btnExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExit.Location = new System.Drawing.Point(1040, 38);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(75, 23);
            this.btnExit.TabIndex = 6;
            this.btnExit.Text = "Exit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnSettings
            // 
            this.btnSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSettings.Location = new System.Drawing.Point(1040, 9);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(75, 23);
            this.btnSettings.TabIndex = 5;
            this.btnSettings.Text = "Settings";
            this.btnSettings.UseVisualStyleBackColor = true;
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.pnlFirmware);
            this.tabPage1.Controls.Add(this.pnlOptions);
            this.tabPage1.Controls.Add(this.txtFirmwareOutput);
            this.tabPage1.Controls.Add(this.pnlFirmwareBlocks);
            this.tabPage1.Controls.Add(this.btnSwap);
            this.tabPage1.Controls.Add(this.btnLoadFirmwareFile);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(1106, 394);
            this.tabPage1.TabIndex = 5;
            this.tabPage1.Text = "Firmware Update";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // pnlFirmware
            // 
            this.pnlFirmware.AutoSize = true;
            this.pnlFirmware.Controls.Add(this.optLatestFirmware);
            this.pnlFirmware.Controls.Add(this.optSpecificFirmware);
            this.pnlFirmware.Controls.Add(this.lblFirmwares);
            this.pnlFirmware.Controls.Add(this.cboFirmwares);
            this.pnlFirmware.Controls.Add(this.btnRefreshFw);
            this.pnlFirmware.Location = new System.Drawing.Point(6, 10);
            this.pnlFirmware.Margin = new System.Windows.Forms.Padding(3, 20, 3, 3);
            this.pnlFirmware.Name = "pnlFirmware";
            this.pnlFirmware.Padding = new System.Windows.Forms.Padding(5, 2, 2, 2);
            this.pnlFirmware.Size = new System.Drawing.Size(784, 31);
            this.pnlFirmware.TabIndex = 20;
            // 
            // optLatestFirmware
            // 
            this.optLatestFirmware.AutoSize = true;
            this.optLatestFirmware.Checked = true;
            this.optLatestFirmware.Location = new System.Drawing.Point(8, 5);
            this.optLatestFirmware.Name = "optLatestFirmware";
            this.optLatestFirmware.Size = new System.Drawing.Size(99, 17);
            this.optLatestFirmware.TabIndex = 22;
            this.optLatestFirmware.TabStop = true;
            this.optLatestFirmware.Text = "Latest Firmware";
            this.optLatestFirmware.UseVisualStyleBackColor = true;
            this.optLatestFirmware.CheckedChanged += new System.EventHandler(this.optLatestFirmware_CheckedChanged);
            // 
            // optSpecificFirmware
            // 
            this.optSpecificFirmware.AutoSize = true;
            this.optSpecificFirmware.Location = new System.Drawing.Point(120, 5);
            this.optSpecificFirmware.Margin = new System.Windows.Forms.Padding(10, 3, 0, 3);
            this.optSpecificFirmware.Name = "optSpecificFirmware";
            this.optSpecificFirmware.Size = new System.Drawing.Size(108, 17);
            this.optSpecificFirmware.TabIndex = 23;
            this.optSpecificFirmware.Text = "Specific Firmware";
            this.optSpecificFirmware.UseVisualStyleBackColor = true;
            this.optSpecificFirmware.CheckedChanged += new System.EventHandler(this.optSpecificFirmware_CheckedChanged);
            // 
            // lblFirmwares
            // 
            this.lblFirmwares.AutoSize = true;
            this.lblFirmwares.Location = new System.Drawing.Point(231, 2);
            this.lblFirmwares.Name = "lblFirmwares";
            this.lblFirmwares.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.lblFirmwares.Size = new System.Drawing.Size(0, 18);
            this.lblFirmwares.TabIndex = 20;
            // 
            // cboFirmwares
            // 
            this.cboFirmwares.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboFirmwares.Enabled = false;
            this.cboFirmwares.FormattingEnabled = true;
            this.cboFirmwares.Location = new System.Drawing.Point(234, 5);
            this.cboFirmwares.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.cboFirmwares.Name = "cboFirmwares";
            this.cboFirmwares.Size = new System.Drawing.Size(239, 21);
            this.cboFirmwares.TabIndex = 21;
            // 
            // btnRefreshFw
            // 
            this.btnRefreshFw.BackgroundImage = ElvoVel.Properties.Resources.Refresh;
            this.btnRefreshFw.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnRefreshFw.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRefreshFw.Location = new System.Drawing.Point(476, 5);
            this.btnRefreshFw.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.btnRefreshFw.Name = "btnRefreshFw";
            this.btnRefreshFw.Size = new System.Drawing.Size(22, 22);
            this.btnRefreshFw.TabIndex = 24;
            this.btnRefreshFw.UseVisualStyleBackColor = true;
            this.btnRefreshFw.Click += new System.EventHandler(this.btnRefreshFw_Click);
            // 
            // pnlOptions
            // 
            this.pnlOptions.AutoSize = true;
            this.pnlOptions.Controls.Add(this.pnlFirmwareFiles);
            this.pnlOptions.Controls.Add(this.pnlLocalCloud);
            this.pnlOptions.Location = new System.Drawing.Point(6, 49);
            this.pnlOptions.Name = "pnlOptions";
            this.pnlOptions.Padding = new System.Windows.Forms.Padding(2);
            this.pnlOptions.Size = new System.Drawing.Size(784, 30);
            this.pnlOptions.TabIndex = 17;
            this.pnlOptions.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlOptions_Paint);
            // 
            // pnlFirmwareFiles
            // 
            this.pnlFirmwareFiles.AutoSize = true;
            this.pnlFirmwareFiles.Controls.Add(this.optFirmware_One);
            this.pnlFirmwareFiles.Controls.Add(this.optFirmware_Many);
            this.pnlFirmwareFiles.Location = new System.Drawing.Point(5, 2);
            this.pnlFirmwareFiles.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.pnlFirmwareFiles.Name = "pnlFirmwareFiles";
            this.pnlFirmwareFiles.Size = new System.Drawing.Size(349, 23);
            this.pnlFirmwareFiles.TabIndex = 0;
            // 
            // optFirmware_One
            // 
            this.optFirmware_One.AutoSize = true;
            this.optFirmware_One.Checked = true;
            this.optFirmware_One.Location = new System.Drawing.Point(3, 3);
            this.optFirmware_One.Name = "optFirmware_One";
            this.optFirmware_One.Size = new System.Drawing.Size(129, 17);
            this.optFirmware_One.TabIndex = 3;
            this.optFirmware_One.TabStop = true;
            this.optFirmware_One.Text = "Use one Firmware File";
            this.optFirmware_One.UseVisualStyleBackColor = true;
            this.optFirmware_One.CheckedChanged += new System.EventHandler(this.optFirmware_One_CheckedChanged);
            // 
            // optFirmware_Many
            // 
            this.optFirmware_Many.AutoSize = true;
            this.optFirmware_Many.Location = new System.Drawing.Point(145, 3);
            this.optFirmware_Many.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
            this.optFirmware_Many.Name = "optFirmware_Many";
            this.optFirmware_Many.Size = new System.Drawing.Size(201, 17);
            this.optFirmware_Many.TabIndex = 2;
            this.optFirmware_Many.Text = "Use smaller but multiple Firmware files";
            this.optFirmware_Many.UseVisualStyleBackColor = true;
            this.optFirmware_Many.CheckedChanged += new System.EventHandler(this.optFirmware_Many_CheckedChanged);
            // 
            // pnlLocalCloud
            // 
            this.pnlLocalCloud.AutoSize = true;
            this.pnlLocalCloud.Controls.Add(this.optLoadCloud);
            this.pnlLocalCloud.Controls.Add(this.optLoadLocal);
            this.pnlLocalCloud.Location = new System.Drawing.Point(387, 2);
            this.pnlLocalCloud.Margin = new System.Windows.Forms.Padding(30, 0, 3, 3);
            this.pnlLocalCloud.Name = "pnlLocalCloud";
            this.pnlLocalCloud.Size = new System.Drawing.Size(228, 23);
            this.pnlLocalCloud.TabIndex = 1;
            // 
            // optLoadCloud
            // 
            this.optLoadCloud.AutoSize = true;
            this.optLoadCloud.Checked = true;
            this.optLoadCloud.Location = new System.Drawing.Point(3, 3);
            this.optLoadCloud.Name = "optLoadCloud";
            this.optLoadCloud.Size = new System.Drawing.Size(105, 17);
            this.optLoadCloud.TabIndex = 3;
            this.optLoadCloud.TabStop = true;
            this.optLoadCloud.Text = "Load From Cloud";
            this.optLoadCloud.UseVisualStyleBackColor = true;
            this.optLoadCloud.CheckedChanged += new System.EventHandler(this.optLoadCloud_CheckedChanged);
            // 
            // optLoadLocal
            // 
            this.optLoadLocal.AutoSize = true;
            this.optLoadLocal.Location = new System.Drawing.Point(121, 3);
            this.optLoadLocal.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
            this.optLoadLocal.Name = "optLoadLocal";
            this.optLoadLocal.Size = new System.Drawing.Size(104, 17);
            this.optLoadLocal.TabIndex = 2;
            this.optLoadLocal.Text = "Load From Local";
            this.optLoadLocal.UseVisualStyleBackColor = true;
            this.optLoadLocal.CheckedChanged += new System.EventHandler(this.optLoadLocal_CheckedChanged);
            // 
            // txtFirmwareOutput
            // 
            this.txtFirmwareOutput.BackColor = System.Drawing.SystemColors.Window;
            this.txtFirmwareOutput.Dock = System.Windows.Forms.DockStyle.Right;
            this.txtFirmwareOutput.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtFirmwareOutput.Location = new System.Drawing.Point(839, 3);
            this.txtFirmwareOutput.Multiline = true;
            this.txtFirmwareOutput.Name = "txtFirmwareOutput";
            this.txtFirmwareOutput.ReadOnly = true;
            this.txtFirmwareOutput.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtFirmwareOutput.Size = new System.Drawing.Size(264, 388);
            this.txtFirmwareOutput.TabIndex = 15;
            // 
            // pnlFirmwareBlocks
            // 
            this.pnlFirmwareBlocks.AutoSize = true;
            this.pnlFirmwareBlocks.Controls.Add(this.lblNumChunks);
            this.pnlFirmwareBlocks.Controls.Add(this.cboFirmwareBlocks);
            this.pnlFirmwareBlocks.Location = new System.Drawing.Point(6, 87);
            this.pnlFirmwareBlocks.Margin = new System.Windows.Forms.Padding(3, 20, 3, 3);
            this.pnlFirmwareBlocks.Name = "pnlFirmwareBlocks";
            this.pnlFirmwareBlocks.Padding = new System.Windows.Forms.Padding(2);
            this.pnlFirmwareBlocks.Size = new System.Drawing.Size(784, 30);
            this.pnlFirmwareBlocks.TabIndex = 16;
            // 
            // lblNumChunks
            // 
            this.lblNumChunks.AutoSize = true;
            this.lblNumChunks.Location = new System.Drawing.Point(5, 2);
            this.lblNumChunks.Name = "lblNumChunks";
            this.lblNumChunks.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.lblNumChunks.Size = new System.Drawing.Size(519, 18);
            this.lblNumChunks.TabIndex = 8;
            this.lblNumChunks.Text = "How many blocks do you want to download at the same time? (each block is aproxima" +
    "tely 600 bytes, limit 20)";
            // 
            // cboFirmwareBlocks
            // 
            this.cboFirmwareBlocks.Location = new System.Drawing.Point(530, 5);
            this.cboFirmwareBlocks.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.cboFirmwareBlocks.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.cboFirmwareBlocks.Name = "cboFirmwareBlocks";
            this.cboFirmwareBlocks.Size = new System.Drawing.Size(61, 20);
            this.cboFirmwareBlocks.TabIndex = 13;
            this.cboFirmwareBlocks.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // btnSwap
            // 
            this.btnSwap.Enabled = false;
            this.btnSwap.Location = new System.Drawing.Point(276, 215);
            this.btnSwap.Name = "btnSwap";
            this.btnSwap.Size = new System.Drawing.Size(224, 40);
            this.btnSwap.TabIndex = 4;
            this.btnSwap.Text = "Step 2: Swap Partition";
            this.btnSwap.UseVisualStyleBackColor = true;
            this.btnSwap.Click += new System.EventHandler(this.btnSwap_Click);
            // 
            // btnLoadFirmwareFile
            // 
            this.btnLoadFirmwareFile.Location = new System.Drawing.Point(276, 169);
            this.btnLoadFirmwareFile.Name = "btnLoadFirmwareFile";
            this.btnLoadFirmwareFile.Size = new System.Drawing.Size(224, 40);
            this.btnLoadFirmwareFile.TabIndex = 1;
            this.btnLoadFirmwareFile.Text = "Step 1: Flash Firmware";
            this.btnLoadFirmwareFile.UseVisualStyleBackColor = true;
            this.btnLoadFirmwareFile.Click += new System.EventHandler(this.btnLoadFirmwareFile_Click);
            // 
            // tabConfigFileDownload
            // 
            this.tabConfigFileDownload.Controls.Add(this.pnlMainBox);
            this.tabConfigFileDownload.Location = new System.Drawing.Point(4, 22);
            this.tabConfigFileDownload.Name = "tabConfigFileDownload";
            this.tabConfigFileDownload.Size = new System.Drawing.Size(1106, 394);
            this.tabConfigFileDownload.TabIndex = 2;
            this.tabConfigFileDownload.Text = "Config File Download / PID Reader";
            this.tabConfigFileDownload.UseVisualStyleBackColor = true;
            // 
            // pnlMainBox
            // 
            this.pnlMainBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlMainBox.Controls.Add(this.btnReadPIDsOnce);
            this.pnlMainBox.Controls.Add(this.pnlDemoFile);
            this.pnlMainBox.Controls.Add(this.btnExportValues);
            this.pnlMainBox.Controls.Add(this.btnResetConfigFile);
            this.pnlMainBox.Controls.Add(this.label8);
            this.pnlMainBox.Controls.Add(this.label7);
            this.pnlMainBox.Controls.Add(this.lblStatus_VehicleSpeed);
            this.pnlMainBox.Controls.Add(this.lblStatus_Ignition);
            this.pnlMainBox.Controls.Add(this.btnCheckVehicleInMotion);
            this.pnlMainBox.Controls.Add(this.btnCheckIgnitionStatus);
            this.pnlMainBox.Controls.Add(this.btnAnalyzeObdPort);
            this.pnlMainBox.Controls.Add(this.btnGetAvailablePIDs);
            this.pnlMainBox.Controls.Add(this.btnReadPIDs);
            this.pnlMainBox.Controls.Add(this.lblConfigFileStatus);
            this.pnlMainBox.Controls.Add(this.label5);
            this.pnlMainBox.Controls.Add(this.btnDownloadConfigFile);
            this.pnlMainBox.Controls.Add(this.lvPidReadings);
            this.pnlMainBox.Controls.Add(this.btnTransferFile);
            this.pnlMainBox.Controls.Add(this.btnReadVIN);
            this.pnlMainBox.Location = new System.Drawing.Point(6, -2);
            this.pnlMainBox.Name = "pnlMainBox";
            this.pnlMainBox.Size = new System.Drawing.Size(1093, 393);
            this.pnlMainBox.TabIndex = 0;
            this.pnlMainBox.TabStop = false;
            // 
            // btnReadPIDsOnce
            // 
            this.btnReadPIDsOnce.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnReadPIDsOnce.Location = new System.Drawing.Point(508, 86);
            this.btnReadPIDsOnce.Name = "btnReadPIDsOnce";
            this.btnReadPIDsOnce.Size = new System.Drawing.Size(183, 28);
            this.btnReadPIDsOnce.TabIndex = 136;
            this.btnReadPIDsOnce.Text = "Read PIDs &Once";
            this.btnReadPIDsOnce.UseVisualStyleBackColor = true;
            this.btnReadPIDsOnce.Click += new System.EventHandler(this.btnReadPIDsOnce_Click);
            // 
            // pnlDemoFile
            // 
            this.pnlDemoFile.AutoSize = true;
            this.pnlDemoFile.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlDemoFile.Controls.Add(this.rbDemoConfig);
            this.pnlDemoFile.Controls.Add(this.rbPermanentConfig);
            this.pnlDemoFile.Location = new System.Drawing.Point(155, 72);
            this.pnlDemoFile.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.pnlDemoFile.Name = "pnlDemoFile";
            this.pnlDemoFile.Padding = new System.Windows.Forms.Padding(15, 0, 0, 0);
            this.pnlDemoFile.Size = new System.Drawing.Size(167, 25);
            this.pnlDemoFile.TabIndex = 135;
            // 
            // rbDemoConfig
            // 
            this.rbDemoConfig.AutoSize = true;
            this.rbDemoConfig.Checked = true;
            this.rbDemoConfig.Location = new System.Drawing.Point(18, 3);
            this.rbDemoConfig.Name = "rbDemoConfig";
            this.rbDemoConfig.Size = new System.Drawing.Size(53, 17);
            this.rbDemoConfig.TabIndex = 10;
            this.rbDemoConfig.TabStop = true;
            this.rbDemoConfig.Text = "Demo";
            this.rbDemoConfig.UseVisualStyleBackColor = true;
            // 
            // rbPermanentConfig
            // 
            this.rbPermanentConfig.AutoSize = true;
            this.rbPermanentConfig.Location = new System.Drawing.Point(84, 3);
            this.rbPermanentConfig.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
            this.rbPermanentConfig.Name = "rbPermanentConfig";
            this.rbPermanentConfig.Size = new System.Drawing.Size(68, 17);
            this.rbPermanentConfig.TabIndex = 11;
            this.rbPermanentConfig.TabStop = true;
            this.rbPermanentConfig.Text = "Licensed";
            this.rbPermanentConfig.UseVisualStyleBackColor = true;
            this.rbPermanentConfig.CheckedChanged += new System.EventHandler(this.rbPermanentConfig_CheckedChanged);
            // 
            // btnExportValues
            // 
            this.btnExportValues.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExportValues.Enabled = false;
            this.btnExportValues.Location = new System.Drawing.Point(993, 365);
            this.btnExportValues.Name = "btnExportValues";
            this.btnExportValues.Size = new System.Drawing.Size(93, 23);
            this.btnExportValues.TabIndex = 21;
            this.btnExportValues.Text = "Export Values";
            this.btnExportValues.UseVisualStyleBackColor = true;
            this.btnExportValues.Click += new System.EventHandler(this.btnExportValues_Click);
            // 
            // btnResetConfigFile
            // 
            this.btnResetConfigFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnResetConfigFile.Location = new System.Drawing.Point(338, 68);
            this.btnResetConfigFile.Name = "btnResetConfigFile";
            this.btnResetConfigFile.Size = new System.Drawing.Size(155, 46);
            this.btnResetConfigFile.TabIndex = 13;
            this.btnResetConfigFile.Text = "&Erase \r\nConfiguration File";
            this.btnResetConfigFile.UseVisualStyleBackColor = true;
            this.btnResetConfigFile.Click += new System.EventHandler(this.btnResetConfigFile_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.label8.Location = new System.Drawing.Point(905, 58);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(140, 16);
            this.label8.TabIndex = 131;
            this.label8.Text = "Vehicle Speed Status:";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.label7.Location = new System.Drawing.Point(737, 58);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(93, 16);
            this.label7.TabIndex = 130;
            this.label7.Text = "Ignition Status:";
            // 
            // lblStatus_VehicleSpeed
            // 
            this.lblStatus_VehicleSpeed.AutoSize = true;
            this.lblStatus_VehicleSpeed.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.lblStatus_VehicleSpeed.Location = new System.Drawing.Point(905, 86);
            this.lblStatus_VehicleSpeed.Name = "lblStatus_VehicleSpeed";
            this.lblStatus_VehicleSpeed.Size = new System.Drawing.Size(15, 16);
            this.lblStatus_VehicleSpeed.TabIndex = 129;
            this.lblStatus_VehicleSpeed.Text = "?";
            // 
            // lblStatus_Ignition
            // 
            this.lblStatus_Ignition.AutoSize = true;
            this.lblStatus_Ignition.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.lblStatus_Ignition.Location = new System.Drawing.Point(737, 86);
            this.lblStatus_Ignition.Name = "lblStatus_Ignition";
            this.lblStatus_Ignition.Size = new System.Drawing.Size(15, 16);
            this.lblStatus_Ignition.TabIndex = 128;
            this.lblStatus_Ignition.Text = "?";
            // 
            // btnCheckVehicleInMotion
            // 
            this.btnCheckVehicleInMotion.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnCheckVehicleInMotion.Location = new System.Drawing.Point(898, 20);
            this.btnCheckVehicleInMotion.Name = "btnCheckVehicleInMotion";
            this.btnCheckVehicleInMotion.Size = new System.Drawing.Size(166, 28);
            this.btnCheckVehicleInMotion.TabIndex = 19;
            this.btnCheckVehicleInMotion.Text = "Check Vehicle In Motion";
            this.btnCheckVehicleInMotion.UseVisualStyleBackColor = true;
            this.btnCheckVehicleInMotion.Click += new System.EventHandler(this.btnCheckVehicleInMotion_Click);
            // 
            // btnCheckIgnitionStatus
            // 
            this.btnCheckIgnitionStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnCheckIgnitionStatus.Location = new System.Drawing.Point(726, 20);
            this.btnCheckIgnitionStatus.Name = "btnCheckIgnitionStatus";
            this.btnCheckIgnitionStatus.Size = new System.Drawing.Size(166, 28);
            this.btnCheckIgnitionStatus.TabIndex = 18;
            this.btnCheckIgnitionStatus.Text = "Check Ignition Status";
            this.btnCheckIgnitionStatus.UseVisualStyleBackColor = true;
            this.btnCheckIgnitionStatus.Click += new System.EventHandler(this.btnCheckIgnitionStatus_Click);
            // 
            // btnAnalyzeObdPort
            // 
            this.btnAnalyzeObdPort.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnAnalyzeObdPort.Location = new System.Drawing.Point(6, 86);
            this.btnAnalyzeObdPort.Name = "btnAnalyzeObdPort";
            this.btnAnalyzeObdPort.Size = new System.Drawing.Size(128, 28);
            this.btnAnalyzeObdPort.TabIndex = 8;
            this.btnAnalyzeObdPort.Text = "Analyze OBD port";
            this.btnAnalyzeObdPort.UseVisualStyleBackColor = true;
            this.btnAnalyzeObdPort.Click += new System.EventHandler(this.btnAnalyzeObdPort_Click);
            // 
            // btnGetAvailablePIDs
            // 
            this.btnGetAvailablePIDs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnGetAvailablePIDs.Location = new System.Drawing.Point(508, 20);
            this.btnGetAvailablePIDs.Name = "btnGetAvailablePIDs";
            this.btnGetAvailablePIDs.Size = new System.Drawing.Size(183, 28);
            this.btnGetAvailablePIDs.TabIndex = 14;
            this.btnGetAvailablePIDs.Text = "&Get Available PIDs";
            this.btnGetAvailablePIDs.UseVisualStyleBackColor = true;
            this.btnGetAvailablePIDs.Click += new System.EventHandler(this.btnGetAvailablePIDs_Click);
            // 
            // btnReadPIDs
            // 
            this.btnReadPIDs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnReadPIDs.Location = new System.Drawing.Point(508, 53);
            this.btnReadPIDs.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.btnReadPIDs.Name = "btnReadPIDs";
            this.btnReadPIDs.Size = new System.Drawing.Size(183, 28);
            this.btnReadPIDs.TabIndex = 15;
            this.btnReadPIDs.Text = "Read &PIDs Continuously";
            this.btnReadPIDs.UseVisualStyleBackColor = true;
            this.btnReadPIDs.Click += new System.EventHandler(this.btnReadPIDs_Click);
            // 
            // lblConfigFileStatus
            // 
            this.lblConfigFileStatus.AutoSize = true;
            this.lblConfigFileStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.lblConfigFileStatus.Location = new System.Drawing.Point(208, 102);
            this.lblConfigFileStatus.Name = "lblConfigFileStatus";
            this.lblConfigFileStatus.Size = new System.Drawing.Size(84, 16);
            this.lblConfigFileStatus.TabIndex = 10;
            this.lblConfigFileStatus.Text = "<File Status>";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.label5.Location = new System.Drawing.Point(155, 102);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(48, 16);
            this.label5.TabIndex = 9;
            this.label5.Text = "Status:";
            // 
            // btnDownloadConfigFile
            // 
            this.btnDownloadConfigFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnDownloadConfigFile.Location = new System.Drawing.Point(155, 20);
            this.btnDownloadConfigFile.Name = "btnDownloadConfigFile";
            this.btnDownloadConfigFile.Size = new System.Drawing.Size(167, 49);
            this.btnDownloadConfigFile.TabIndex = 9;
            this.btnDownloadConfigFile.Text = "D&ownload \r\nConfiguration File";
            this.btnDownloadConfigFile.UseVisualStyleBackColor = true;
            this.btnDownloadConfigFile.Click += new System.EventHandler(this.btnDownloadConfigFile_Click);
            // 
            // lvPidReadings
            // 
            this.lvPidReadings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvPidReadings.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lvPidReadings.CheckBoxes = true;
            this.lvPidReadings.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colId,
            this.colDescription,
            this.colValue,
            this.colUnScaledValue,
            this.colUnit,
            this.colUnitid,
            this.colScalingFactor,
            this.colScalingInfo,
            this.colMaxTimeout,
            this.colErrorCode});
            this.lvPidReadings.ContextMenuStrip = this.mnuList;
            this.lvPidReadings.Enabled = false;
            this.lvPidReadings.HideSelection = false;
            this.lvPidReadings.Location = new System.Drawing.Point(6, 126);
            this.lvPidReadings.Name = "lvPidReadings";
            this.lvPidReadings.Size = new System.Drawing.Size(1081, 235);
            this.lvPidReadings.TabIndex = 20;
            this.lvPidReadings.UseCompatibleStateImageBehavior = false;
            this.lvPidReadings.View = System.Windows.Forms.View.Details;
            // 
            // colId
            // 
            this.colId.Text = "ID";
            this.colId.Width = 40;
            // 
            // colDescription
            // 
            this.colDescription.Text = "Description";
            this.colDescription.Width = 280;
            // 
            // colValue
            // 
            this.colValue.Text = "Value";
            this.colValue.Width = 100;
            // 
            // colUnScaledValue
            // 
            this.colUnScaledValue.Text = "Value (not scaled)";
            this.colUnScaledValue.Width = 100;
            // 
            // colUnit
            // 
            this.colUnit.Text = "Unit";
            // 
            // colUnitid
            // 
            this.colUnitid.Text = "Unit Id";
            // 
            // colScalingFactor
            // 
            this.colScalingFactor.Text = "Scaling Factor";
            this.colScalingFactor.Width = 80;
            // 
            // colScalingInfo
            // 
            this.colScalingInfo.Text = "Scaling Info";
            this.colScalingInfo.Width = 140;
            // 
            // colMaxTimeout
            // 
            this.colMaxTimeout.Text = "Timeout";
            this.colMaxTimeout.Width = 50;
            // 
            // colErrorCode
            // 
            this.colErrorCode.Text = "Error Code";
            this.colErrorCode.Width = 150;
            // 
            // mnuList
            // 
            this.mnuList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuSelectAll,
            this.mnuSelectNone});
            this.mnuList.Name = "mnuList";
            this.mnuList.Size = new System.Drawing.Size(138, 48);
            this.mnuList.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.mnuList_ItemClicked);
            // 
            // mnuSelectAll
            // 
            this.mnuSelectAll.Name = "mnuSelectAll";
            this.mnuSelectAll.Size = new System.Drawing.Size(137, 22);
            this.mnuSelectAll.Text = "Select All";
            // 
            // mnuSelectNone
            // 
            this.mnuSelectNone.Name = "mnuSelectNone";
            this.mnuSelectNone.Size = new System.Drawing.Size(137, 22);
            this.mnuSelectNone.Text = "Select None";
            // 
            // btnTransferFile
            // 
            this.btnTransferFile.Enabled = false;
            this.btnTransferFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnTransferFile.Location = new System.Drawing.Point(338, 20);
            this.btnTransferFile.Name = "btnTransferFile";
            this.btnTransferFile.Size = new System.Drawing.Size(155, 42);
            this.btnTransferFile.TabIndex = 12;
            this.btnTransferFile.Text = "&Transfer\r\nConfiguration File";
            this.btnTransferFile.UseVisualStyleBackColor = true;
            this.btnTransferFile.Click += new System.EventHandler(this.btnTransferFile_Click);
            // 
            // btnReadVIN
            // 
            this.btnReadVIN.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnReadVIN.Location = new System.Drawing.Point(6, 19);
            this.btnReadVIN.Name = "btnReadVIN";
            this.btnReadVIN.Size = new System.Drawing.Size(128, 55);
            this.btnReadVIN.TabIndex = 7;
            this.btnReadVIN.Text = "&Read VIN";
            this.btnReadVIN.UseVisualStyleBackColor = true;
            this.btnReadVIN.Click += new System.EventHandler(this.btnReadVIN_Click);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.Controls.Add(this.label1);
            this.flowLayoutPanel1.Controls.Add(this.rbKm);
            this.flowLayoutPanel1.Controls.Add(this.rbMile);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(509, 482);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(30, 0, 3, 3);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(183, 23);
            this.flowLayoutPanel1.TabIndex = 132;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(5, 5);
            this.label1.Margin = new System.Windows.Forms.Padding(5);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 13);
            this.label1.TabIndex = 136;
            this.label1.Text = "Display in:";
            // 
            // rbKm
            // 
            this.rbKm.AutoSize = true;
            this.rbKm.Checked = true;
            this.rbKm.Location = new System.Drawing.Point(68, 3);
            this.rbKm.Name = "rbKm";
            this.rbKm.Size = new System.Drawing.Size(39, 17);
            this.rbKm.TabIndex = 16;
            this.rbKm.TabStop = true;
            this.rbKm.Text = "km";
            this.rbKm.UseVisualStyleBackColor = true;
            this.rbKm.CheckedChanged += new System.EventHandler(this.rbKm_CheckedChanged);
            // 
            // rbMile
            // 
            this.rbMile.AutoSize = true;
            this.rbMile.Location = new System.Drawing.Point(120, 3);
            this.rbMile.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
            this.rbMile.Name = "rbMile";
            this.rbMile.Size = new System.Drawing.Size(48, 17);
            this.rbMile.TabIndex = 17;
            this.rbMile.TabStop = true;
            this.rbMile.Text = "miles";
            this.rbMile.UseVisualStyleBackColor = true;
            this.rbMile.CheckedChanged += new System.EventHandler(this.rbMile_CheckedChanged);
            // 
            // tabContainer
            // 
            this.tabContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabContainer.Controls.Add(this.tabConfigFileDownload);
            this.tabContainer.Controls.Add(this.tabDtcReading);
            this.tabContainer.Controls.Add(this.tabOBD2PIDs);
            this.tabContainer.Controls.Add(this.tabPage1);
            this.tabContainer.Controls.Add(this.tabLowPowerModes);
            this.tabContainer.Controls.Add(this.tabScripts);
            this.tabContainer.Controls.Add(this.tabSpecialCommands);
            this.tabContainer.Controls.Add(this.tabSimulation);
            this.tabContainer.Location = new System.Drawing.Point(12, 57);
            this.tabContainer.Name = "tabContainer";
            this.tabContainer.SelectedIndex = 0;
            this.tabContainer.Size = new System.Drawing.Size(1114, 420);
            this.tabContainer.TabIndex = 5;
            // 
            // tabDtcReading
            // 
            this.tabDtcReading.Controls.Add(this.btnReadObd2HistoricDtcs);
            this.tabDtcReading.Controls.Add(this.btnEraseObd2Dtcs);
            this.tabDtcReading.Controls.Add(this.btnReadObd2PendingDtcs);
            this.tabDtcReading.Controls.Add(this.btnReadObd2Dtcs);
            this.tabDtcReading.Controls.Add(this.textBox1);
            this.tabDtcReading.Location = new System.Drawing.Point(4, 22);
            this.tabDtcReading.Name = "tabDtcReading";
            this.tabDtcReading.Size = new System.Drawing.Size(1106, 394);
            this.tabDtcReading.TabIndex = 6;
            this.tabDtcReading.Text = "OBD2 DTC Read & Erase";
            this.tabDtcReading.UseVisualStyleBackColor = true;
            // 
            // btnReadObd2HistoricDtcs
            // 
            this.btnReadObd2HistoricDtcs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnReadObd2HistoricDtcs.Location = new System.Drawing.Point(438, 22);
            this.btnReadObd2HistoricDtcs.Name = "btnReadObd2HistoricDtcs";
            this.btnReadObd2HistoricDtcs.Size = new System.Drawing.Size(198, 50);
            this.btnReadObd2HistoricDtcs.TabIndex = 130;
            this.btnReadObd2HistoricDtcs.Text = "Read OBD2 Historic DTCs";
            this.btnReadObd2HistoricDtcs.UseVisualStyleBackColor = true;
            this.btnReadObd2HistoricDtcs.Click += new System.EventHandler(this.btnReadObd2HistoricDtcs_Click);
            // 
            // btnEraseObd2Dtcs
            // 
            this.btnEraseObd2Dtcs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnEraseObd2Dtcs.Location = new System.Drawing.Point(872, 22);
            this.btnEraseObd2Dtcs.Name = "btnEraseObd2Dtcs";
            this.btnEraseObd2Dtcs.Size = new System.Drawing.Size(198, 50);
            this.btnEraseObd2Dtcs.TabIndex = 129;
            this.btnEraseObd2Dtcs.Text = "Erase DTCs";
            this.btnEraseObd2Dtcs.UseVisualStyleBackColor = true;
            this.btnEraseObd2Dtcs.Click += new System.EventHandler(this.btnEraseObd2Dtcs_Click);
            // 
            // btnReadObd2PendingDtcs
            // 
            this.btnReadObd2PendingDtcs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnReadObd2PendingDtcs.Location = new System.Drawing.Point(230, 22);
            this.btnReadObd2PendingDtcs.Name = "btnReadObd2PendingDtcs";
            this.btnReadObd2PendingDtcs.Size = new System.Drawing.Size(198, 50);
            this.btnReadObd2PendingDtcs.TabIndex = 128;
            this.btnReadObd2PendingDtcs.Text = "Read OBD2 Pending DTCs";
            this.btnReadObd2PendingDtcs.UseVisualStyleBackColor = true;
            this.btnReadObd2PendingDtcs.Click += new System.EventHandler(this.btnReadObd2PendingDtcs_Click);
            // 
            // btnReadObd2Dtcs
            // 
            this.btnReadObd2Dtcs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnReadObd2Dtcs.Location = new System.Drawing.Point(26, 22);
            this.btnReadObd2Dtcs.Name = "btnReadObd2Dtcs";
            this.btnReadObd2Dtcs.Size = new System.Drawing.Size(198, 50);
            this.btnReadObd2Dtcs.TabIndex = 127;
            this.btnReadObd2Dtcs.Text = "Read OBD2 DTCs";
            this.btnReadObd2Dtcs.UseVisualStyleBackColor = true;
            this.btnReadObd2Dtcs.Click += new System.EventHandler(this.btnReadObd2Dtcs_Click);
            // 
            // textBox1
            // 
            this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox1.BackColor = System.Drawing.SystemColors.Window;
            this.textBox1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.textBox1.Location = new System.Drawing.Point(3, 101);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox1.Size = new System.Drawing.Size(1096, 290);
            this.textBox1.TabIndex = 9;
            // 
            // tabOBD2PIDs
            // 
            this.tabOBD2PIDs.Controls.Add(this.cbOBD2Pids);
            this.tabOBD2PIDs.Controls.Add(this.btnCheckAvailableOBD2PIDs);
            this.tabOBD2PIDs.Controls.Add(this.btnReadObd2Pids);
            this.tabOBD2PIDs.Controls.Add(this.txtOBDPIDoutput);
            this.tabOBD2PIDs.Location = new System.Drawing.Point(4, 22);
            this.tabOBD2PIDs.Name = "tabOBD2PIDs";
            this.tabOBD2PIDs.Size = new System.Drawing.Size(1106, 394);
            this.tabOBD2PIDs.TabIndex = 11;
            this.tabOBD2PIDs.Text = "OBD2 PIDs";
            this.tabOBD2PIDs.UseVisualStyleBackColor = true;
            // 
            // cbOBD2Pids
            // 
            this.cbOBD2Pids.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbOBD2Pids.Enabled = false;
            this.cbOBD2Pids.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.cbOBD2Pids.FormattingEnabled = true;
            this.cbOBD2Pids.Location = new System.Drawing.Point(491, 35);
            this.cbOBD2Pids.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.cbOBD2Pids.Name = "cbOBD2Pids";
            this.cbOBD2Pids.Size = new System.Drawing.Size(106, 28);
            this.cbOBD2Pids.TabIndex = 131;
            // 
            // btnCheckAvailableOBD2PIDs
            // 
            this.btnCheckAvailableOBD2PIDs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnCheckAvailableOBD2PIDs.Location = new System.Drawing.Point(22, 24);
            this.btnCheckAvailableOBD2PIDs.Name = "btnCheckAvailableOBD2PIDs";
            this.btnCheckAvailableOBD2PIDs.Size = new System.Drawing.Size(202, 50);
            this.btnCheckAvailableOBD2PIDs.TabIndex = 130;
            this.btnCheckAvailableOBD2PIDs.Text = "Check Available OBD2 PIDs";
            this.btnCheckAvailableOBD2PIDs.UseVisualStyleBackColor = true;
            this.btnCheckAvailableOBD2PIDs.Click += new System.EventHandler(this.btnCheckAvailableOBD2PIDs_Click);
            // 
            // btnReadObd2Pids
            // 
            this.btnReadObd2Pids.Enabled = false;
            this.btnReadObd2Pids.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnReadObd2Pids.Location = new System.Drawing.Point(305, 24);
            this.btnReadObd2Pids.Name = "btnReadObd2Pids";
            this.btnReadObd2Pids.Size = new System.Drawing.Size(162, 50);
            this.btnReadObd2Pids.TabIndex = 129;
            this.btnReadObd2Pids.Text = "Read OBD2 PID";
            this.btnReadObd2Pids.UseVisualStyleBackColor = true;
            this.btnReadObd2Pids.Click += new System.EventHandler(this.btnReadObd2Pids_Click);
            // 
            // txtOBDPIDoutput
            // 
            this.txtOBDPIDoutput.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtOBDPIDoutput.BackColor = System.Drawing.SystemColors.Window;
            this.txtOBDPIDoutput.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtOBDPIDoutput.Location = new System.Drawing.Point(5, 92);
            this.txtOBDPIDoutput.Multiline = true;
            this.txtOBDPIDoutput.Name = "txtOBDPIDoutput";
            this.txtOBDPIDoutput.ReadOnly = true;
            this.txtOBDPIDoutput.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtOBDPIDoutput.Size = new System.Drawing.Size(1096, 290);
            this.txtOBDPIDoutput.TabIndex = 128;
            // 
            // tabLowPowerModes
            // 
            this.tabLowPowerModes.Controls.Add(this.chkPreconditionIgnitionOff);
            this.tabLowPowerModes.Controls.Add(this.chkPreconditionNoCanActivity);
            this.tabLowPowerModes.Controls.Add(this.btnWakeUp);
            this.tabLowPowerModes.Controls.Add(this.chWakeOnCan);
            this.tabLowPowerModes.Controls.Add(this.chWakeOnBattChange);
            this.tabLowPowerModes.Controls.Add(this.btnGoToSleep);
            this.tabLowPowerModes.Location = new System.Drawing.Point(4, 22);
            this.tabLowPowerModes.Name = "tabLowPowerModes";
            this.tabLowPowerModes.Padding = new System.Windows.Forms.Padding(3);
            this.tabLowPowerModes.Size = new System.Drawing.Size(1106, 394);
            this.tabLowPowerModes.TabIndex = 7;
            this.tabLowPowerModes.Text = "Low Power Modes";
            this.tabLowPowerModes.UseVisualStyleBackColor = true;
            // 
            // chkPreconditionIgnitionOff
            // 
            this.chkPreconditionIgnitionOff.AutoSize = true;
            this.chkPreconditionIgnitionOff.Checked = true;
            this.chkPreconditionIgnitionOff.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkPreconditionIgnitionOff.Location = new System.Drawing.Point(549, 60);
            this.chkPreconditionIgnitionOff.Name = "chkPreconditionIgnitionOff";
            this.chkPreconditionIgnitionOff.Size = new System.Drawing.Size(145, 17);
            this.chkPreconditionIgnitionOff.TabIndex = 6;
            this.chkPreconditionIgnitionOff.Text = "Precondition Ignition OFF";
            this.chkPreconditionIgnitionOff.UseVisualStyleBackColor = true;
            // 
            // chkPreconditionNoCanActivity
            // 
            this.chkPreconditionNoCanActivity.AutoSize = true;
            this.chkPreconditionNoCanActivity.Checked = true;
            this.chkPreconditionNoCanActivity.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkPreconditionNoCanActivity.Location = new System.Drawing.Point(549, 37);
            this.chkPreconditionNoCanActivity.Name = "chkPreconditionNoCanActivity";
            this.chkPreconditionNoCanActivity.Size = new System.Drawing.Size(183, 17);
            this.chkPreconditionNoCanActivity.TabIndex = 5;
            this.chkPreconditionNoCanActivity.Text = "Precondition No CAN bus activity";
            this.chkPreconditionNoCanActivity.UseVisualStyleBackColor = true;
            // 
            // btnWakeUp
            // 
            this.btnWakeUp.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnWakeUp.Location = new System.Drawing.Point(42, 101);
            this.btnWakeUp.Name = "btnWakeUp";
            this.btnWakeUp.Size = new System.Drawing.Size(176, 55);
            this.btnWakeUp.TabIndex = 4;
            this.btnWakeUp.Text = "Wake Up";
            this.btnWakeUp.UseVisualStyleBackColor = true;
            this.btnWakeUp.Click += new System.EventHandler(this.btnWakeUp_Click);
            // 
            // chWakeOnCan
            // 
            this.chWakeOnCan.AutoSize = true;
            this.chWakeOnCan.Checked = true;
            this.chWakeOnCan.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chWakeOnCan.Location = new System.Drawing.Point(251, 60);
            this.chWakeOnCan.Name = "chWakeOnCan";
            this.chWakeOnCan.Size = new System.Drawing.Size(192, 17);
            this.chWakeOnCan.TabIndex = 3;
            this.chWakeOnCan.Text = "Wake up on CAN 6/14 bus activity";
            this.chWakeOnCan.UseVisualStyleBackColor = true;
            // 
            // chWakeOnBattChange
            // 
            this.chWakeOnBattChange.AutoSize = true;
            this.chWakeOnBattChange.Checked = true;
            this.chWakeOnBattChange.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chWakeOnBattChange.Location = new System.Drawing.Point(251, 37);
            this.chWakeOnBattChange.Name = "chWakeOnBattChange";
            this.chWakeOnBattChange.Size = new System.Drawing.Size(200, 17);
            this.chWakeOnBattChange.TabIndex = 2;
            this.chWakeOnBattChange.Text = "Wake up on Battery Voltage Change";
            this.chWakeOnBattChange.UseVisualStyleBackColor = true;
            // 
            // btnGoToSleep
            // 
            this.btnGoToSleep.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnGoToSleep.Location = new System.Drawing.Point(42, 28);
            this.btnGoToSleep.Name = "btnGoToSleep";
            this.btnGoToSleep.Size = new System.Drawing.Size(176, 55);
            this.btnGoToSleep.TabIndex = 1;
            this.btnGoToSleep.Text = "Go To Sleep";
            this.btnGoToSleep.UseVisualStyleBackColor = true;
            this.btnGoToSleep.Click += new System.EventHandler(this.btnGoToSleep_Click);
            // 
            // tabScripts
            // 
            this.tabScripts.Controls.Add(this.grpDTCs);
            this.tabScripts.Controls.Add(this.grpIdent);
            this.tabScripts.Controls.Add(this.btnResetScriptExecution);
            this.tabScripts.Location = new System.Drawing.Point(4, 22);
            this.tabScripts.Name = "tabScripts";
            this.tabScripts.Padding = new System.Windows.Forms.Padding(3);
            this.tabScripts.Size = new System.Drawing.Size(1106, 394);
            this.tabScripts.TabIndex = 9;
            this.tabScripts.Text = "Scripts";
            this.tabScripts.UseVisualStyleBackColor = true;
            // 
            // grpDTCs
            // 
            this.grpDTCs.Controls.Add(this.btnViewDTCsResults);
            this.grpDTCs.Controls.Add(this.btnExecuteDTCs);
            this.grpDTCs.Controls.Add(this.btnProcessDTCsResults);
            this.grpDTCs.Controls.Add(this.btnRequestDTCs);
            this.grpDTCs.Enabled = false;
            this.grpDTCs.Location = new System.Drawing.Point(258, 16);
            this.grpDTCs.Name = "grpDTCs";
            this.grpDTCs.Size = new System.Drawing.Size(236, 372);
            this.grpDTCs.TabIndex = 8;
            this.grpDTCs.TabStop = false;
            this.grpDTCs.Text = "Vehicle DTCs";
            // 
            // btnViewDTCsResults
            // 
            this.btnViewDTCsResults.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.btnViewDTCsResults.Location = new System.Drawing.Point(6, 157);
            this.btnViewDTCsResults.Name = "btnViewDTCsResults";
            this.btnViewDTCsResults.Size = new System.Drawing.Size(224, 40);
            this.btnViewDTCsResults.TabIndex = 7;
            this.btnViewDTCsResults.Text = "View Last DTC Results";
            this.btnViewDTCsResults.UseVisualStyleBackColor = true;
            this.btnViewDTCsResults.Click += new System.EventHandler(this.btnViewDTCsResults_Click);
            // 
            // btnExecuteDTCs
            // 
            this.btnExecuteDTCs.Enabled = false;
            this.btnExecuteDTCs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.btnExecuteDTCs.Location = new System.Drawing.Point(6, 65);
            this.btnExecuteDTCs.Name = "btnExecuteDTCs";
            this.btnExecuteDTCs.Size = new System.Drawing.Size(224, 40);
            this.btnExecuteDTCs.TabIndex = 3;
            this.btnExecuteDTCs.Text = "Execute DTC Script";
            this.btnExecuteDTCs.UseVisualStyleBackColor = true;
            this.btnExecuteDTCs.Click += new System.EventHandler(this.btnExecuteDTCs_Click);
            // 
            // btnProcessDTCsResults
            // 
            this.btnProcessDTCsResults.Enabled = false;
            this.btnProcessDTCsResults.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.btnProcessDTCsResults.Location = new System.Drawing.Point(6, 111);
            this.btnProcessDTCsResults.Name = "btnProcessDTCsResults";
            this.btnProcessDTCsResults.Size = new System.Drawing.Size(224, 40);
            this.btnProcessDTCsResults.TabIndex = 4;
            this.btnProcessDTCsResults.Text = "Process DTC Results";
            this.btnProcessDTCsResults.UseVisualStyleBackColor = true;
            this.btnProcessDTCsResults.Click += new System.EventHandler(this.btnProcessDTCsResults_Click);
            // 
            // btnRequestDTCs
            // 
            this.btnRequestDTCs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.btnRequestDTCs.Location = new System.Drawing.Point(6, 19);
            this.btnRequestDTCs.Name = "btnRequestDTCs";
            this.btnRequestDTCs.Size = new System.Drawing.Size(224, 40);
            this.btnRequestDTCs.TabIndex = 6;
            this.btnRequestDTCs.Text = "Request DTC Script";
            this.btnRequestDTCs.UseVisualStyleBackColor = true;
            this.btnRequestDTCs.Click += new System.EventHandler(this.btnRequestDTCs_Click);
            // 
            // grpIdent
            // 
            this.grpIdent.Controls.Add(this.btnRequestScript);
            this.grpIdent.Controls.Add(this.btnExecuteScript);
            this.grpIdent.Controls.Add(this.btnProcessScriptResults);
            this.grpIdent.Enabled = false;
            this.grpIdent.Location = new System.Drawing.Point(16, 16);
            this.grpIdent.Name = "grpIdent";
            this.grpIdent.Size = new System.Drawing.Size(236, 372);
            this.grpIdent.TabIndex = 7;
            this.grpIdent.TabStop = false;
            this.grpIdent.Text = "Vehicle Identification";
            // 
            // btnRequestScript
            // 
            this.btnRequestScript.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.btnRequestScript.Location = new System.Drawing.Point(6, 19);
            this.btnRequestScript.Name = "btnRequestScript";
            this.btnRequestScript.Size = new System.Drawing.Size(224, 40);
            this.btnRequestScript.TabIndex = 2;
            this.btnRequestScript.Text = "Request Identification Script";
            this.btnRequestScript.UseVisualStyleBackColor = true;
            this.btnRequestScript.Click += new System.EventHandler(this.btnRequestScript_Click);
            // 
            // btnExecuteScript
            // 
            this.btnExecuteScript.Enabled = false;
            this.btnExecuteScript.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.btnExecuteScript.Location = new System.Drawing.Point(6, 65);
            this.btnExecuteScript.Name = "btnExecuteScript";
            this.btnExecuteScript.Size = new System.Drawing.Size(224, 40);
            this.btnExecuteScript.TabIndex = 3;
            this.btnExecuteScript.Text = "Execute Identification Script";
            this.btnExecuteScript.UseVisualStyleBackColor = true;
            this.btnExecuteScript.Click += new System.EventHandler(this.btnExecuteScript_Click);
            // 
            // btnProcessScriptResults
            // 
            this.btnProcessScriptResults.Enabled = false;
            this.btnProcessScriptResults.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.btnProcessScriptResults.Location = new System.Drawing.Point(6, 111);
            this.btnProcessScriptResults.Name = "btnProcessScriptResults";
            this.btnProcessScriptResults.Size = new System.Drawing.Size(224, 40);
            this.btnProcessScriptResults.TabIndex = 4;
            this.btnProcessScriptResults.Text = "Process Identification Results";
            this.btnProcessScriptResults.UseVisualStyleBackColor = true;
            this.btnProcessScriptResults.Click += new System.EventHandler(this.btnProcessScriptResults_Click);
            // 
            // btnResetScriptExecution
            // 
            this.btnResetScriptExecution.Enabled = false;
            this.btnResetScriptExecution.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.btnResetScriptExecution.Location = new System.Drawing.Point(500, 35);
            this.btnResetScriptExecution.Name = "btnResetScriptExecution";
            this.btnResetScriptExecution.Size = new System.Drawing.Size(224, 40);
            this.btnResetScriptExecution.TabIndex = 5;
            this.btnResetScriptExecution.Text = "Reset Any Script Execution";
            this.btnResetScriptExecution.UseVisualStyleBackColor = true;
            this.btnResetScriptExecution.Click += new System.EventHandler(this.btnResetScriptExecution_Click);
            // 
            // tabSpecialCommands
            // 
            this.tabSpecialCommands.Controls.Add(this.cmdActivateNfxMode);
            this.tabSpecialCommands.Controls.Add(this.btnReportConfigFile);
            this.tabSpecialCommands.Controls.Add(this.cmdRestoreCrash);
            this.tabSpecialCommands.Controls.Add(this.cmdCrash);
            this.tabSpecialCommands.Location = new System.Drawing.Point(4, 22);
            this.tabSpecialCommands.Name = "tabSpecialCommands";
            this.tabSpecialCommands.Padding = new System.Windows.Forms.Padding(3);
            this.tabSpecialCommands.Size = new System.Drawing.Size(1106, 394);
            this.tabSpecialCommands.TabIndex = 10;
            this.tabSpecialCommands.Text = "Special Commands";
            this.tabSpecialCommands.UseVisualStyleBackColor = true;
            // 
            // cmdActivateNfxMode
            // 
            this.cmdActivateNfxMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.cmdActivateNfxMode.Location = new System.Drawing.Point(613, 25);
            this.cmdActivateNfxMode.Name = "cmdActivateNfxMode";
            this.cmdActivateNfxMode.Size = new System.Drawing.Size(224, 40);
            this.cmdActivateNfxMode.TabIndex = 6;
            this.cmdActivateNfxMode.Text = "Activate NFX Mode";
            this.cmdActivateNfxMode.UseVisualStyleBackColor = true;
            this.cmdActivateNfxMode.Click += new System.EventHandler(this.cmdActivateNfxMode_Click);
            // 
            // btnReportConfigFile
            // 
            this.btnReportConfigFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.btnReportConfigFile.Location = new System.Drawing.Point(25, 71);
            this.btnReportConfigFile.Name = "btnReportConfigFile";
            this.btnReportConfigFile.Size = new System.Drawing.Size(224, 40);
            this.btnReportConfigFile.TabIndex = 5;
            this.btnReportConfigFile.Text = "Report Config File";
            this.btnReportConfigFile.UseVisualStyleBackColor = true;
            this.btnReportConfigFile.Click += new System.EventHandler(this.btnReportConfigFile_Click);
            // 
            // cmdRestoreCrash
            // 
            this.cmdRestoreCrash.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.cmdRestoreCrash.Location = new System.Drawing.Point(255, 25);
            this.cmdRestoreCrash.Name = "cmdRestoreCrash";
            this.cmdRestoreCrash.Size = new System.Drawing.Size(224, 40);
            this.cmdRestoreCrash.TabIndex = 4;
            this.cmdRestoreCrash.Text = "Restore ZENTAZO from Crash";
            this.cmdRestoreCrash.UseVisualStyleBackColor = true;
            this.cmdRestoreCrash.Click += new System.EventHandler(this.cmdRestoreCrash_Click);
            // 
            // cmdCrash
            // 
            this.cmdCrash.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.cmdCrash.Location = new System.Drawing.Point(25, 25);
            this.cmdCrash.Name = "cmdCrash";
            this.cmdCrash.Size = new System.Drawing.Size(224, 40);
            this.cmdCrash.TabIndex = 3;
            this.cmdCrash.Text = "Crash the ZENTAZO";
            this.cmdCrash.UseVisualStyleBackColor = true;
            this.cmdCrash.Click += new System.EventHandler(this.cmdCrash_Click);
            // 
            // tabSimulation
            // 
            this.tabSimulation.Controls.Add(this.txtSimulationOutput);
            this.tabSimulation.Controls.Add(this.flowLayoutPanel2);
            this.tabSimulation.Location = new System.Drawing.Point(4, 22);
            this.tabSimulation.Name = "tabSimulation";
            this.tabSimulation.Padding = new System.Windows.Forms.Padding(3);
            this.tabSimulation.Size = new System.Drawing.Size(1106, 394);
            this.tabSimulation.TabIndex = 8;
            this.tabSimulation.Text = "Simulation";
            this.tabSimulation.UseVisualStyleBackColor = true;
            // 
            // txtSimulationOutput
            // 
            this.txtSimulationOutput.BackColor = System.Drawing.SystemColors.Window;
            this.txtSimulationOutput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtSimulationOutput.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.txtSimulationOutput.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtSimulationOutput.Location = new System.Drawing.Point(3, 41);
            this.txtSimulationOutput.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtSimulationOutput.Multiline = true;
            this.txtSimulationOutput.Name = "txtSimulationOutput";
            this.txtSimulationOutput.ReadOnly = true;
            this.txtSimulationOutput.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSimulationOutput.Size = new System.Drawing.Size(1100, 350);
            this.txtSimulationOutput.TabIndex = 137;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.AutoSize = true;
            this.flowLayoutPanel2.Controls.Add(this.cmdT31);
            this.flowLayoutPanel2.Controls.Add(this.label4);
            this.flowLayoutPanel2.Controls.Add(this.spinWaitSimulation);
            this.flowLayoutPanel2.Controls.Add(this.label9);
            this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.flowLayoutPanel2.Margin = new System.Windows.Forms.Padding(3, 20, 3, 3);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Padding = new System.Windows.Forms.Padding(2);
            this.flowLayoutPanel2.Size = new System.Drawing.Size(1100, 38);
            this.flowLayoutPanel2.TabIndex = 138;
            // 
            // cmdT31
            // 
            this.cmdT31.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.cmdT31.Location = new System.Drawing.Point(5, 5);
            this.cmdT31.Name = "cmdT31";
            this.cmdT31.Size = new System.Drawing.Size(301, 28);
            this.cmdT31.TabIndex = 136;
            this.cmdT31.Text = "Start Simulation";
            this.cmdT31.UseVisualStyleBackColor = true;
            this.cmdT31.Click += new System.EventHandler(this.cmdT31_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(312, 12);
            this.label4.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(90, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Go to sleep every";
            // 
            // spinWaitSimulation
            // 
            this.spinWaitSimulation.Location = new System.Drawing.Point(408, 9);
            this.spinWaitSimulation.Margin = new System.Windows.Forms.Padding(3, 7, 3, 3);
            this.spinWaitSimulation.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.spinWaitSimulation.Name = "spinWaitSimulation";
            this.spinWaitSimulation.Size = new System.Drawing.Size(47, 20);
            this.spinWaitSimulation.TabIndex = 13;
            this.spinWaitSimulation.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(461, 12);
            this.label9.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(43, 13);
            this.label9.TabIndex = 137;
            this.label9.Text = "minutes";
            // 
            // txtVin
            // 
            this.txtVin.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.txtVin.Location = new System.Drawing.Point(751, 12);
            this.txtVin.Name = "txtVin";
            this.txtVin.Size = new System.Drawing.Size(181, 22);
            this.txtVin.TabIndex = 4;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.label6.Location = new System.Drawing.Point(718, 15);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(33, 16);
            this.label6.TabIndex = 12;
            this.label6.Text = "&VIN:";
            // 
            // PictureBox1
            // 
            this.PictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.PictureBox1.Image = global::ElvoVel.Properties.Resources.Asset_1;
            this.PictureBox1.Location = new System.Drawing.Point(16, 490);
            this.PictureBox1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.PictureBox1.Name = "PictureBox1";
            this.PictureBox1.Size = new System.Drawing.Size(268, 180);
            this.PictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.PictureBox1.TabIndex = 70;
            this.PictureBox1.TabStop = false;
            // 
            // lblDeviceSerial
            // 
            this.lblDeviceSerial.AutoSize = true;
            this.lblDeviceSerial.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.lblDeviceSerial.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblDeviceSerial.Location = new System.Drawing.Point(557, 10);
            this.lblDeviceSerial.Name = "lblDeviceSerial";
            this.lblDeviceSerial.Size = new System.Drawing.Size(46, 16);
            this.lblDeviceSerial.TabIndex = 72;
            this.lblDeviceSerial.Text = "Serial:";
            // 
            // lblDeviceFirmware
            // 
            this.lblDeviceFirmware.AutoSize = true;
            this.lblDeviceFirmware.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.lblDeviceFirmware.Location = new System.Drawing.Point(557, 30);
            this.lblDeviceFirmware.Name = "lblDeviceFirmware";
            this.lblDeviceFirmware.Size = new System.Drawing.Size(91, 16);
            this.lblDeviceFirmware.TabIndex = 74;
            this.lblDeviceFirmware.Text = "FW Version: ?";
            // 
            // btnRefresh
            // 
            this.btnRefresh.Enabled = false;
            this.btnRefresh.Location = new System.Drawing.Point(231, 12);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(82, 23);
            this.btnRefresh.TabIndex = 1;
            this.btnRefresh.Text = "Scanning...";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // lblReadCounter
            // 
            this.lblReadCounter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblReadCounter.AutoSize = true;
            this.lblReadCounter.Location = new System.Drawing.Point(730, 487);
            this.lblReadCounter.Name = "lblReadCounter";
            this.lblReadCounter.Size = new System.Drawing.Size(67, 13);
            this.lblReadCounter.TabIndex = 133;
            this.lblReadCounter.Text = "Times Read:";
            this.lblReadCounter.Visible = false;
            // 
            // cmdCopy
            // 
            this.cmdCopy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCopy.Location = new System.Drawing.Point(902, 483);
            this.cmdCopy.Name = "cmdCopy";
            this.cmdCopy.Size = new System.Drawing.Size(107, 23);
            this.cmdCopy.TabIndex = 134;
            this.cmdCopy.Text = "Copy";
            this.cmdCopy.UseVisualStyleBackColor = true;
            this.cmdCopy.Click += new System.EventHandler(this.cmdCopy_Click);
            // 
            // txtSerialNumber
            // 
            this.txtSerialNumber.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtSerialNumber.Location = new System.Drawing.Point(601, 12);
            this.txtSerialNumber.Name = "txtSerialNumber";
            this.txtSerialNumber.ReadOnly = true;
            this.txtSerialNumber.Size = new System.Drawing.Size(100, 13);
            this.txtSerialNumber.TabIndex = 135;
            this.txtSerialNumber.Text = "?";
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1128, 738);
            this.Controls.Add(this.txtSerialNumber);
            this.Controls.Add(this.cmdCopy);
            this.Controls.Add(this.lblReadCounter);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.lblDeviceFirmware);
            this.Controls.Add(this.lblDeviceSerial);
            this.Controls.Add(this.PictureBox1);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.btnSettings);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnClearOutput);
            this.Controls.Add(this.radDec);
            this.Controls.Add(this.radHex);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtOutput);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tabContainer);
            this.Controls.Add(this.cboComPorts);
            this.Controls.Add(this.btnDisconnect);
            this.Controls.Add(this.btnConnect);
            this.Controls.Add(this.txtVin);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(1107, 718);
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ElvoVel App";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmMain_FormClosed);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.pnlFirmware.ResumeLayout(false);
            this.pnlFirmware.PerformLayout();
            this.pnlOptions.ResumeLayout(false);
            this.pnlOptions.PerformLayout();
            this.pnlFirmwareFiles.ResumeLayout(false);
            this.pnlFirmwareFiles.PerformLayout();
            this.pnlLocalCloud.ResumeLayout(false);
            this.pnlLocalCloud.PerformLayout();
            this.pnlFirmwareBlocks.ResumeLayout(false);
            this.pnlFirmwareBlocks.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboFirmwareBlocks)).EndInit();
            this.tabConfigFileDownload.ResumeLayout(false);
            this.pnlMainBox.ResumeLayout(false);
            this.pnlMainBox.PerformLayout();
            this.pnlDemoFile.ResumeLayout(false);
            this.pnlDemoFile.PerformLayout();
            this.mnuList.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.tabContainer.ResumeLayout(false);
            this.tabDtcReading.ResumeLayout(false);
            this.tabDtcReading.PerformLayout();
            this.tabOBD2PIDs.ResumeLayout(false);
            this.tabOBD2PIDs.PerformLayout();
            this.tabLowPowerModes.ResumeLayout(false);
            this.tabLowPowerModes.PerformLayout();
            this.tabScripts.ResumeLayout(false);
            this.grpDTCs.ResumeLayout(false);
            this.grpIdent.ResumeLayout(false);
            this.tabSpecialCommands.ResumeLayout(false);
            this.tabSimulation.ResumeLayout(false);
            this.tabSimulation.PerformLayout();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spinWaitSimulation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
