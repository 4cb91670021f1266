/*
 * Requests the list of parameter descriptions from the cloud service, sending customer credentials
 * as JSON and reading the reply into a list.
 */
using ElvoVel.Communications.DTOs;
using ElvoVel.Helpers;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;

namespace ElvoVel.CloudHandlers
{
    public class DescriptionsRetriever
    {
        public async Task<List<DescriptionsResponse>> GetParameterDescriptions(string customerId, string apiKey)
        {
            using (HttpClient client = new HttpClient())
            {
                var request = new APICredentials { CustomerId = customerId, APIKey = apiKey };
                client.BaseAddress = new Uri(ConfigHelper.GetURL());
                var formatter = new JsonMediaTypeFormatter();
                var jsonData = new ObjectContent<APICredentials>(request, formatter);
                // This path has no leading '/', unlike the other handlers, so it resolves relative
                // to the base address and keeps that address's path up to its last '/'.
                var response = await client.PostAsync("v1/VehicleConfigFile/GetDescriptions", jsonData);

                // Throws HttpRequestException on a non-success status, so callers never receive a
                // list from a failed reply.
                response.EnsureSuccessStatusCode();

                return await response.Content.ReadAsAsync<List<DescriptionsResponse>>();
            }
        }
    }
}
