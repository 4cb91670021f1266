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
using Newtonsoft.Json.Linq;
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
        readonly string serial = "T" + Guid.NewGuid().ToString("N").Substring(0, 7).ToUpper(); // a fresh unit per test

        public CloudTests() => StandIns.Start();

        /// <summary>Base64 of a bytes expression over zentazo_rules.</summary>
        static string rules(string expression) => Convert.ToBase64String(StandIns.Rules(expression));

        string configKey(string customer = StandIns.CustomerId, string apiKey = StandIns.ApiKey) =>
            rules($"config_key('{customer}', '{apiKey}', '{Vin}', '{serial}')");

        string authKey() => rules($"auth_key('{serial}', '{StandIns.CustomerId}', '{StandIns.ApiKey}')");

        static byte[] reply(int type, int step, params byte[][] records) =>
            new byte[] { 0xCB, (byte)type, (byte)step }.Concat(records.SelectMany(r => r)).ToArray();

        static byte[] record(int item, uint ecu, byte[] data, int status = 0) =>
            new[] { (byte)item, (byte)(ecu >> 24), (byte)(ecu >> 16), (byte)(ecu >> 8), (byte)ecu, (byte)status, (byte)data.Length }.Concat(data).ToArray();

        static byte[] ascii(string text) => System.Text.Encoding.ASCII.GetBytes(text);

        [Fact]
        public async Task FirmwareVersionsListedOldestFirst()
        {
            var result = await FirmwareRetriever.GetFirmwareVersions(Url, StandIns.CustomerId, StandIns.ApiKey);

            Assert.True(result.Success);
            var versions = result.Response.Select(f => new Version(f.Version)).ToList();
            Assert.Equal(versions.OrderBy(v => v), versions);
            Assert.Contains(result.Response, f => f.BetaVersion == 1);
            Assert.Contains(result.Response, f => f.AvailableVersion == 0);
        }

        [Fact]
        public async Task WrongApiKeyGivesLoginMessage()
        {
            var result = await FirmwareRetriever.GetFirmwareVersions(Url, StandIns.CustomerId, "WRONG");

            Assert.Equal(HttpStatusCode.Unauthorized, result.StatusCode);
            Assert.Equal("Something went wrong. Please check your login details.", result.UserErrorMessage);
        }

        [Fact]
        public async Task UnlockCodeIsDerivedFromTheUnitsKey()
        {
            var key = authKey();
            var result = await FirmwareRetriever.GenerateFirmwareUnlockKey(Url, key);

            Assert.True(result.Success);
            Assert.Equal(rules($"unlock_key(base64.b64decode('{key}'))"), WebUtility.UrlDecode(result.Response.data));
        }

        [Fact]
        public async Task AppDescribesFirmwareVersions()
        {
            var app = typeof(frmDTCResults).Assembly;
            var settings = (ApplicationSettingsBase)app.GetType("ElvoVel.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["IdCustomer"] = StandIns.CustomerId;
            settings["APIKey"] = StandIns.ApiKey;

            var versions = await (Task<Dictionary<string, string>>)app.GetType("ElvoVel.Helpers.DataHelper").GetMethod("GetFirmwareVersions").Invoke(null, null);

            Assert.Equal("v 1.9 - (2024-APR-05) (Beta)", versions["0109"]);
            Assert.Equal("v 2.0 - (2024-JUN-12) (Private)", versions["0200"]);
        }

        [Fact]
        public async Task DemoConfigFileIsBuiltForTheUnit()
        {
            var response = await new ConfigFileRetriever().GetConfigFile(configKey(), serial, true);

            var header = response.data.Take(11).ToArray();
            Assert.Equal(new byte[] { 1, 1, 24 }, header.Take(3));
            Assert.Equal(11 + 8 * header[3], response.data.Length);
        }

        [Fact]
        public async Task LicensedConfigFileCostsACredit()
        {
            var retriever = new ConfigFileRetriever();
            var key = configKey("2", "ZTZ-TEST-KEY-0002");
            Assert.Null((await retriever.GetConfigFile(key, serial, false)).data);

            using (var client = new HttpClient { BaseAddress = new Uri(Url) })
                (await client.PostAsJsonAsync("standin/credits", new { CustomerId = "2", APIKey = "ZTZ-TEST-KEY-0002", Credits = 1 })).EnsureSuccessStatusCode();

            Assert.Equal(new byte[] { 1, 0, 255 }, (await retriever.GetConfigFile(key, serial, false)).data.Take(3));
            Assert.Null((await retriever.GetConfigFile(key, serial, false)).data);
        }

        [Fact]
        public async Task VerificationMatchesTheFileSent()
        {
            var key = configKey();
            var file = (await new ConfigFileRetriever().GetConfigFile(key, serial, true)).data;
            var crc = file.CalcCRC16(0, file.Length);
            var unitReply = new byte[] { 0xC0, 0x09, (byte)(crc >> 8), (byte)crc }.Concat(file.Take(11)).ToArray();
            var uploader = new ConfigFileVerificationUploader();

            await uploader.UploadVerification(key, Convert.ToBase64String(unitReply), serial);
            unitReply[4] ^= 0xFF;
            await Assert.ThrowsAsync<HttpRequestException>(() => uploader.UploadVerification(key, Convert.ToBase64String(unitReply), serial));
        }

        [Fact]
        public async Task DescriptionsIncludeDistanceAndSpeedUnits()
        {
            var descriptions = await new DescriptionsRetriever().GetParameterDescriptions(StandIns.CustomerId, StandIns.ApiKey);

            Assert.Contains(descriptions, d => d.unitId == "398" && d.unitReference == "km");
            Assert.Contains(descriptions, d => d.unitId == "402" && d.unitReference == "km/h");
        }

        [Fact]
        public async Task CloudAppVersionIsNotNewerThanTheApp()
        {
            var version = await new MiscRetrievers().GetVersion(StandIns.CustomerId, StandIns.ApiKey);

            Assert.True(version <= typeof(frmDTCResults).Assembly.GetName().Version);
        }

        [Fact]
        public async Task IdentScriptAsksOnceForAFollowUp()
        {
            var scripts = new ScriptRetriever();
            Assert.Equal(new byte[] { 1, 1 }, (await scripts.GetScript(configKey(), 1, serial)).Script.Take(2));

            var first = await scripts.ProcessResults(StandIns.CustomerId, StandIns.ApiKey, Vin, serial,
                reply(1, 1, record(1, 0, ascii(Vin)), record(2, 0, new byte[] { 0, 0, 7, 0xE8 })));
            Assert.Equal(2, first.Status);
            Assert.Equal(new byte[] { 1, 2, 1, 3, 0, 0, 7, 0xE8 }, first.Script);

            var second = await scripts.ProcessResults(StandIns.CustomerId, StandIns.ApiKey, Vin, serial,
                reply(1, 2, record(3, 0x7E8, ascii("03L906018"))));
            Assert.Equal(1, second.Status);
        }

        [Fact]
        public async Task DtcScriptResultsAreKeptPerVin()
        {
            var scripts = new ScriptRetriever();
            await scripts.GetScript(configKey(), 2, serial);

            var result = await scripts.ProcessResults(StandIns.CustomerId, StandIns.ApiKey, Vin, serial,
                reply(2, 1, record(1, 0, ascii(Vin)), record(4, 0x7E8, new byte[] { 0x03, 0x01, 0xC1, 0x23 })));
            var json = JObject.Parse(await scripts.GetLastDTCResults(StandIns.CustomerId, StandIns.ApiKey, Vin, serial));

            Assert.Equal(1, result.Status);
            Assert.Equal(serial, (string)json["IMEI"]);
            Assert.Equal(new[] { "P0301", "U0123" }, json["ECUs"][0]["DTCs"].Select(d => (string)d["Code"]));
        }

        [Fact]
        public async Task ResetExecutionRejectsLaterResults()
        {
            var scripts = new ScriptRetriever();
            var key = configKey();
            await scripts.GetScript(key, 2, serial);

            Assert.Equal(1, (await scripts.ResetScript(key, serial)).Status);
            var result = await scripts.ProcessResults(StandIns.CustomerId, StandIns.ApiKey, Vin, serial, reply(2, 1, record(1, 0, ascii(Vin))));

            Assert.Equal(0, result.Status);
        }
    }
}
