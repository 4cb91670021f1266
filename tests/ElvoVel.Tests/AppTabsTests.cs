using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ElvoVel.Tests
{
    /// <summary>
    /// The window's DTC, OBD2 PID, low power, script, special command, simulation, firmware and BLE
    /// jobs as a user runs them: settings saved, COM6 chosen, Connect, then the tab's buttons, against
    /// the unit and cloud stand-ins. The unit is shared by the whole run: what a test changes it puts back.
    /// </summary>
    public class AppTabsTests
    {
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
        const string Vin = "WZE1701ZTAB000042";

        public AppTabsTests() => StandIns.Start();

        [Fact]
        public void DtcsReadAsObdCodesAndErasedAfterAsking()
        {
            using (var app = connected())
            {
                press(app, "btnReadObd2Dtcs");
                Assert.Contains("P0133 - ?", app.WaitFor("txtOutput", "U0100 - ?"));
                press(app, "btnReadObd2PendingDtcs");
                app.WaitFor("txtOutput", "P0300 - ?");
                press(app, "btnReadObd2HistoricDtcs");
                Assert.Contains("P0420 - ?\nC0035 - ?\nB1000 - ?", app.WaitFor("txtOutput", "U0100 - ?").Replace("\r", ""));
                press(app, "btnEraseObd2Dtcs");
                Assert.Equal("Are you sure you want to Erase OBD2 Fault Codes?", app.Answer("Yes"));
                app.WaitFor("txtOutput", "Rx: 198" + Environment.NewLine);
                press(app, "btnReadObd2Dtcs");
                app.WaitFor("txtOutput", "No DTCs available");  // the unit sets them again 10 s later
            }
        }

        [Fact]
        public void ObdPidsOfBothEcusListedAndTheChosenOneReadPerEcu()
        {
            using (var app = connected())
            {
                press(app, "btnCheckAvailableOBD2PIDs");
                until(() => app.OnUI(() => app.Get<ComboBox>("cbOBD2Pids").Enabled));
                var bitmaps = app.Text("txtOBDPIDoutput");
                Assert.Contains("ECU: 7E9  -  PID 00 -> 128 8 0 0", bitmaps);
                Assert.Contains("ECU: 7E8  -  PID 40 -> 68 0 0 0", bitmaps);
                var pids = app.Get<ComboBox>("cbOBD2Pids");
                Assert.Equal("01 04 05 0C 0D 0F 11 1C 20 21 2F 31 33 40 42 46",
                    app.OnUI(() => string.Join(" ", pids.Items.Cast<object>().Select(pids.GetItemText))));
                app.OnUI(() => pids.SelectedIndex = 4);
                press(app, "btnReadObd2Pids");
                Assert.Contains("ECU: 7E8 -> 65 13 0", app.WaitFor("txtOBDPIDoutput", "ECU: 7E9 -> 65 13 0"));
            }
        }

        [Fact]
        public void SleepsWithTheChosenWakeEventsAndWakesUp()
        {
            using (var app = connected())
            {
                // The ignition is on, so the unit refuses a precondition; only CAN wakes it.
                app.OnUI(() =>
                {
                    foreach (var box in new[] { "chWakeOnBattChange", "chkPreconditionNoCanActivity", "chkPreconditionIgnitionOff" })
                        app.Get<CheckBox>(box).Checked = false;
                });
                press(app, "btnGoToSleep");
                Assert.Contains("Tx: 67 2 0", app.WaitFor("txtOutput", "Rx: 195 0"));
                press(app, "btnWakeUp");
                app.WaitFor("txtOutput", "Rx: 195 1 0");  // waking
            }
        }

        [Fact]
        public void ScriptsRunWithTheirFollowUpAndTheDtcResultsShow()
        {
            using (var app = connected())
            {
                press(app, "btnReadVIN");
                app.WaitFor("txtVin", Vin);
                foreach (var button in new[] { "btnRequestScript", "btnExecuteScript", "btnProcessScriptResults" }) press(app, button);
                app.WaitFor("txtOutput", "Status: 2");  // ECUs found: a follow-up script reads their part numbers
                const string followUp = "Tx: 75 1 1 2 2 3 0 0 7 232 3 0 0 7 233";
                press(app, "btnExecuteScript");
                app.WaitFor("txtOutput", followUp);
                until(() => app.OnUI(() => app.Get<Button>("btnProcessScriptResults").Enabled));
                app.Get<byte[]>("_scriptResponse")[8] = 11;  // the first record failed (REPLY_TIMEOUT)
                press(app, "btnProcessScriptResults");
                Assert.Contains("Status: 2", app.WaitFor("txtOutput", "Failed intrusive"));
                press(app, "btnExecuteScript");  // the same script again
                app.WaitFor("txtOutput", followUp);
                press(app, "btnProcessScriptResults");
                app.WaitFor("txtOutput", "0x7E9=ZE-TCM-0042-B");
                foreach (var button in new[] { "btnResetScriptExecution", "btnRequestDTCs", "btnExecuteDTCs", "btnProcessDTCsResults" }) press(app, button);
                app.WaitFor("txtOutput", $"DTC scan of {Vin}");
                press(app, "btnResetScriptExecution");  // an accepted DTC scan leaves View disabled until a reset
                press(app, "btnViewDTCsResults");

                var results = dialog(app);
                var tree = (TreeView)results.GetType().GetField("treeDTCResults", Any).GetValue(results);
                var nodes = app.OnUI(() => flatten(tree.Nodes).Select(n => n.Text).ToList());
                Assert.Equal("DTC Results", nodes[0]);
                Assert.Contains("0x7E9", nodes);
                var copy = results.Controls.OfType<Button>().Single();
                results.BeginInvoke((Action)copy.PerformClick);
                var box = dialog(app, results);
                app.OnUI(() => box.Controls.OfType<Button>().Single().PerformClick());
                Assert.Contains($"\"VIN\": \"{Vin}\"", app.OnUI(() => Clipboard.GetText()));
                app.OnUI(() => results.Close());

                // Each step refuses an empty VIN and leaves the page usable (press waits for its button).
                void refused(string button)
                {
                    press(app, button);
                    app.WaitFor("txtOutput", "The VIN can't be empty, please enter a valid VIN");
                }
                app.OnUI(() => app.Get<TextBox>("txtVin").Text = "");
                foreach (var button in new[] { "btnViewDTCsResults", "btnResetScriptExecution", "btnRequestScript" }) refused(button);
                app.OnUI(() => app.Get<TextBox>("txtVin").Text = Vin);
                foreach (var button in new[] { "btnRequestScript", "btnExecuteScript" }) press(app, button);
                until(() => app.OnUI(() => app.Get<Button>("btnProcessScriptResults").Enabled));
                app.OnUI(() => app.Get<TextBox>("txtVin").Text = "");
                refused("btnProcessScriptResults");
                until(() => app.OnUI(() => app.Get<Button>("btnResetScriptExecution").Enabled));
            }
        }

        [Fact]
        public void SpecialCommandsNfxConfigReportCrashAndRestore()
        {
            using (var app = connected())
            {
                press(app, "cmdActivateNfxMode");
                app.WaitFor("txtOutput", "NFX mode Active!");

                // The cloud verifies the file it last sent to the unit: read VIN, download, transfer.
                press(app, "btnReadVIN");
                app.WaitFor("txtVin", Vin);
                press(app, "btnDownloadConfigFile");
                app.WaitFor("txtOutput", "Demo config file");
                press(app, "btnTransferFile");
                app.WaitFor("txtOutput", "Body transferred OK");
                // Under Mono the PID list the transfer refreshes (config file tab) fails with a message box.
                until(() => app.OnUI(() => app.Get<ListView>("lvPidReadings").Enabled) || open(app) != null);
                if (open(app) != null) app.Answer("OK");
                press(app, "btnReportConfigFile");
                app.WaitFor("txtOutput", "Complete");

                press(app, "cmdCrash");
                app.WaitFor("txtOutput", "ZENTAZO has crashed.");
                press(app, "cmdRestoreCrash");
                app.WaitFor("txtOutput", "ZENTAZO is alive again!");

                press(app, "btnResetConfigFile");  // the unit's factory config back
                app.Answer("Yes");
                app.WaitFor("txtOutput", "Device Configuration File Reset to Default");
            }
        }

        [Fact]
        public void SimulationRunsPassesUntilStopped()
        {
            using (var app = connected())
            {
                press(app, "cmdT31");
                var pass = app.WaitFor("txtSimulationOutput", "End T31 Command Set");
                foreach (var step in new[] { "Serial Number: Z17010042", "RX - Read DTCs: ", "TX - Read VIN Basic", "RX - Get Parameters: Count ", "RX - Parameters Read OK" })
                    Assert.Contains(step, pass);
                press(app, "cmdT31");
                until(() => app.Text("cmdT31") == "Start Simulation");
            }
        }

        [Fact]
        public void FirmwareFlashedFromTheCloudInChunksAndFromAFileThenSwapped()
        {
            keepTestConfig();
            var file = Path.Combine(Path.GetTempPath(), "ZENTAZO-1.9.ncf");
            File.WriteAllBytes(file, StandIns.Rules("firmware_image(1, 9, 40)"));  // an image as the cloud sends it
            using (var app = connected())
            {
                try
                {
                    flash(app);  // the latest public firmware, one file from the cloud
                    Assert.Contains("Firmware Version: 1.8", swap(app, 2));

                    app.OnUI(() =>
                    {
                        app.Get<RadioButton>("optSpecificFirmware").Checked = true;
                        app.Get<ComboBox>("cboFirmwares").SelectedValue = "0107";
                        app.Get<RadioButton>("optFirmware_Many").Checked = true;
                        app.Get<NumericUpDown>("cboFirmwareBlocks").Value = 3;
                    });
                    // 40 blocks in chunks of 3: the last chunk starts at block 40.
                    Assert.Contains("Firmware Block Requested 40-42", flash(app));
                    Assert.Contains("Firmware Version: 1.7", swap(app, 1));

                    app.OnUI(() => app.Get<RadioButton>("optLoadLocal").Checked = true);
                    flash(app, file);
                    Assert.Contains("Firmware Version: 1.9", swap(app, 2));
                    Assert.Contains("Firmware Version: 1.7", swap(app, 1));
                }
                finally
                {
                    File.Delete(file);
                    if (app.Text("txtOutput").Contains("Active Partition: 2")) swap(app, 1);
                }

                var versions = app.Get<object>("_FirmwareVersions");
                press(app, "btnRefreshFw");
                until(() => app.Get<object>("_FirmwareVersions") != versions);
                Assert.Equal(5, app.OnUI(() => app.Get<ComboBox>("cboFirmwares").Items.Count));

                // The unit unplugged once its port was closed: Swap says so, and the window stays.
                app.OnUI(() => app.Get<Communications.ZENTAZO>("_scan").CloseComPort());
                File.Move(StandIns.Port, "COM6.away");
                try
                {
                    press(app, "btnSwap");
                    app.Answer("OK");
                }
                finally
                {
                    File.Move("COM6.away", StandIns.Port);
                }
            }
        }

        [Fact]
        public void BleUnitFoundByTheWatcherRunsCommandsThroughTheWindow()
        {
            Environment.SetEnvironmentVariable("ZENTAZO_BLE_DEVICE", "python3 " + Path.Combine(StandIns.Root, "stubs", "device", "zentazo.py"));
            using (var app = window("ZENTAZO"))  // the user last used the BLE unit
            {
                // The app watches for BLE units on Windows 10 only: its watcher is bound here as it is there.
                app.OnUI(() => typeof(frmMain).GetMethod("bindBleWatcher", Any).Invoke(app.Form, null));
                var ports = app.Get<ComboBox>("cboComPorts");
                // The app selects the saved port once the watcher lists it (the list may change while read).
                until(() => { try { return app.OnUI(() => ports.SelectedItem?.ToString() == "ZENTAZO"); } catch (InvalidOperationException) { return false; } });
                until(() => app.Text("btnRefresh") == "Refresh BLE");  // the scan ends with its first enumeration

                var info = toolInfo(app);
                Assert.Contains("Serial Number: Z17010042", info);
                Assert.Contains("Tx: 77 1 20 20", info);  // BLE segment size and spacing
                Assert.Contains("Reply: OK", info.Substring(info.IndexOf("Tx: 77")));
                press(app, "btnReadObd2Dtcs");
                Assert.Contains("P0133 - ?", app.WaitFor("txtOutput", "U0100 - ?"));
                press(app, "btnDisconnect");
                app.WaitFor("txtOutput", "Closed COM/BLE port: ZENTAZO");
            }
        }

        [Fact]
        public void DtcLettersAndSupportedPidBitmapRules()
        {
            using (var app = window())
            {
                object call(string method, params object[] arguments) => app.OnUI(() => typeof(frmMain).GetMethod(method, Any).Invoke(app.Form, arguments));
                Assert.Equal("P0A1F C1BCD B2E00 U3FFF", string.Join(" ", new[] { 0x0A1F, 0x5BCD, 0xAE00, 0xFFFF }.Select(code => call("ToOBDFormat", code))));

                // PID A0's bitmap reaches PID C0; a block cut short (ECU 7E9) is skipped.
                var reply = new byte[] { 0xC6, 10, 0, 0, 7, 0xE8, 0x41, 0xA0, 0x80, 0, 0, 1, 10, 0, 0, 7, 0xE9, 0x41, 0xA0, 0x80 };
                var pids = new List<byte>();
                call("printObdPidData", (byte)0xA0, reply, pids);
                Assert.Equal(new byte[] { 0xA1, 0xC0 }, pids);
            }
        }

        /// <summary>The window started with the test account and the port (COM6) saved, once it has the cloud's firmware list.</summary>
        static AppWindow window(string port = null)
        {
            AppWindow.SaveSettings(StandIns.CustomerId, StandIns.ApiKey, port ?? StandIns.Port);
            var app = new AppWindow();
            Func<bool> listed = () => app.OnUI(() => app.Get<ComboBox>("cboFirmwares").Items.Count) > 0;
            // The test host has no entry assembly, so the app's update check fails (message box) once
            // the firmware list has arrived.
            until(() => listed() || open(app) != null);
            if (open(app) != null) app.Answer("OK");
            until(listed);
            return app;
        }

        static AppWindow connected()
        {
            var app = window();
            toolInfo(app);
            return app;
        }

        /// <summary>Connect (Tool Info); the unit's firmware is older than the cloud's newest, so the app warns and offers to update.</summary>
        static string toolInfo(AppWindow app)
        {
            press(app, "btnConnect");
            app.Answer("OK");
            app.Answer("No");
            return app.WaitFor("txtOutput", "Partition Bit Value");
        }

        /// <summary>
        /// The latest firmware's download URL-encodes with System.Web, whose first use under Mono hands
        /// ConfigurationManager to its web configuration, which in the test host lacks this test config
        /// (ServiceURL): System.Web is started here and the test config put back.
        /// </summary>
        static void keepTestConfig()
        {
            var manager = typeof(ConfigurationManager);
            var testConfig = manager.GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Type.GetType("System.Web.HttpUtility, System.Web, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
                .GetMethod("UrlEncode", new[] { typeof(string), typeof(Encoding) }).Invoke(null, new object[] { "+", Encoding.UTF8 });
            manager.GetMethod("ChangeConfigurationSystem", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { testConfig });
        }

        /// <summary>Step 1 on the firmware tab (answering the file dialog with the file, if given); returns its output.</summary>
        static string flash(AppWindow app, string file = null)
        {
            press(app, "btnClearOutput");
            press(app, "btnLoadFirmwareFile");
            if (file != null)
            {
                var open = dialog(app);
                app.OnUI(() => open.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file);
                app.Answer("Open");
            }
            return app.WaitFor("txtFirmwareOutput", "Update Complete, Partition Needs Swapping", 60000);
        }

        /// <summary>Step 2, then Tool Info: the unit's partition and version after the swap.</summary>
        static string swap(AppWindow app, int partition)
        {
            press(app, "btnSwap");
            app.WaitFor("txtOutput", "Partition Swapped: " + partition);
            return toolInfo(app);
        }

        /// <summary>
        /// Clicks a button as a user does, with its tab shown, once it is enabled; returns at once, so that
        /// a message box it opens can be answered.
        /// </summary>
        static void press(AppWindow app, string name)
        {
            var button = app.Get<Button>(name);
            app.OnUI(() =>
            {
                for (Control c = button; c != null; c = c.Parent)
                    if (c is TabPage page) ((TabControl)page.Parent).SelectedTab = page;
            });
            until(() => app.OnUI(() => button.Enabled));
            app.Form.BeginInvoke((Action)button.PerformClick);
        }

        static Form open(AppWindow app, Form under = null) =>
            app.OnUI(() => Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && f != under));

        /// <summary>The dialog shown over the window (or over the given dialog), once it shows.</summary>
        static Form dialog(AppWindow app, Form under = null)
        {
            Form form = null;
            until(() => (form = open(app, under)) != null);
            return form;
        }

        static IEnumerable<TreeNode> flatten(TreeNodeCollection nodes) =>
            nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(flatten(n.Nodes)));

        static void until(Func<bool> done, int timeoutMs = 20000)
        {
            for (var end = DateTime.Now.AddMilliseconds(timeoutMs); !done(); Thread.Sleep(100))
                if (DateTime.Now > end) throw new TimeoutException("The window did not get there.");
        }
    }
}
