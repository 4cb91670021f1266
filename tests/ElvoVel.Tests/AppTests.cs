using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DocumentFormat.OpenXml.Packaging;
using Xunit;

namespace ElvoVel.Tests
{
    /// <summary>
    /// The app's jobs through its window (frmMain in AppWindow), against the stand-ins: the cloud
    /// and the unit behind ./COM6 of the tests' working directory.
    /// </summary>
    public class AppTests
    {
        const string Vin = "WZE1701ZTAB000042";

        public AppTests() => StandIns.Start();

        /// <summary>The window once the cloud values are in (the firmware list is filled last).</summary>
        static AppWindow start()
        {
            // Saves the account and port before the window exists, so its load uses them.
            AppWindow.SaveSettings(StandIns.CustomerId, StandIns.ApiKey, StandIns.Port);
            var app = new AppWindow();
            // The firmware list is filled last, so a non-null DataSource means every cloud value
            // has arrived.
            app.WaitUntil(() => app.Get<ComboBox>("cboFirmwares").DataSource != null);
            return app;
        }

        /// <summary>Connects to the unit and declines the offer to update its older firmware.</summary>
        static void connect(AppWindow app)
        {
            // Click does not wait, so the two answers below catch the boxes it raises: OK for the
            // outdated-firmware notice, No for the update offer.
            app.Click("btnConnect");
            app.Answer("OK");
            app.Answer("No");
            // Disconnect becomes enabled only once the connection is made.
            app.WaitUntil(() => app.Get<Button>("btnDisconnect").Enabled);
        }

        static ListView list(AppWindow app) => app.Get<ListView>("lvPidReadings");

        /// <summary>
        /// Finds the first row whose column 1 equals the description and returns the given column;
        /// if no row matches, First throws and the test fails.
        /// </summary>
        static string cell(AppWindow app, string description, int column) =>
            app.OnUI(() => list(app).Items.Cast<ListViewItem>().First(i => i.SubItems[1].Text == description).SubItems[column].Text);

        /// <summary>
        /// With empty settings the app opens its Settings dialog before showing the window, so the
        /// window is not waited for.
        /// </summary>
        [Fact]
        public void FirstStartCancelExits()
        {
            AppWindow.SaveSettings("", "");
            using (var app = new AppWindow(false))
            {
                // Answer returns a message box's text, or a form's title when it is not a message
                // box.
                Assert.Equal("Settings", app.Answer("Cancel"));
                Assert.Equal("You must complete your Customer ID and API Key to use this App.", app.Answer("OK"));
                Assert.True(app.Closed());
            }
        }

        [Fact]
        public void FirstStartSettingsPersistAndAWrongKeyShowsTheLoginError()
        {
            AppWindow.SaveSettings("", "");
            using (var app = new AppWindow(false))
            {
                app.Answer("OK", f => { f.Controls["txtCustomerId"].Text = StandIns.CustomerId; f.Controls["txtAPIKey"].Text = StandIns.ApiKey; });
                app.WaitUntil(() => app.Get<ComboBox>("cboFirmwares").DataSource != null);
                // A non-empty _ParameterDescriptions shows that the login worked and the
                // descriptions were fetched.
                Assert.True(app.OnUI(() => app.Get<Dictionary<int, Communications.DTOs.DescriptionsResponse>>("_ParameterDescriptions").Count > 0));
                // No modal form left open means no error box followed the first-start dialog.
                Assert.False(app.OnUI(() => Application.OpenForms.Cast<Form>().Any(f => f.Modal)));
                Assert.StartsWith("ElvoVel (v", app.OnUI(() => app.Form.Text));
            }

            // Reloading from the file proves the key was saved to disk, not only held in memory.
            AppWindow.ReloadSettings();
            Assert.Equal(StandIns.ApiKey, AppWindow.Setting("APIKey"));
            using (var app = new AppWindow())
            {
                app.Click("btnSettings");
                // A wrong key entered in Settings makes the next cloud call fail; the error box
                // carries the HTTP status.
                Assert.Equal("Settings", app.Answer("OK", f => f.Controls["txtAPIKey"].Text = "ZTZ-WRONG-KEY"));
                Assert.Contains("401 (Unauthorized)", app.Answer("OK"));
            }
        }

