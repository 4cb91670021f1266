/*
 * Validates command-line options for a firmware flashing tool and calls Firmware.Flash
 * synchronously once four required values are set: port, customer id, API key and firmware
 * version. If a required value is missing and no argument was rejected, a JSON settings file named
 * by -s is read, and its fields fill only the values that the arguments left empty. In that path
 * Flash is started from inside parseSettingsFile. The validators share a ref error string that
 * collects newline-terminated messages, and showErrorWithHint prints it with the library's usage
 * hint.
 */
using McMaster.Extensions.CommandLineUtils;
using Newtonsoft.Json;
using NC1701Cli.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace NC1701Cli
{
    /// <summary>
    /// Holds only static members, and all run state lives in locals of the OnExecute lambda that
    /// are passed to the helpers.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Command-line values take priority. The settings file is read only when at least one of
        /// port, customer, key or version is still missing after the arguments are checked.
        /// </summary>
        static void Main(string[] args)
        {
            // throwOnUnexpectedArg: true makes Execute throw on an unknown option, and that
            // exception is printed by the catch around app.Execute rather than shown with the
            // hint.
            var app = new CommandLineApplication(throwOnUnexpectedArg: true)
            {
                Name = "NC1701Cli",
                Description = "ZENTAZO Command Line Interface.",
                ExtendedHelpText = Environment.NewLine +
                                   "This is a command line interface for interacting with the ZENTAZO chip." + Environment.NewLine + Environment.NewLine +
                                   "Example: nc1701cli.exe -p 6 -c 1 -k \"ABCas212e114AxaACz#1!..etc...etc\" -f \"1.7\" -o" + Environment.NewLine + Environment.NewLine +
                                   "You can also specify the values in a Settings File:" + Environment.NewLine +
                                   "{" + Environment.NewLine +
                                   "  \"COMPort\": 5," + Environment.NewLine +
                                   "  \"CustomerId\": 1," + Environment.NewLine +
                                   "  \"APIKey\": \"<APIKey>\"," + Environment.NewLine +
                                   "  \"FirmwareVersion\": \"1.7\"," + Environment.NewLine +
                                   "  \"FirmwareOverride\": [false|true]"  + Environment.NewLine +
                                   "}"  + Environment.NewLine + Environment.NewLine +
                                   "For a detailed explanation, please use the PDF document distributed with this executable."
            };

            app.HelpOption("-?|-h|--help");
            // The version text is read from the executing assembly's metadata at the time the
            // option is used.
            app.VersionOption("-v|--version", () => $"Version {Assembly.GetExecutingAssembly().GetName().Version}");
            var settingsOption = app.Option("-s|--settings <settings_file>", "Settings file name and path.", CommandOptionType.SingleValue);
            var comPortOption = app.Option("-p|--port <com_port>", "COM port (number)", CommandOptionType.SingleValue);
            var customerIdOption = app.Option("-c|--customerid <customer_id>", "Customer Id (number)", CommandOptionType.SingleValue);
            var apiKeyOption = app.Option("-k|--key <api_key>", "API key (string)", CommandOptionType.SingleValue);
            var firmwareOption = app.Option("-f|--firmware <firmware_version>", "Firmware version (string)", CommandOptionType.SingleValue);
            // -o takes no value, so the command line can only switch the override on, never
            // explicitly off.
            var firmwareOverrideOption = app.Option("-o|--override", "Force requested firmware version", CommandOptionType.NoValue);

            app.OnExecute(() =>
            {
                // Null in these locals means not supplied, which is what argumentsAreValid tests
                // and what parseSettingsFile uses to decide which fields the file may fill.
                int? comPort = null;
                int? customerId = null;
                string apiKey = null;
                Version version = null;
                bool? firmwareOverride = null;
                string errorMessage = null;

                // One out variable serves both integer checks, and each result is copied out at
                // once, so the second call does not change comPort.
                int id;
                // Each validator appends to the shared errorMessage, so all bad arguments are
                // reported together, not just the first.
                if (comPortOption.HasValue() && validateCOMPort(comPortOption.Value(), out id, ref errorMessage))
                {
                    comPort = id;
                }

                if (customerIdOption.HasValue() && validateCustomerId(customerIdOption.Value(), out id, ref errorMessage))
                {
                    customerId = id;
                }

                string key;
                if (apiKeyOption.HasValue() && validateApiKey(apiKeyOption.Value(), out key, ref errorMessage))
                {
                    apiKey = key;
                }

                Version ver;
                if (firmwareOption.HasValue() && validateFirmwareVersion(firmwareOption.Value(), out ver, ref errorMessage))
                {
                    version = ver;
                }

                // Only true or null is ever assigned here, and null leaves the choice to the
                // settings file.
                if (firmwareOverrideOption.HasValue())
                {
                    firmwareOverride = true;
                }

                // A single invalid argument stops the run, even if the settings file could have
                // supplied that value.
                if (errorMessage == null)
                {
                    // Example: -p 6 -c 1 -k abc with no -f leaves version null, so the settings
                    // file is consulted even though three values came from the arguments.
                    if (argumentsAreValid(comPort, customerId, apiKey, version) == false)
                    {
                        if (settingsOption.HasValue())
                        {
                            string rawSettingsFilePath = null;
                            try
                            {
                                // GetFullPath resolves a relative path against the current working
                                // directory and throws on a malformed path, which the catch below
                                // turns into a message.
                                rawSettingsFilePath = Path.GetFullPath(settingsOption.Value());
                            }
                            catch (Exception)
                            {
                                // errorMessage is null here, and += on null gives just the new
                                // text.
                                errorMessage += "Settings file location invalid." + Environment.NewLine;
                                showErrorWithHint(app, errorMessage);
                            }

                            // Skipped after an invalid path because the catch above set
                            // errorMessage.
                            if (errorMessage == null)
                            {
                                // A path ending in a directory separator has an empty file name,
                                // and that is reported as an unspecified location.
                                var fileName = Path.GetFileName(rawSettingsFilePath);
                                if (string.IsNullOrWhiteSpace(fileName) == false)
                                {
                                    // File.Exists also returns false for a directory, which gives
                                    // the same location message.
                                    if (File.Exists(rawSettingsFilePath) == true)
                                    {
                                        // Values already taken from arguments are passed through,
                                        // and the settings file fills only the ones still null.
                                        parseSettingsFile(app, rawSettingsFilePath, comPort, customerId, apiKey, version, firmwareOverride);
                                    }
                                    else
                                    {
                                        showErrorWithHint(app, "Settings file location invalid.");
                                    }
                                }
                                else
                                {
                                    showErrorWithHint(app, "Please specify your settings file location.");
                                }
                            }
                        }
                        else
                        {
                            showErrorWithHint(app, "Please specify your settings file location.");
                        }
                    }
                    else
                    {
                        // Blocks synchronously because OnExecute expects a synchronous delegate. A
                        // missing -o means no override.
                        Firmware.Flash(comPort.Value, customerId.Value, apiKey, version, firmwareOverride.GetValueOrDefault()).GetAwaiter().GetResult();
                    }
                }
                else
                {
                    // Here errorMessage holds every validator message, one per line, in the order
                    // the options were checked.
                    showErrorWithHint(app, errorMessage);
                }

                // The exit code is always 0, whether or not the flash succeeded.
                return 0;
            });

            // Prints a blank line before any output of the tool.
            Console.WriteLine();
            try
            {
                // Execute parses args and handles the help and version options itself. Otherwise
                // it invokes the OnExecute delegate.
                app.Execute(args);
            }
            catch (Exception ex)
            {
                // Catches parse failures such as unknown options, along with any exception that
                // escapes the delegate, including one from Flash or from reading the settings
                // file. Only the message is printed.
                Console.WriteLine("Unable to execute application: " + ex.Message);
            }
        }

        /// <summary>
        /// Output order is the message, a blank line, the library's hint about the help option, and
        /// another blank line.
        /// </summary>
        private static void showErrorWithHint(CommandLineApplication app, string errorMessage)
        {
            // Strips the trailing newline that the validators add after each message.
            errorMessage = errorMessage.TrimEnd(Environment.NewLine.ToCharArray());
            Console.WriteLine(errorMessage);
            Console.WriteLine();
            app.ShowHint();
            Console.WriteLine();
        }

        /// <summary>
        /// Returns true and the number only for an integer above zero. For example, "0" appends the
        /// greater-than-zero message and "COM3" appends the must-be-a-number message. In both cases
        /// result is 0.
        /// </summary>
        private static bool validateCOMPort(string value, out int result, ref string errorMessage)
        {
            var isValid = false;
            result = 0;

            if (int.TryParse(value, out int comPort))
            {
                if (comPort > 0)
                {
                    isValid = true;
                    result = comPort;
                }
                else
                {
                    errorMessage += "COM port must be greater than zero." + Environment.NewLine;
                }
            }
            else
            {
                errorMessage += "COM port must be a number." + Environment.NewLine;
            }

            return isValid;
        }

        /// <summary>
        /// Follows the same rules as the port check: "12" returns 12, "-4" fails with the
        /// greater-than-zero message, and "x" fails with the must-be-a-number message.
        /// </summary>
        private static bool validateCustomerId(string value, out int result, ref string errorMessage)
        {
            var isValid = false;
            result = 0;

            if (int.TryParse(value, out int customerId))
            {
                if (customerId > 0)
                {
                    isValid = true;
                    result = customerId;
                }
                else
                {
                    errorMessage += "Customer Id must be greater than zero." + Environment.NewLine;
                }
            }
            else
            {
                errorMessage += "Customer Id must be a number." + Environment.NewLine;
            }

            return isValid;
        }

        /// <summary>
        /// Accepts any string that is not blank and trims surrounding whitespace, so "  key  "
        /// becomes "key". There is no check on format or length.
        /// </summary>
        private static bool validateApiKey(string value, out string result, ref string errorMessage)
        {
            var isValid = false;
            result = null;

            if (string.IsNullOrWhiteSpace(value) == false)
            {
                isValid = true;
                result = value.Trim();
            }
            else
            {
                errorMessage += "API key cannot be empty." + Environment.NewLine;
            }

            return isValid;
        }

        private static bool validateFirmwareVersion(string value, out Version result, ref string errorMessage)
        {
            var isValid = false;
            result = null;

            if (string.IsNullOrWhiteSpace(value) == false)
            {
                // Version.TryParse needs two to four dot-separated parts, so "1.7" parses here and
                // a single number falls through to the integer branch.
                if (Version.TryParse(value, out Version firmwareVersion))
                {
                    isValid = true;
                    result = firmwareVersion;
                }
                else
                {
                    // A bare integer that Version.TryParse rejects is accepted as major.0, so "2"
                    // becomes 2.0.
                    if (int.TryParse(value, out int integerVersion))
                    {
                        // Zero is accepted and gives 0.0, while "-3" is rejected with the negative
                        // message.
                        if (integerVersion >= 0)
                        {
                            isValid = true;
                            result = new Version(integerVersion, 0);
                        }
                        else
                        {
                            errorMessage += "Firmware version cannot be negative." + Environment.NewLine;
                        }
                    }
                    else
                    {
                        errorMessage += "Firmware version invalid." + Environment.NewLine;
                    }
                }
            }
            else
            {
                errorMessage += "Firmware version cannot be empty." + Environment.NewLine;
            }

            return isValid;
        }

        /// <summary>
        /// True only when all four required values are set. The override flag is not tested because
        /// both callers give it a value before calling Flash.
        /// </summary>
        private static bool argumentsAreValid(int? comPort, int? customerId, string apiKey, Version firmwareVersion)
        {
            return comPort != null &&
                    customerId != null &&
                    apiKey != null &&
                    firmwareVersion != null;
        }

        /// <summary>
        /// Parameters are passed by value, so filling them here has no effect on the caller. Flash
        /// is therefore started from inside this method.
        /// </summary>
        private static void parseSettingsFile(CommandLineApplication app, string settingsPath, int? comPort, int? customerId, string apiKey, Version firmwareVersion, bool? firmwareOverride)
        {
            // A read failure such as a locked file is not caught here, so it reaches the catch
            // around app.Execute.
            var contents = File.ReadAllText(settingsPath);
            if (string.IsNullOrWhiteSpace(contents) == false)
            {
                SettingsFile settings = null;
                try
                {
                    // The JSON literal null deserializes to a null object, and that leaves nothing
                    // to do just as a parse error does.
                    settings = JsonConvert.DeserializeObject<SettingsFile>(contents);
                }
                catch (Exception ex)
                {
                    // After a parse error, settings stays null and nothing further happens in this
                    // method.
                    showErrorWithHint(app, "Settings file invalid: " + ex.Message);
                }

                // Starts with a fresh message string because this method is only reached when the
                // argument checks produced no errors.
                string errorMessage = null;
                if (settings != null)
                {
                    int id;
                    if (comPort == null)
                    {
                        // A field missing from the JSON deserializes as 0. It then fails the
                        // greater-than-zero check, which is reported with the parse error.
                        if (validateCOMPort(settings.COMPort.ToString(), out id, ref errorMessage))
                        {
                            comPort = id;
                        }
                    }

                    if (customerId == null)
                    {
                        if (validateCustomerId(settings.CustomerId.ToString(), out id, ref errorMessage))
                        {
                            customerId = id;
                        }
                    }

                    string key;
                    // The key is tested with IsNullOrWhiteSpace rather than a null check, although
                    // a key taken from the arguments has already been trimmed and is never blank.
                    if (string.IsNullOrWhiteSpace(apiKey))
                    {
                        if (validateApiKey(settings.APIKey, out key, ref errorMessage))
                        {
                            apiKey = key;
                        }
                    }

                    Version version;
                    if (firmwareVersion == null)
                    {
                        if (validateFirmwareVersion(settings.FirmwareVersion, out version, ref errorMessage))
                        {
                            firmwareVersion = version;
                        }
                    }

                    // The -o flag takes precedence, and the file's value is used only when -o was
                    // absent.
                    if (firmwareOverride == null)
                    {
                        // A missing FirmwareOverride field defaults to false, so .Value below
                        // always has a value.
                        firmwareOverride = settings.FirmwareOverride;
                    }

                    // Example: the arguments give port 6, and the file gives CustomerId 1, a key
                    // and FirmwareVersion "1.7", so all four are set and Flash runs. If the file's
                    // version were "x", the version would stay null and the error would list
                    // "Firmware version invalid."
                    if (argumentsAreValid(comPort, customerId, apiKey, firmwareVersion) == true)
                    {
                        Firmware.Flash(comPort.Value, customerId.Value, apiKey, firmwareVersion, firmwareOverride.Value).GetAwaiter().GetResult();
                    }
                    else
                    {
                        // The collected validator messages follow the heading line, one per line,
                        // and showErrorWithHint removes the final newline.
                        showErrorWithHint(app, "Settings file cannot be parsed." + Environment.NewLine + errorMessage);
                    }
                }
            }
            else
            {
                // A file that holds only whitespace gets this message as well.
                showErrorWithHint(app, "Settings file contents cannot be empty.");
            }
        }
    }
}
