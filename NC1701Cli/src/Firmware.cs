/*
 * Updates a device's firmware over a serial port from the console and mirrors every message into a
 * log file. Flash connects with retries and reads the device's tool info. Unless the override is
 * set, it stops when the device already runs the target version. Otherwise the device calls and
 * web calls must run in order: device authentication key, cloud unlock key, firmware download,
 * open programming, flash each block, close programming, swap partition, then re-read the version
 * for a PASS or FAIL. The one ZENTAZO connection made in tryConnectToDevice is shared by
 * DeviceCommander and the re-read. Its COM port is closed in a finally block.
 */
using Newtonsoft.Json;
using ElvoVel.Communications;
using ElvoVel.Communications.DataRetrievers;
using ElvoVel.Communications.DeviceCommands;
using ElvoVel.Communications.DTOs;
using ElvoVel.Communications.Firmware;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;

namespace NC1701Cli
{
    class Firmware
    {
        /// <summary>
        /// Read once when the type is first used, from the "ServiceURL" app setting, with the
        /// constant used only when that key is absent. Both FirmwareRetriever calls and
        /// downloadSpecificFirmware use this base.
        /// </summary>
        private static readonly string webServiceBaseUrl = System.Configuration.ConfigurationManager.AppSettings.Get("ServiceURL") ?? "https://api.firmware-service.example";
        /// <summary>
        /// A relative path, so it resolves against the current working directory. It is only
        /// appended to, never truncated, so runs accumulate under their timestamp headers.
        /// </summary>
        private const string logFile = "log.txt";

