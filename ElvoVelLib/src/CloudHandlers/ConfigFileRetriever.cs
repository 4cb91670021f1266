/*
 * Fetches a vehicle configuration file from the cloud service by posting the key, IMEI and demo
 * flag as JSON and reading the reply as a ConfigResponse.
 */
using ElvoVel.Communications.DTOs;
using ElvoVel.Helpers;
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;

namespace ElvoVel.CloudHandlers
{
    public class ConfigFileRetriever
    {
        public async Task<ConfigResponse> GetConfigFile(string base64Key, string IMEI, bool isDemo)
        {
            using (HttpClient client = new HttpClient())
            {
                ConfigFileRequest request = new ConfigFileRequest { Key = base64Key, IMEI = IMEI, IsDemo = isDemo };
                // The PostAsync path starts with '/', so it resolves from the host root of this
                // URL and drops any path the URL holds.
                client.BaseAddress = new Uri(ConfigHelper.GetURL());
                var formatter = new JsonMediaTypeFormatter();
                var jsonData = new ObjectContent<ConfigFileRequest>(request, formatter);
                var response = await client.PostAsync("/v2/VehicleConfigFile/GetFile", jsonData);
                // A non-success status throws HttpRequestException before the body is read.
                response.EnsureSuccessStatusCode();

                return await response.Content.ReadAsAsync<ConfigResponse>();
            }
        }

        /// <summary>
        /// Request body; its property names become the JSON field names.
        /// </summary>
        public class ConfigFileRequest
        {
            public string Key { get; set; }
            public bool IsDemo { get; set; }

            public string IMEI { get; set; }
        }
    }
}