        [Fact]
        public void PortListFollowsTheFolderAndKeepsTheLastPort()
        {
            AppWindow.SaveSettings(StandIns.CustomerId, StandIns.ApiKey);
            // Lists the port combo's items as strings, read on the window's thread.
            string[] ports(AppWindow app) => app.OnUI(() => app.Get<ComboBox>("cboComPorts").Items.Cast<object>().Select(p => p.ToString()).ToArray());
            try
            {
                using (var app = new AppWindow())
                {
                    Assert.Equal(new[] { "COM6" }, ports(app));
                    // A symbolic link named COM7 points at the unit's COM6 file, so a second port
                    // shows up in the folder.
                    Process.Start("ln", "-s COM6 COM7").WaitForExit();
                    app.WaitUntil(() => ports(app).Contains("COM7"), 8000);
                    // Chosen as a user does, again if a refresh of the list was under way (the app saves no choice then).
                    app.WaitUntil(() =>
                    {
                        var list = app.Get<ComboBox>("cboComPorts");
                        try { list.SelectedItem = list.Items.Cast<object>().First(p => p.ToString() == "COM7"); }
                        catch (InvalidOperationException) { } // the list changed while read
                        // The loop ends only once the chosen port is saved as the setting.
                        return AppWindow.Setting("Port") == "COM7";
                    }, 8000);
                }

                // The second window reads what the first one saved.
                AppWindow.ReloadSettings();
                using (var app = new AppWindow())
                {
                    Assert.Equal("COM7", app.Text("cboComPorts"));
                    // Removing both files empties the port list, so Connect finds no port to use.
                    File.Delete("COM7");
                    File.Move("COM6", "COM6.away");
                    app.WaitUntil(() => ports(app).Length == 0, 8000);
                    app.Click("btnConnect");
                    Assert.Equal("Please select a port before continuing.", app.Answer());
                }
            }
            finally
            {
                // File.Delete does not throw when the file is already gone; COM6 is put back so
                // later tests still reach the unit.
                File.Delete("COM7");
                if (File.Exists("COM6.away")) File.Move("COM6.away", "COM6");
            }
        }

        [Fact]
        public void ConnectShowsTheUnitAndOffersTheFirmwareTab()
        {
            using (var app = start())
            {
                app.Click("btnConnect");
                // Here the update offer is accepted, which moves the window to the firmware tab,
                // tabPage1.
                Assert.StartsWith("The evaluation board you connected to, is not using the latest firmware", app.Answer("OK"));
                Assert.Equal("Do you want to update it now?", app.Answer("Yes"));

                var output = app.Text("txtOutput");
                foreach (var line in new[] { "Serial Number: Z17010042", "Firmware Version: 1.7", "Firmware Status: OK", "Tool Type: ZENTAZO",
                                             "Tool Name: ZENTAZO # Z17010042", "Active Partition: 1", "Partition Bit Value: 0" })
                    Assert.Contains(line, output);
                Assert.Equal("Z17010042", app.Text("txtSerialNumber"));
                Assert.Equal("FW Version: 1.7", app.Text("lblDeviceFirmware"));
                app.WaitUntil(() => app.Get<TabControl>("tabContainer").SelectedTab.Name == "tabPage1");

                app.Click("btnDisconnect");
                // Disconnecting logs the closing of the port that was opened.
                app.WaitFor("txtOutput", "Closed COM/BLE port: COM6");
            }
        }

        [Fact]
        public void ConfigFileIsDownloadedTransferredAndReset()
        {
            using (var app = start())
            {
                connect(app);
                // The VIN is read first; the config download below is tied to it.
                app.Click("btnReadVIN");
                app.WaitUntil(() => app.Text("txtVin") == Vin);

                app.Click("rbPermanentConfig");
                Assert.Contains("Do you wish to use Licensed Configuration Files?", app.Answer("Yes"));
                app.Click("btnDownloadConfigFile");
                app.WaitFor("txtOutput", "Licensed config file refused");
                Assert.Equal("Not Downloaded", app.Text("lblConfigFileStatus"));

                app.Click("rbDemoConfig");
                app.Click("btnDownloadConfigFile");
                app.WaitUntil(() => app.Text("lblConfigFileStatus") == "Downloaded");

                app.Click("btnTransferFile");
                // The transferred config defines four parameters, one row each.
                app.WaitUntil(() => list(app).Items.Count == 4);
                Assert.Contains("Header transferred OK", app.Text("txtOutput"));
                Assert.Contains("Body transferred OK", app.Text("txtOutput"));
                Assert.Equal("km/h", cell(app, "Vehicle speed", 4));
                Assert.Equal("402", cell(app, "Vehicle speed", 5));

                app.Click("btnGetAvailablePIDs");
                // Once the PID reply is logged, all four rows are checked.
                app.WaitFor("txtOutput", "Rx Total bytes: 18");
                Assert.Equal(4, app.OnUI(() => list(app).CheckedItems.Count));

                app.Click("btnResetConfigFile");
                app.Answer("Yes");
                app.WaitFor("txtOutput", "Device Configuration File Reset to Default");
                Assert.Equal(0, app.OnUI(() => list(app).Items.Count));
            }
        }