        public static async Task Flash(int comPort, int customerId, string apiKey, Version firmwareVersion, bool firmwareOverride)
        {
            nebulaWriteLine("---------------------------");
            nebulaWriteLine($"{DateTime.Now}");
            nebulaWriteLine("---------------------------");

            // Up to 5 connection attempts with a 1000 ms pause after each failed one. A null
            // result means every attempt threw.
            var deviceData = await tryConnectToDevice(comPort, 5, 1000);
            if (deviceData != null)
            {
                try
                {
                    nebulaWriteLine();
                    // Version equality compares every component, so device 1.2.3 against target
                    // 1.2.3 skips flashing. However, 1.2 and 1.2.0 count as different, because an
                    // unset build number is -1.
                    if (firmwareOverride || deviceData.ToolInfo.FirmwareVersionFormatted != firmwareVersion)
                    {
                        var firmwareRetrieve = await FirmwareRetriever.GetFirmwareVersions(webServiceBaseUrl, customerId.ToString(), apiKey);
                        if (firmwareRetrieve.Success == true)
                        {
                            // Each listed version string is parsed with new Version, and a string
                            // that cannot be parsed throws out of Flash. When several entries
                            // share the target version, the one with the latest DateReleased is
                            // used.
                            var requiredFirmware = firmwareRetrieve.Response.Where(f => new Version(f.Version) == firmwareVersion).OrderByDescending(f => f.DateReleased).FirstOrDefault();
                            if (requiredFirmware != null)
                            {
                                // Built over the same scan that connected. The port name is
                                // supplied as a delegate, so port 3 yields "COM3".
                                var deviceCommander = new DeviceCommander(deviceData.Scan, 2000, false, () => $"COM{comPort}");
                                nebulaWrite("Obtaining authentication key from device... ");
                                var rawAuthenticationKey = await deviceCommander.RequestFirmwareServiceAuthenticationKeyFromZENTAZO(customerId.ToString(), apiKey);
                                // An empty key prints FAILED with no further message and skips
                                // every later step.
                                if (rawAuthenticationKey.Any())
                                {
                                    nebulaWriteLine("SUCCESS!");
                                    // This one Base64 string is sent both to the unlock-key
                                    // request and to the firmware download.
                                    var encodedAuthenticationKey = Convert.ToBase64String(rawAuthenticationKey);

                                    nebulaWrite("Obtaining unlock key from cloud... ");
                                    var unlockCodeRetrieve = await FirmwareRetriever.GenerateFirmwareUnlockKey(webServiceBaseUrl, encodedAuthenticationKey);
                                    if (unlockCodeRetrieve.Success == true)
                                    {
                                        nebulaWriteLine("SUCCESS!");
                                        // The returned data is URL-decoded before Base64 decoding,
                                        // so escapes such as %2B become '+' again. The resulting
                                        // bytes are what OpenProgramming receives.
                                        var rawUnlockkey = Convert.FromBase64String(WebUtility.UrlDecode(unlockCodeRetrieve.Response.data));

                                        nebulaWrite("Downloading firmware from cloud... ");
                                        var firmwareRequest = await downloadSpecificFirmware(requiredFirmware.FirmwareKey, encodedAuthenticationKey);
                                        if (firmwareRequest.Success == true)
                                        {
                                            nebulaWriteLine("SUCCESS!");
                                            nebulaWrite("Opening programming... ");
                                            var openProgrammingResponse = await deviceCommander.OpenProgramming(rawUnlockkey);
                                            if (openProgrammingResponse.Success == true)
                                            {
                                                nebulaWriteLine("SUCCESS!");
                                                // The header is parsed from the downloaded bytes
                                                // first, because block extraction needs it. Its
                                                // TotalBlocks sets the progress total, and
                                                // CloseProgramming receives it later.
                                                var header = ElvoVel.Communications.Firmware.Firmware.ExtractHeader(firmwareRequest.Firmware);
                                                var dataBlocks = ElvoVel.Communications.Firmware.Firmware.ExtractDataBlocks(firmwareRequest.Firmware, header);
                                                nebulaWriteLine();

                                                nebulaWriteLine("Flashing firmware blocks...");
                                                // Draws 0/total before the first block.
                                                // Console.Write here and in the loop goes to the
                                                // console only, not to the log.
                                                var progress = drawProgress(0, header.TotalBlocks);
                                                var flashError = false;
                                                Console.Write(progress);

                                                // Block numbers passed to FlashBlock start at 1,
                                                // since the counter is incremented before each call.
                                                var currentBlock = 0;
                                                foreach (var dataBlock in dataBlocks)
                                                {
                                                    currentBlock = currentBlock + 1;
                                                    try
                                                    {
                                                        // Blocks are sent one at a time, each awaited before
                                                        // the next. The first exception ends the loop, and
                                                        // closing, swapping and verification are then
                                                        // skipped.
                                                        await deviceCommander.FlashBlock(dataBlock, currentBlock);
                                                        progress = drawProgress(currentBlock, header.TotalBlocks);
                                                        Console.Write(progress);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        flashError = true;
                                                        // progress still holds the bar for the last block
                                                        // that succeeded, so the log records where flashing
                                                        // stopped.
                                                        nebulaWrite(progress); nebulaWriteLine();
                                                        nebulaWriteLine("FAILED"); nebulaWriteLine();
                                                        nebulaWriteLine(ex.Message ?? ""); break;
                                                    }
                                                }

                                                if (flashError == false)
                                                {
                                                    // Writes the final bar once through the logging
                                                    // path, since the per-block bars only reached the
                                                    // console.
                                                    nebulaWrite(progress); nebulaWriteLine();
                                                    nebulaWriteLine("SUCCESS!"); nebulaWriteLine();

                                                    nebulaWrite("Closing programming... ");
                                                    var closeProgrammingResponse = await deviceCommander.CloseProgramming(header);
                                                    if (closeProgrammingResponse.Success == true)
                                                    {
                                                        nebulaWriteLine("SUCCESS!");

                                                        nebulaWrite("Swaping partition... ");
                                                        // Passes the partition that was active when the
                                                        // device was first read, before any block was
                                                        // written.
                                                        var swapPartitionResponse = await deviceCommander.SwapPartition(deviceData.ToolInfo.ActivePartition);
                                                        if (swapPartitionResponse.Success == true)
                                                        {
                                                            nebulaWriteLine("SUCCESS!"); nebulaWriteLine();
                                                            // The same ZENTAZO instance is reused to read the
                                                            // version again. Verification compares that fresh
                                                            // reading with the released version.
                                                            var refreshedScan = deviceData.Scan;
                                                            var refreshedToolInfo = await refreshToolInfo(comPort, deviceData.Scan);
                                                            deviceData = new DeviceData(refreshedScan, refreshedToolInfo);

                                                            nebulaWriteLine();
                                                            if (deviceData.ToolInfo.FirmwareVersionFormatted == new Version(requiredFirmware.Version))
                                                            {
                                                                nebulaWriteLine("PASS");
                                                            }
                                                            else
                                                            {
                                                                nebulaWriteLine("FAIL");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            nebulaWriteLine("FAILED"); nebulaWriteLine();
                                                            nebulaWriteLine(swapPartitionResponse.ErrorMessage ?? "");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        nebulaWriteLine("FAILED"); nebulaWriteLine();
                                                        nebulaWriteLine(closeProgrammingResponse.ErrorMessage ?? "");
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                nebulaWriteLine("FAILED"); nebulaWriteLine();
                                                nebulaWriteLine(openProgrammingResponse.ErrorMessage ?? "");
                                            }
                                        }
                                        else
                                        {
                                            nebulaWriteLine("FAILED"); nebulaWriteLine();
                                            nebulaWriteLine(firmwareRequest.ErrorMessage ?? "");
                                        }
                                    }
                                    else
                                    {
                                        nebulaWriteLine("FAILED"); nebulaWriteLine();
                                        nebulaWriteLine(unlockCodeRetrieve.UserErrorMessage ?? "");
                                    }
                                }
                                else
                                {
                                    nebulaWriteLine("FAILED");
                                }
                            }
                            else
                            {
                                nebulaWriteLine("Required firmware version not available.");
                            }
                        }
                        else
                        {
                            nebulaWriteLine("Cannot download firmware versions.");
                            nebulaWriteLine(firmwareRetrieve.UserErrorMessage ?? "");
                        }
                    }
                    else
                    {
                        nebulaWriteLine("Required firmware version already flashed.");
                    }
                }
                finally
                {
                    // Runs on every path where a connection was made, including early failures and
                    // exceptions.
                    deviceData?.Scan?.CloseComPort();
                }
            }
            else
            {
                nebulaWriteLine("Error connecting to device.");
            }
            // Ends every run's output with a blank line, whether or not a device was found, unless
            // an exception escapes first.
            nebulaWriteLine();
        }

        /// <summary>
        /// Each call opens, appends to and closes the log file, creating it if absent.
        /// </summary>
        private static void nebulaWrite(string contents)
        {
            Console.Write(contents);
            System.IO.File.AppendAllText(logFile, contents);
        }

        /// <summary>
        /// With the default null, the console gets an empty line and the log gets just a newline,
        /// because null concatenates as an empty string.
        /// </summary>
        private static void nebulaWriteLine(string contents = null)
        {
            Console.WriteLine(contents);
            System.IO.File.AppendAllText(logFile, contents + Environment.NewLine);
        }

        /// <summary>
        /// One ZENTAZO is created and reused across attempts. A pause follows only a failed
        /// attempt. With retryCount 5 and every attempt throwing, there are five attempts and five
        /// pauses and the result is null. Success on the first attempt returns at once with no
        /// pause.
        /// </summary>
        private static async Task<DeviceData> tryConnectToDevice(int comPort, int retryCount, int millisecondsDelay)
        {
            var attempts = 0;
            DeviceData deviceData = null;
            var scan = new ZENTAZO(new DeviceCommunicatorClassic());
            while (deviceData == null && attempts < retryCount)
            {
                try
                {
                    deviceData = await connectToDevice(comPort, scan);
                }
                catch (Exception)
                {
                    await Task.Delay(millisecondsDelay);
                }

                attempts = attempts + 1;
            }

            return deviceData;
        }

        /// <summary>
        /// Wraps the tool-info read so that the scan and the info it produced travel together.
        /// </summary>
        private static async Task<DeviceData> connectToDevice(int comPort, ZENTAZO scan)
        {
            var toolInfo = await refreshToolInfo(comPort, scan);
            return new DeviceData(scan, toolInfo);
        }

        private static async Task<ToolInfo> refreshToolInfo(int comPort, ZENTAZO scan)
        {
            // The port is named from the number, for example 4 gives "COM4". Reading the info also
            // logs the serial number and formatted version.
            var toolInfo = await scan.GetToolInfo($"COM{comPort}", true);
            nebulaWriteLine("Serial Number: " + toolInfo.SerialNumber);
            nebulaWriteLine($"Firmware Version: {toolInfo.FirmwareVersionFormatted}");
            return toolInfo;
        }

        /// <summary>
        /// For 7 of 20, the ratio is 0.35 and 30 × 0.35 = 10.5 truncates to 10 filled cells and 20
        /// dashes, followed by "7/20" and 35.00 percent in the current culture's format. A total of
        /// 0 yields a full bar at 100 percent. The leading carriage return moves the cursor to the
        /// start of the line, so each bar overwrites the previous one.
        /// </summary>
        private static string drawProgress(int progress, int total)
        {
            decimal barPercentage = 1;
            if (total > 0)
            {
                barPercentage = (decimal)progress / total;
            }

            var bars = (int)(30 * barPercentage);
            // Only the count from Range matters here. Each element is replaced by the same
            // character.
            var barArray = Enumerable.Range(1, bars).Select(b => "■");
            var posArray = Enumerable.Range(1, 30 - bars).Select(b => "-");
            var progressBar = barArray.Concat(posArray);

            return $"\r[{string.Join(string.Empty, progressBar)}] {progress}/{total} {barPercentage.ToString("P2")} ";
        }

        private static async Task<FirmwareRequest> downloadSpecificFirmware(string firmwareKey, string key)
        {
            try
            {
                // The relative path is resolved against BaseAddress. If the configured URL has a
                // path, it needs a trailing slash, or its last segment is replaced rather than
                // extended.
                using (var client = new HttpClient { BaseAddress = new Uri(webServiceBaseUrl) })
                {
                    var formatter = new JsonMediaTypeFormatter();
                    var json = new { firmwareKey = firmwareKey, key = key };
                    var content = new ObjectContent<object>(json, formatter);
                    var response = await client.PostAsync("v1/NC1701Firmware/DownloadFirmwareSpecific", content);
                    // A non-success status throws here, and the catch turns it into a failed
                    // FirmwareRequest carrying the exception message.
                    response.EnsureSuccessStatusCode();
                    return new FirmwareRequest((await response.Content.ReadAsAsync<byte[]>()).ToList());
                }
            }
            catch (Exception ex)
            {
                return new FirmwareRequest(ex.Message);
            }
        }

        /// <summary>
        /// Immutable pairing of a connection and the tool info read through it. Flash replaces the
        /// whole object after re-reading rather than updating it.
        /// </summary>
        class DeviceData
        {
            public readonly ZENTAZO Scan;
            public readonly ToolInfo ToolInfo;

            public DeviceData(ZENTAZO scan, ToolInfo toolInfo)
            {
                this.Scan = scan;
                this.ToolInfo = toolInfo;
            }
        }

        /// <summary>
        /// Either a success carrying the firmware bytes with a null ErrorMessage, or a failure
        /// carrying a message with null Firmware. Callers check Success before reading either
        /// field.
        /// </summary>
        class FirmwareRequest
        {
            public readonly bool Success;
            public readonly List<byte> Firmware;
            public readonly string ErrorMessage;

            public FirmwareRequest(List<byte> firmware)
            {
                this.Success = true;
                this.Firmware = firmware;
            }

            public FirmwareRequest(string errorMessage)
            {
                this.Success = false;
                this.ErrorMessage = errorMessage;
            }
        }
    }
}
