/*
 * Posts a verification record, made of the key, the base64 data and the IMEI, to the cloud service
 * as JSON. Only the status is checked; the reply body is ignored.
 */
using ElvoVel.Communications.DTOs;
using ElvoVel.Helpers;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;

namespace ElvoVel.CloudHandlers
{
    public class ConfigFileVerificationUploader
    {
        public async Task UploadVerification(string base64Key, string base64Data, string imei)
        {
            using (HttpClient client = new HttpClient())
            {
                var request = new VerifyConfigFileRequest { Key = base64Key, Data = base64Data, IMEI = imei };
                client.BaseAddress = new System.Uri(ConfigHelper.GetURL());
                var formatter = new JsonMediaTypeFormatter();
                var jsonData = new ObjectContent<VerifyConfigFileRequest>(request, formatter);
                var response = await client.PostAsync("/v1/VehicleConfigFile/Verify", jsonData);
                // A non-success status throws HttpRequestException; on success nothing is
                // returned.
                response.EnsureSuccessStatusCode();
            }
        }
    }
}
