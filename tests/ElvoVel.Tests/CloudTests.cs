using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using ElvoVel.CloudHandlers;
using ElvoVel.Communications.DataRetrievers;
using ElvoVel.Helpers;
using Xunit;

namespace ElvoVel.Tests
{
    /// <summary>
    /// The project's cloud clients against the cloud stand-in (stubs/cloud/cloud.py). Keys a unit
    /// would give are made by stubs/zentazo_rules.py, the unit's side of the rules.
    /// </summary>
    public class CloudTests
    {
        const string Vin = "WVWZZZ1JZXW000001";
        static readonly string Url = ConfigHelper.GetURL();
        /// <summary>
        /// "T" followed by seven uppercase hex digits from a new GUID.
        /// </summary>
        readonly string serial = "T" + Guid.NewGuid().ToString("N").Substring(0, 7).ToUpper(); // a fresh unit per test

        public CloudTests() => StandIns.Start();

        /// <summary>Base64 of a bytes expression over zentazo_rules.</summary>
        static string rules(string expression) => Convert.ToBase64String(StandIns.Rules(expression));

        string configKey() => rules($"config_key('{StandIns.CustomerId}', '{StandIns.ApiKey}', '{Vin}', '{serial}')");

        [Fact]
        public async Task WrongApiKeyGivesLoginMessage()
        {
            var result = await FirmwareRetriever.GetFirmwareVersions(Url, StandIns.CustomerId, "WRONG");

            Assert.Equal(HttpStatusCode.Unauthorized, result.StatusCode);
            Assert.Equal("Something went wrong. Please check your login details.", result.UserErrorMessage);
        }

        [Fact]
        public async Task AppDescribesFirmwareVersions()
        {
            var app = typeof(frmDTCResults).Assembly;
            var settings = (ApplicationSettingsBase)app.GetType("ElvoVel.Properties.Settings").GetProperty("Default").GetValue(null);
            // Set in memory only, without Save, just for the call below.
            settings["IdCustomer"] = StandIns.CustomerId;
            settings["APIKey"] = StandIns.ApiKey;

            // The static method is invoked by reflection; its Task result is cast and awaited.
            var versions = await (Task<Dictionary<string, string>>)app.GetType("ElvoVel.Helpers.DataHelper").GetMethod("GetFirmwareVersions").Invoke(null, null);

            // Keys are four-digit version strings: "0109" is described as v 1.9 with its date and
            // release kind.
            Assert.Equal("v 1.9 - (2024-APR-05) (Beta)", versions["0109"]);
            Assert.Equal("v 2.0 - (2024-JUN-12) (Private)", versions["0200"]);
        }

        [Fact]
        public async Task VerificationMatchesTheFileSent()
        {
            var key = configKey();
            var file = (await new ConfigFileRetriever().GetConfigFile(key, serial, true)).data;
            var crc = file.CalcCRC16(0, file.Length);
            // The reply is 0xC0 0x09, the file's CRC16 as high then low byte, then the file's
            // first 11 bytes.
            var unitReply = new byte[] { 0xC0, 0x09, (byte)(crc >> 8), (byte)crc }.Concat(file.Take(11)).ToArray();
            var uploader = new ConfigFileVerificationUploader();

            await uploader.UploadVerification(key, Convert.ToBase64String(unitReply), serial);
            // Flipping byte 4, the first file byte, makes the reply no longer match the file sent,
            // so the upload is refused with an HttpRequestException.
            unitReply[4] ^= 0xFF;
            await Assert.ThrowsAsync<HttpRequestException>(() => uploader.UploadVerification(key, Convert.ToBase64String(unitReply), serial));
        }
    }
}
