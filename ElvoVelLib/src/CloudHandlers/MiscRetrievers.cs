/*
 * Asks the cloud service for a version number, sending customer credentials as JSON.
 */
using ElvoVel.Communications.DTOs;
using ElvoVel.Helpers;
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;

namespace ElvoVel.CloudHandlers
{
    public class MiscRetrievers
    {
        public async Task<Version> GetVersion(string customerId, string apiKey)
        {
            using (HttpClient client = new HttpClient())
            {
                var request = new APICredentials { CustomerId = customerId, APIKey = apiKey };
                client.BaseAddress = new Uri(ConfigHelper.GetURL());
                var formatter = new JsonMediaTypeFormatter();
                var jsonData = new ObjectContent<APICredentials>(request, formatter);
                // There is no leading '/', so the path is taken relative to the base address's own
                // path.
                var response = await client.PostAsync("v1/VehicleConfigFile/GetElvoVelVersion", jsonData);
                response.EnsureSuccessStatusCode();

                // The reply is read into System.Version; a non-success status has already thrown
                // before this point.
                return await response.Content.ReadAsAsync<Version>();
            }
        }
    }
}