        [Fact]
        public void PidsAreReadInMilesAndExported()
        {
            using (var app = start())
            {
                app.Click("rbMile");
                // The bool setting reads back as "True" through Convert.ToString.
                app.WaitUntil(() => AppWindow.Setting("DistanceInMiles") == "True");
                connect(app);
                app.Click("btnReadVIN");
                app.WaitUntil(() => app.Text("txtVin") == Vin);
                app.Click("btnGetAvailablePIDs");
                app.WaitUntil(() => list(app).Items.Count > 0);

                app.Click("btnReadPIDsOnce");
                app.WaitUntil(() => cell(app, "Odometer", 2) != "-");
                var raw = int.Parse(cell(app, "Odometer", 3));
                // The raw value is scaled by 0.1 and divided by 1.609344 km per mile, then
                // rounded; a raw 2449587 gives 244958.7 km, which is 152210 mi.
                Assert.Equal($"{Math.Round(raw * 0.1 / 1.609344)} mi", cell(app, "Odometer", 2));

                app.Click("btnReadPIDs");
                // "Read Counter: " is 14 characters, so Substring(14) is the count; the StartsWith
                // check keeps other label text away from Parse. At least two reads show that
                // continuous reading looped.
                app.WaitUntil(() => app.Text("lblReadCounter").StartsWith("Read Counter: ") && int.Parse(app.Text("lblReadCounter").Substring(14)) >= 2);
                app.Click("btnReadPIDs");
                // A second click stops the reading, and the button returns to its start caption.
                app.WaitUntil(() => app.Text("btnReadPIDs") == "Read &PIDs Continuously");

                app.Click("btnExportValues");
                app.Answer("Save");
                Assert.Equal("Values were saved", app.Answer("OK"));
                // The chosen path is taken from the app's private save dialog.
                var file = app.OnUI(() => app.Get<SaveFileDialog>("_saveDialog").FileName);
                try
                {
                    using (var xlsx = SpreadsheetDocument.Open(file, false))
                    {
                        // The single worksheet's text is matched as one string, so a name and its
                        // value must sit side by side.
                        var sheet = xlsx.WorkbookPart.WorksheetParts.Single().Worksheet.InnerText;
                        Assert.Contains("Odometer" + cell(app, "Odometer", 2), sheet);
                        Assert.Contains("VIN: " + Vin, sheet);
                    }
                }
                finally
                {
                    // Deleted even when an assert above fails.
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void VehicleStatusObdPortAndListMenu()
        {
            using (var app = start())
            {
                connect(app);
                app.Click("btnCheckIgnitionStatus");
                app.WaitUntil(() => app.Text("lblStatus_Ignition") == "ON");
                app.Click("btnCheckVehicleInMotion");
                app.WaitUntil(() => app.Text("lblStatus_VehicleSpeed") == "STATIONARY");

                app.Click("btnAnalyzeObdPort");
                var buses = app.WaitFor("txtOutput", "Availabe Buses:");
                // WaitFor returns the whole output; splitting on tabs and dropping the first piece
                // leaves the bus entries, each trimmed of line breaks.
                Assert.Equal(new[] { "CAN HS 6/14", "CAN LS 1/9" }, buses.Split('\t').Skip(1).Select(b => b.Trim()));

                app.Click("btnGetAvailablePIDs");
                app.WaitUntil(() => list(app).Items.Count > 0);
                // Raises the context menu's ItemClicked as a mouse click would, unchecking every
                // row.
                app.ClickMenu("mnuList", "mnuSelectNone");
                Assert.Equal(0, app.OnUI(() => list(app).CheckedItems.Count));
                app.Click("btnReadPIDsOnce");
                // With nothing checked, reading is refused with a box.
                Assert.Equal("Please choose which parameters you want to read first.", app.Answer());
                app.ClickMenu("mnuList", "mnuSelectAll");
                Assert.Equal(app.OnUI(() => list(app).Items.Count), app.OnUI(() => list(app).CheckedItems.Count));
            }
        }

        [Fact]
        public void OutputHexDecClearCopySettingsAndExit()
        {
            using (var app = start())
            {
                connect(app);
                app.Click("radHex");
                app.Click("btnGetAvailablePIDs");
                // The same request is logged in hex, then below in decimal: 0x41 0x01 is 65 1.
                app.WaitFor("txtOutput", "Tx: 41 01");
                app.Click("radDec");
                app.Click("btnGetAvailablePIDs");
                app.WaitFor("txtOutput", "Tx: 65 1");

                app.Click("cmdCopy");
                Assert.Equal(app.Text("txtOutput"), app.OnUI(() => Clipboard.GetText()));
                app.Click("btnClearOutput");
                app.WaitUntil(() => app.Text("txtOutput") == "");
                app.OnUI(() => app.Get<Button>("cmdCopy").PerformClick());  // nothing to copy, and no error

                app.Click("btnSettings");
                // Cancelling Settings leaves the window open, so Exit can still close it.
                Assert.Equal("Settings", app.Answer("Cancel"));
                app.Click("btnExit");
                Assert.True(app.Closed());
            }
        }

        /// <summary>
        /// The rules the reading rests on, through frmMain's own methods on rows made by its
        /// createRow: the value shown per unit and error code (SetValue) and the read request
        /// built from the checked rows (getParametersChosen).
        /// </summary>
        [Fact]
        public void ReadingRules()
        {
            // No start() here, since no cloud values are needed; the window is only loaded.
            AppWindow.SaveSettings(StandIns.CustomerId, StandIns.ApiKey);
            using (var app = new AppWindow())
            {
                // Calls a private instance method of frmMain by name on the thread that calls it;
                // the rows are added inside OnUI.
                object call(string method, params object[] args) =>
                    typeof(frmMain).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(app.Form, args);
                app.OnUI(() =>
                {
                    // Each tuple is id, unit, timeout and whether the row is checked; each row is
                    // built with scale 0.1 by the app's createRow.
                    foreach (var (id, unit, timeout, check) in new[] { (1, "398", "1000", true), (2, "402", "200", false), (300, "-", "-", true), (3, "410", "200", false) })
                        list(app).Items.Add((ListViewItem)call("createRow", id, "", "", unit, 0.1, "", timeout, 0x7F)).Checked = check;
                });

                call("SetValue", 1, 2449587, "km", "398", 0.1, 0, false);
                call("SetValue", 2, 10000, "km/h", "402", 0.01, 128, true);
                call("SetValue", 3, 6880, "rpm", "410", 0.25, 11, true);
                // Joins the shown value, raw value and status columns of every row.
                var values = app.OnUI(() => list(app).Items.Cast<ListViewItem>().Select(i => $"{i.SubItems[2].Text}|{i.SubItems[3].Text}|{i.SubItems[9].Text}").ToArray());
                // Row 1: 2449587 × 0.1 = 244958.7 km with code 0, so OK. Row 2: 10000 × 0.01 = 100
                // km/h, shown as 62 mph. Row 300 is never set, so NOT_EVALUATED. Row 3's code 11
                // leaves value and raw at "-".
                Assert.Equal(new[] { "244958.7 km|2449587|OK", "62 mph|10000|TIME_OUT_OK", "-|-|NOT_EVALUATED", "-|-|REPLY_TIMEOUT" }, values);

                // Invoke writes the method's by-ref results back into this array, so args holds
                // the request and the timeout afterwards.
                var args = new object[] { new List<byte>(), 0 };
                app.OnUI(() => call("getParametersChosen", args));
                // Only rows 1 and 300 are checked, so the count is 2, followed by each id in
                // little-endian order: 1 gives 0x01 0x00 and 300 (0x012C) gives 0x2C 0x01.
                Assert.Equal(new byte[] { 0x41, 0x02, 2, 0x01, 0x00, 0x2C, 0x01 }, (List<byte>)args[0]);
                // Row 1's 1000 ms timeout is in the total; the unchecked rows' 200 ms are not.
                Assert.Equal(8000 + 1000 + 150, (int)args[1]);
            }
        }
    }
}
