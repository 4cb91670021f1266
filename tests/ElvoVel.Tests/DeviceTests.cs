/*
 * Runs end-to-end checks of the app's device code against a ZENTAZO unit reached two ways: over
 * the serial link on COM6 through DeviceCommunicatorClassic, and over Bluetooth LE once a
 * DeviceInformation watcher has found the unit. Each test builds its own ZENTAZO and
 * DeviceCommander with the helpers at the end of the class. The constructor first makes sure the
 * processes behind COM6 and the cloud service are running. All tests share the serial unit, so the
 * firmware swap test puts the active partition back in a finally block. Expected keys and firmware
 * images come from StandIns.Rules, and reflection reaches the app's internal ComBleDevice.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using ElvoVel.Bluetooth;
using ElvoVel.Bluetooth.BLE;
using ElvoVel.Communications;
using ElvoVel.Communications.DataRetrievers;
using ElvoVel.Communications.DeviceCommands;
using ElvoVel.Communications.DeviceCommands.Commands;
using ElvoVel.Helpers;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;
using Xunit;
using FirmwareFile = ElvoVel.Communications.Firmware.Firmware;

namespace ElvoVel.Tests
{
    /// <summary>
    /// The project's device link against the ZENTAZO unit stand-in (stubs/device): the serial link
    /// on ./COM6 (one unit for all tests: what a test changes it puts back) and the Bluetooth LE
    /// link of the Windows API stand-in, which starts a unit of its own per link.
    /// </summary>
    public class DeviceTests
    {
        /// <summary>
        /// Serial number the unit reports on both links, checked by the serial and BLE tool info
        /// tests.
        /// </summary>
        const string Serial = "Z17010042";
        /// <summary>
        /// Command line for the BLE unit, placed in the process environment by discoverBleUnit
        /// before any watcher is started.
        /// </summary>
        static readonly string bleUnitCommand = "python3 " + Path.Combine(StandIns.Root, "stubs", "device", "zentazo.py");

        /// <summary>
        /// xUnit builds a new instance for every test, so this runs each time; StandIns.Start only
        /// does its work on the first call.
        /// </summary>
        public DeviceTests() => StandIns.Start();

        [Fact]
        public async Task ToolInfoOverTheSerialLinkAcrossReopens()
        {
            // Three rounds, each with a fresh ZENTAZO that is disposed at the end, so opening the
            // port again after a close is tested too.
            for (int i = 0; i < 3; i++)
            {
                using (var unit = serialUnit())
                {
                    var info = await unit.GetToolInfo(StandIns.Port);
                    Assert.Equal(Serial, info.SerialNumber);
                    Assert.Equal(ToolType.ToolTypeEnum.ZENTAZO, info.ToolType);
                    Assert.Equal(new Version(1, 7), info.FirmwareVersionFormatted);
                    Assert.Equal(1, info.ActivePartition);
                }
            }
        }

        [Fact]
        public async Task CommanderTellsPositiveFromNegativeReplies()
        {
            using (var unit = serialUnit())
            {
                // The result pairs a reply name (Key) with a Value that carries IsSuccess and the
                // reply Data.
                var vin = await commander(unit).SendTxCommand(new byte[] { 0x42, 0x01 }, StandIns.Port);
                Assert.True(vin.Value.IsSuccess);
                // The first data byte is skipped; the 17 bytes after it must read as this ASCII
                // text.
                Assert.Equal("WZE1701ZTAB000042", Encoding.ASCII.GetString(vin.Value.Data.Skip(1).ToArray()));

                var basic = await commander(unit).SendTxCommand(new byte[] { 0x42, 0x00 }, StandIns.Port);
                Assert.False(basic.Value.IsSuccess);
                // On a negative reply, Key holds the name of the NAKCodes member the unit answered
                // with.
                Assert.Equal(nameof(NAKCodes.NAK_VIN_READ_VIN_NOT_PRESENT_OR_INVALID), basic.Key);
            }
        }

        [Fact]
        public async Task ProgrammingStaysClosedWithAWrongUnlockKey()
        {
            using (var unit = serialUnit())
            {
                var device = commander(unit);
                // The authentication key is requested just as flash does, so only the unlock key
                // differs from a real programming run.
                await device.RequestFirmwareServiceAuthenticationKeyFromZENTAZO(StandIns.CustomerId, StandIns.ApiKey);

                // This key does not come from GenerateFirmwareUnlockKey, so the unit must refuse
                // to open programming.
                Assert.False((await device.OpenProgramming(new byte[16])).Success);
                // With programming still closed, writing block 1 must throw a plain Exception
                // whose message names the block number.
                var write = await Assert.ThrowsAsync<Exception>(() => device.FlashBlock(new byte[128], 1));
                Assert.Equal("Write Block Failed 1", write.Message);
            }
        }

        [Fact]
        public async Task FlashedFirmwareRunsAfterTheSwap()
        {
            using (var unit = serialUnit())
            {
                var device = commander(unit);
                var before = await unit.GetToolInfo(StandIns.Port);
                // Writes a 1.8 image of 6 blocks to the partition that is not active.
                Assert.True((await flash(device, StandIns.Rules("firmware_image(1, 8, 6)"))).Success);
                try
                {
                    // SwapPartition receives the partition that is active now; afterwards the unit
                    // must report 1.8 from the other partition.
                    Assert.True((await device.SwapPartition(before.ActivePartition)).Success);
                    var after = await unit.GetToolInfo(StandIns.Port);
                    Assert.Equal(new Version(1, 8), after.FirmwareVersionFormatted);
                    Assert.NotEqual(before.ActivePartition, after.ActivePartition);
                }
                finally
                {
                    // The unit is shared by every test, so whatever happened above, it is swapped
                    // back if the active partition has moved.
                    var now = await unit.GetToolInfo(StandIns.Port);
                    if (now.ActivePartition != before.ActivePartition) await device.SwapPartition(now.ActivePartition);
                }
            }
        }

        [Fact]
        public async Task ImageChangedAfterItWasMadeFailsAtTheClose()
        {
            using (var unit = serialUnit())
            {
                var image = StandIns.Rules("firmware_image(1, 9, 6)");
                // Flips the lowest bit of the image's last byte while the header stays as it was
                // made, so the data no longer fits the header.
                image[image.Length - 1] ^= 1;
                var close = await flash(commander(unit), image);
                Assert.False(close.Success);
                // The blocks are all written, and the failure only shows when programming is
                // closed with the header.
                Assert.Equal("Could not close programming", close.ErrorMessage);
            }
        }

        [Fact]
        public async Task ToolInfoAndSplitMessagesOverBle()
        {
            var longApiKey = new string('K', 150);  // the request frame goes out as two BLE packets
            var information = await discoverBleUnit();
            // As the app's getBleDeviceCommunicator builds it.
            using (var unit = new ZENTAZO(new BLEDeviceCommunicator(new WindowsBLEDevice(information, true), true)))
            {
                // On this link the port name passed around is the BLE device's name, not a COM
                // port.
                var info = await unit.GetToolInfo(information.Name);
                Assert.Equal(Serial, info.SerialNumber);
                Assert.Equal(new Version(1, 7), info.FirmwareVersionFormatted);

                // Uses the same timeout and settings as commander, but the port is the BLE device
                // name.
                var bleKey = await new DeviceCommander(unit, 2000, false, () => information.Name)
                    .RequestFirmwareServiceAuthenticationKeyFromZENTAZO(StandIns.CustomerId, longApiKey);
                // The key the unit returns must equal the one the shared rules compute from the
                // serial, the customer id and the long API key.
                Assert.Equal(StandIns.Rules($"auth_key('{Serial}', '{StandIns.CustomerId}', '{longApiKey}')"), bleKey);
            }

            // A read waiting for the reply before the request is sent gets it, across a discard of the
            // input too; a frame written from inside a larger buffer goes out alone.
            var device = new WindowsBLEDevice(information, false);
            await device.OpenConnection();
            try
            {
                var reply = new byte[16];
                // The read is started on a worker thread before anything is written, so it is
                // already blocked waiting for data.
                var read = Task.Run(() => device.Read(reply, reply.Length));
                // Gives the read time to start waiting before the input is discarded and the
                // request is written.
                await Task.Delay(200);
                device.DiscardInBuffer();
                // Sends bytes 1 to 5, that is 0x80 0x01 0x18 0x31 0x4F: header 0x80, length 1,
                // payload 0x18 and CRC 0x314F, the frame whose CRC the Crc16 test checks.
                await device.Write(new byte[] { 0x80, 0x80, 0x01, 0x18, 0x31, 0x4F }, 1, 5);
                Assert.True(read.Wait(5000));
                // Index 2 is the first payload byte after the two header bytes, so the reply must
                // start with 0x98.
                Assert.Equal(0x98, reply[2]);
            }
            finally
            {
                device.Dispose();
            }
        }

        [Fact]
        public async Task PortListNamesComAndBleDevicesAndT5MacAddresses()
        {
            var zentazo = comBleDevice(await discoverBleUnit());
            Assert.Equal("ZENTAZO", zentazo.ToString());
            // A device found under a plain name carries no MAC address.
            Assert.Null(field(zentazo, "MacAddress"));
            // The int constructor names a COM port from its number.
            Assert.Equal("COM6", comBleDevice(6).ToString());

            // DeviceInformation has no public constructor, so the T5 entry is built through its
            // non-public one from an id and a name.
            var t5Information = (DeviceInformation)Activator.CreateInstance(typeof(DeviceInformation), BindingFlags.Instance | BindingFlags.NonPublic, null,
                new object[] { "BluetoothLE#BluetoothLE00:1a:7d:da:71:13-d8:80:39:f2:4a:11", "T5" }, null);
            var t5 = comBleDevice(t5Information);
            // The MAC address is the part of the id after the hyphen, "d8:80:39:f2:4a:11", written
            // in upper case without colons.
            Assert.Equal("D88039F24A11", field(t5, "MacAddress"));
            Assert.Equal("T5 (D88039F24A11)", t5.ToString());
        }

        static ZENTAZO serialUnit() => new ZENTAZO(new DeviceCommunicatorClassic());

        static DeviceCommander commander(ZENTAZO unit) => new DeviceCommander(unit, 2000, false, () => StandIns.Port);

        /// <summary>Unlocks the unit with a key from the cloud, writes the image and closes, as the firmware tab does.</summary>
        static async Task<DeviceCommandResponse> flash(DeviceCommander device, byte[] image)
        {
            // Step 1: the unit provides an authentication key, which is sent to the cloud as
            // Base64.
            var authenticationKey = await device.RequestFirmwareServiceAuthenticationKeyFromZENTAZO(StandIns.CustomerId, StandIns.ApiKey);
            // Step 2: the cloud at the configured URL turns that key into an unlock key; the
            // assertion shows its user error message if this fails.
            var unlock = await FirmwareRetriever.GenerateFirmwareUnlockKey(ConfigHelper.GetURL(), Convert.ToBase64String(authenticationKey));
            Assert.True(unlock.Success, unlock.UserErrorMessage);
            var header = FirmwareFile.ExtractHeader(image);

            // The unlock key arrives as URL-encoded Base64 and is decoded to raw bytes before
            // programming is opened.
            Assert.True((await device.OpenProgramming(Convert.FromBase64String(WebUtility.UrlDecode(unlock.Response.data)))).Success);
            await device.FlashBlocks(FirmwareFile.ExtractDataBlocks(image, header));
            // The close is given the header of the same image, and its response becomes the test's
            // result.
            return await device.CloseProgramming(header);
        }

        /// <summary>The unit as the app's BLE watcher finds it (the Windows API stand-in's DeviceWatcher).</summary>
        static async Task<DeviceInformation> discoverBleUnit()
        {
            Environment.SetEnvironmentVariable("ZENTAZO_BLE_DEVICE", bleUnitCommand);
            // TrySetResult keeps the first device reported by Added and ignores any later ones.
            var found = new TaskCompletionSource<DeviceInformation>();
            var watcher = DeviceInformation.CreateWatcher(BluetoothLEDevice.GetDeviceSelectorFromPairingState(false),
                new[] { "System.Devices.Aep.IsPresent" }, DeviceInformationKind.AssociationEndpoint);
            watcher.Added += (sender, information) => found.TrySetResult(information);
            watcher.Start();
            // Fails the test if no device turns up within 5 seconds.
            Assert.Same(found.Task, await Task.WhenAny(found.Task, Task.Delay(5000)));
            watcher.Stop();
            // The task is known to have completed here, so Result does not block.
            return found.Task.Result;
        }

        /// <summary>The app's (internal) ComBleDevice, an entry of its port list.</summary>
        static object comBleDevice(object argument) => Activator.CreateInstance(typeof(frmMain).Assembly.GetType("ElvoVel.ComBleDevice"), argument);

        /// <summary>
        /// Reads a public instance field by name; a misspelled name gives null from GetField and
        /// then a NullReferenceException.
        /// </summary>
        static object field(object instance, string name) => instance.GetType().GetField(name).GetValue(instance);
    }
}
