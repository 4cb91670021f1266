using System.Diagnostics;
using System.IO;
using Xunit;

namespace ElvoVel.Tests
{
    /// <summary>
    /// NC1701Cli run as a user runs it (dotnet NC1701Cli.dll ...) in the folder holding ./COM6,
    /// against the unit and cloud stand-ins. The unit starts and is left at firmware 1.7.
    /// </summary>
    public class CliTests
    {
        const string Account = "-c 1 -k " + StandIns.ApiKey;

        public CliTests() => StandIns.Start();

        static string cli(string arguments)
        {
            // Cleared before each run, so a later read of the log sees only this run; File.Delete
            // does not throw when the file is missing.
            File.Delete("log.txt");
            var dll = Path.Combine(StandIns.Root, "NC1701Cli", "bin", "Debug", "net10.0", "NC1701Cli.dll");
            using (var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" {arguments}") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Output is read as it comes, before waiting, so a full pipe cannot stall the
                // child.
                var output = process.StandardOutput.ReadToEndAsync();
                if (!process.WaitForExit(120000)) process.Kill();  // a run that hangs fails its test instead of the whole run
                // After an exit or a kill, the task ends with everything the tool wrote.
                return output.Result;
            }
        }

        [Fact]
        public void FlashByArguments()
        {
            var output = cli($"-p 6 {Account} -f 1.8");

            Assert.Contains("Serial Number: Z17010042\nFirmware Version: 1.7\n", output);
            Assert.Contains("Obtaining authentication key from device... SUCCESS!", output);
            Assert.Contains("Obtaining unlock key from cloud... SUCCESS!", output);
            // The newest of the two 1.8 releases (40 blocks, not 36), its bar drawn from 0.
            Assert.Contains("[------------------------------] 0/40 0.00 %", output);
            Assert.Contains("[■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■] 40/40 100.00 %", output);
            Assert.Contains("Closing programming... SUCCESS!\nSwaping partition... SUCCESS!", output);
            Assert.Contains("Firmware Version: 1.8\n\nPASS", output);
            Assert.Contains("Firmware Version: 1.8\n\nPASS", File.ReadAllText("log.txt"));

            // Run again, the tool sees 1.8 already on the unit and does not flash; flashing 1.7
            // afterwards leaves the unit where it started.
            Assert.Contains("Required firmware version already flashed.", cli($"-p 6 {Account} -f 1.8"));
            Assert.Contains("PASS", cli($"-p 6 {Account} -f 1.7"));
        }

        [Fact]
        public void OverrideFlashesTheVersionTheUnitHas()
        {
            Assert.Contains("Required firmware version already flashed.", cli($"-p 6 {Account} -f 1.7"));

            // -o flashes even though the unit already has 1.7.
            var output = cli($"-p 6 {Account} -f 1.7 -o");
            Assert.Contains("40/40 100.00 %", output);
            Assert.Contains("Firmware Version: 1.7\n\nPASS", output);
        }

        [Fact]
        public void SettingsFileFillsWhatTheLineLeavesOut()
        {
            File.WriteAllText("settings.json", $"{{ \"COMPort\": 6, \"CustomerId\": 1, \"APIKey\": \"{StandIns.ApiKey}\", \"FirmwareVersion\": \"1.8\", \"FirmwareOverride\": true }}");

            // -f on the line wins over the file's 1.8; the file's override makes it flash.
            var output = cli("-s settings.json -f 1.7");
            Assert.Contains("Opening programming... SUCCESS!", output);
            Assert.Contains("Firmware Version: 1.7\n\nPASS", output);
        }

        [Theory]
        [InlineData("-p 0 -c x -k \" \" -f abc", "COM port must be greater than zero.\nCustomer Id must be a number.\nAPI key cannot be empty.\nFirmware version invalid.")]
        [InlineData("-p 6 -c 1 -k K -f -3", "Firmware version cannot be negative.")]
        [InlineData("-p 6 -s missing.json", "Settings file location invalid.")]
        [InlineData("-s CliTests.bad.json", "Settings file invalid: ")]
        [InlineData("-p 6 " + Account + " -f 3", "Required firmware version not available.")]
        [InlineData("-p 6 -c 1 -k WRONG -f 1.8", "Cannot download firmware versions.\nSomething went wrong. Please check your login details.")]
        [InlineData("-p 7 " + Account + " -f 1.8", "Error connecting to device.")]
        public void ErrorsAreReported(string arguments, string message)
        {
            // Written for every case, but only the CliTests.bad.json case reads it: a JSON
            // fragment that cannot parse.
            File.WriteAllText("CliTests.bad.json", "{ COMPort: ");

            Assert.Contains(message, cli(arguments));
        }

        [Fact]
        public void HelpAndVersion()
        {
            Assert.Contains("You can also specify the values in a Settings File:", cli("-h"));
            // -v prints the tool's assembly version.
            Assert.Contains("Version 1.0.0.0", cli("-v"));
        }
    }
}
