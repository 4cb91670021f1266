/*
 * Handles two device actions on the main form: reading the vehicle's VIN and switching the device
 * into NFX mode. Both await a device response and branch on its IsSuccess flag. On failure they
 * read the third data byte as a NAK code and write its name to the output box. Exceptions from
 * either path go to handleException. The NFX path also disables the form's controls while its
 * command runs.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using ElvoVel.Communications;
using ElvoVel.CloudHandlers;
using ElvoVel.Communications.DTOs;
using ElvoVel.Properties;
using ElvoVel.Communications.Helpers;
using ElvoVel.Helpers;
using ElvoVel.Communications.DeviceCommands;

using System.Runtime.Serialization.Json;
using ElvoVel.Communications.DataRetrievers;
using Commands = ElvoVel.Communications.DeviceCommands.Commands;

namespace ElvoVel
{
    public partial class frmMain : Form
    {
		/// <summary>
		/// These BLE names are used to detect bluetooth EasyDiag Connect devices that are factory configured and ready to be claimed and bonded.
		/// Examples: ZENTAZO_3D118, SCAN8_7D39, RN4678-3C19S
		/// </summary>
		private static readonly string[] BLEConfigDevicePrefixes = new string[] { "zentazo", "scan8", "rn4678", "t5", "nebula", "easydiag", "velble" };


        private delegate void LogHandler(string message, bool includeInFirmwareOutput = false);
		private delegate void UpdateReadingHandler(string id, string convertedValue, string unScaledValueString, string errDescription);

  
        async private void btnReadVIN_Click(object sender, EventArgs e)
        {
            try
            {
                // Output and VIN are cleared before the read, so a failed attempt never leaves an
                // earlier VIN on screen.
                txtOutput.Clear();
                txtVin.Text = "";

                //Get Vin
                DataResponse vinResponse = await readVIN_Full();
                if (vinResponse.IsSuccess)
                {
                    lblStatus_Ignition.Text = "UNDETERMINED";
                    // The first data byte is dropped and the remaining bytes are decoded as ASCII
                    // to form the VIN text. A successful read then enables config download and
                    // script interaction.
                    txtVin.Text = System.Text.Encoding.ASCII.GetString(vinResponse.Data.Skip(1).ToArray());
                    btnDownloadConfigFile.Enabled = true;
                    setScriptsCanInteract(true);
                }
                else
                {
                    // On a NAK the code sits in the third data byte. Ignition-off sets the label
                    // to OFF, and the VIN-invalid and timeout codes set UNDETERMINED. Any other
                    // code leaves the label as it was.
                    Commands.NAKCodes nakCode = (Commands.NAKCodes)vinResponse.Data[2];
                    txtOutput.AppendText(nakCode.ToString() + "\r\n");

                    //Update Ignition message if needed
                    switch (nakCode)
                    {
                        case Commands.NAKCodes.NAK_IGNITION_OFF:
                            lblStatus_Ignition.Text = "OFF";
                            break;
                        case Commands.NAKCodes.NAK_VIN_READ_VIN_NOT_PRESENT_OR_INVALID:
                            lblStatus_Ignition.Text = "UNDETERMINED";
                            break;
                        case Commands.NAKCodes.NAK_GENERAL_TIMEOUT:
                            lblStatus_Ignition.Text = "UNDETERMINED";
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                this.handleException(ex);
            }
        }
        async private void cmdActivateNfxMode_Click(object sender, EventArgs e)
        {
            // The field is copied to a local first, so the awaited call uses the commander that
            // was set when the click began.
            DeviceCommander deviceCommander = this.deviceCommander;
            //Clear Output box
            txtOutput.Clear();
            try
            {
                // Controls stay disabled while the command runs. The finally block re-enables them
                // after success, a NAK or an exception.
                DisableControls(this);
                // The two bytes select the config-download command and its NFX-activation
                // subcommand.
                DataResponse response = await deviceCommander.PerformCommand(new byte[] { Commands.DevicesCommandConstants.DownloadConfigFile, Commands.DevicesCommandConstants.DownloadConfigFile_Sub_ActivateNfxMode }, 2000, "", 193, false);
                if (response.IsSuccess)
                {
                    log("NFX mode Active!");
                }
                else
                {
                    Commands.NAKCodes nakCode = (Commands.NAKCodes)response.Data[2];
                    txtOutput.AppendText("NFX mode could not be activated --> " + nakCode.ToString() + "\r\n"); ;
                }
            }
            catch (Exception ex)
            {
                this.handleException(ex);
            }
            finally
            {
                EnableControls(this);
            }
        }
    }
}
