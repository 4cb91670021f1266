/*
 * Client for the cloud service's telematics script endpoints: fetching a script by type, resetting
 * execution, sending reply data for processing and reading the latest DTC results. Each call
 * builds its own HttpClient on the configured base address, posts a JSON body, and throws
 * HttpRequestException on a non-success status. Calls for a device identify it by base64 key and
 * IMEI. Calls for a customer send credentials plus VIN and IMEI.
 */
using ElvoVel.Communications.DTOs;
using ElvoVel.Helpers;
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;

namespace ElvoVel.CloudHandlers
{
    public class ScriptRetriever
    {
        /// <summary>
        /// scriptType goes into the request body unchanged as an integer.
        /// </summary>
        public async Task<ScriptResponse> GetScript(string base64Key, int scriptType, string IMEI)
        {
            using (HttpClient client = new HttpClient())
            {
                var request = new ScriptRequest { Key = base64Key, ScriptType = scriptType, IMEI = IMEI };
                client.BaseAddress = new System.Uri(ConfigHelper.GetURL());
                var formatter = new JsonMediaTypeFormatter();
                var jsonData = new ObjectContent<ScriptRequest>(request, formatter);
                var response = await client.PostAsync("/v1/TelematicsScripts/GetScript", jsonData);
                response.EnsureSuccessStatusCode();

                return await response.Content.ReadAsAsync<ScriptResponse>();
            }
        }

        public async Task<string> GetLastDTCResults(string customerId, string apiKey, string vin, string IMEI)
        {
            using (HttpClient client = new HttpClient())
            {
                // An anonymous object serves as the body, so its property names, such as VIN and
                // IMEI, are the JSON field names.
                var request = new { CustomerId = customerId, APIKey = apiKey, VIN = vin, IMEI = IMEI };
                client.BaseAddress = new System.Uri(ConfigHelper.GetURL());
                var formatter = new JsonMediaTypeFormatter();
                var jsonData = new ObjectContent<object>(request, formatter);
                var response = await client.PostAsync("/v1/TelematicsScripts/GetLatestDTCResults", jsonData);
                response.EnsureSuccessStatusCode();

                // Returned as the raw response text, not deserialized.
                return await response.Content.ReadAsStringAsync();
            }
        }

        /// <summary>
        /// Body for GetScript; its property names are the JSON field names.
        /// </summary>
        public class ScriptRequest
        {
            public string Key { get; set; }
            public int ScriptType { get; set; }
            public string IMEI { get; set; }
        }

        /// <summary>
        /// Resets script execution for the device identified by key and IMEI, and returns the
        /// service's reply as a ScriptResetResponse.
        /// </summary>
        public async Task<ScriptResetResponse> ResetScript(string base64Key, string IMEI)
        {
            using (HttpClient client = new HttpClient())
            {
                var request = new ResetRequest { Key = base64Key, IMEI = IMEI };

                client.BaseAddress = new System.Uri(ConfigHelper.GetURL());

                var formatter = new JsonMediaTypeFormatter();

                var jsonData = new ObjectContent<ResetRequest>(request, formatter);

                var response = await client.PostAsync("/v1/TelematicsScripts/ResetExecution", jsonData);
                response.EnsureSuccessStatusCode();

                return await response.Content.ReadAsAsync<ScriptResetResponse>();
            }
        }

        public class ResetRequest
        {
            public string Key { get; set; }
            public string IMEI { get; set; }
        }

        public async Task<ProcessScriptResponse> ProcessResults(string customerId, string apiKey, string vin, string IMEI, byte[] replyData)
        {
            using (HttpClient client = new HttpClient())
            {
                // replyData is a byte array, which the JSON formatter writes as a base64 string.
                var request = new ProcessScriptRequest { CustomerId = customerId, APIKey = apiKey, VIN = vin, IMEI = IMEI, ReplyData = replyData };

                client.BaseAddress = new System.Uri(ConfigHelper.GetURL());

                var formatter = new JsonMediaTypeFormatter();

                var jsonData = new ObjectContent<ProcessScriptRequest>(request, formatter);

                var response = await client.PostAsync("/v1/TelematicsScripts/ProcessScript", jsonData);
                response.EnsureSuccessStatusCode();

                return await response.Content.ReadAsAsync<ProcessScriptResponse>();
            }
        }

        /// <summary>
        /// Body for ProcessResults; ReplyData carries the bytes passed to that method.
        /// </summary>
        public class ProcessScriptRequest
        {
            public string CustomerId { get; set; }
            public string APIKey { get; set; }
            public string VIN { get; set; }
            public string IMEI { get; set; }
            public byte[] ReplyData { get; set; }
        }
    }
}
