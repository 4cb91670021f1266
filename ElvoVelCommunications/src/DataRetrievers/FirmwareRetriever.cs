using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using ElvoVel.Communications.DTOs;
using ElvoVel.Communications.Helpers.DataAccess;
using static ElvoVel.Communications.Helpers.DataAccess.DataAccessHelper;

namespace ElvoVel.Communications.DataRetrievers
{
    /// <summary>
    /// Class for retrieving firmware information
    /// </summary>
    public class FirmwareRetriever
    {
        /// <summary>
        /// Retrieves the list of NC-1701 firmware versions
        /// </summary>
        /// <param name="webServiceBaseUrl">Sets the Web Service URL</param>
        /// <param name="customerId">Sets the Customer ID</param>
        /// <param name="apiKey">Sets the API key</param>
        /// <returns>Data access response containing list of firmware versions</returns>
        public static async Task<DataAccessResponse<List<FirmwareListItem>>> GetFirmwareVersions(string webServiceBaseUrl, string customerId, string apiKey)
        {
            // The relative path has no leading slash, so it is appended to the base URL only if
            // that URL ends with a slash; otherwise its last path segment is replaced. Customer ID
            // and API key travel in the JSON body.
            return await DataAccessHelper.ProcessRequest<List<FirmwareListItem>>(
                new Uri(new Uri(webServiceBaseUrl), "v1/NC1701Firmware/ListVersions"),
                RequestType.Post,
                new { CustomerId = customerId, APIKey = apiKey },
                ContentType.Json);
        }

        /// <summary>
        /// Retrieves the NC-1701 firmware clear code
        /// </summary>
        /// <param name="webServiceBaseUrl">Sets the Web Service URL</param>
        /// <param name="key">Sets the Request Upgrade Key response</param>
        /// <returns>Data access response containing the unlock code</returns>
        public static async Task<DataAccessResponse<GenerateUnlockCodeResponse>> GenerateFirmwareUnlockKey(string webServiceBaseUrl, string key)
        {
            // The key is URL-encoded before being sent as a plain string body, so characters such
            // as plus or slash survive the service's form-style decoding. A null key throws inside
            // the encoder before any request is made.
            return await DataAccessHelper.ProcessRequest<GenerateUnlockCodeResponse>(
                new Uri(new Uri(webServiceBaseUrl), "v1/NC1701Firmware/GenerateUnlockCode"),
                RequestType.Post,
                WebUtility.UrlEncode(key),
                ContentType.String);
        }
    }
}
