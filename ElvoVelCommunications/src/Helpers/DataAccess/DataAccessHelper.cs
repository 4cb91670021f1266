/*
 * Sends HTTP requests through one shared static HttpClient and wraps each outcome in a
 * DataAccessResponse<T>. ProcessRequest builds the body, dispatches by verb through
 * processHttpResponse, and turns an exception thrown while sending into a failed response instead
 * of rethrowing it. Only errors in building the body reach the caller as exceptions. The static
 * Translator is handed to every response for its error text, so it takes effect for requests made
 * after it is set.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace ElvoVel.Communications.Helpers.DataAccess
{
    public class DataAccessHelper
    {
        /// <summary>
        /// Maps a message id to display text; when null, DataAccessResponse falls back to its
        /// built-in English messages.
        /// </summary>
        public static Func<int, string> Translator;

        /// <summary>
        /// Single client reused by every request.
        /// </summary>
        protected static HttpClient httpClient = new HttpClient();

        public enum RequestType
        {
            Get,
            Post,
            Put,
            Delete
        }

        public enum ContentType
        {
            Json,
            String
        }

        /// <summary>
        /// Get and Delete send no body, so content passed with them is ignored; the default
        /// branch's exception is caught by ProcessRequest.
        /// </summary>
        private static async Task<HttpResponseMessage> processHttpResponse(Uri requestUri, RequestType type, HttpContent content = null)
        {
            switch (type)
            {
                case RequestType.Post:
                    return await httpClient.PostAsync(requestUri, content);
                case RequestType.Put:
                    return await httpClient.PutAsync(requestUri, content);
                case RequestType.Delete:
                    return await httpClient.DeleteAsync(requestUri);
                case RequestType.Get:
                    return await httpClient.GetAsync(requestUri);
                default:
                    throw new ArgumentException(string.Format("'{0}' value '{1}' not accounted for.", nameof(RequestType), type), nameof(type));
            }
        }

        public static async Task<DataAccessResponse<T>> ProcessRequest<T>(Uri requestUri, RequestType type, object body = null, ContentType contentType = ContentType.Json) where T : class
        {
            // Generate content

            StringContent content = null;

            if (body != null)
            {
                if (contentType == ContentType.Json)
                {
                    content = new StringContent(JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8, "application/json");
                }
                else if (contentType == ContentType.String)
                {
                    // Exact type check, so only a string is accepted; it is sent as a form body
                    // prefixed with "=", e.g. "abc" becomes "=abc".
                    if (body.GetType() == typeof(string))
                    {
                        content = new StringContent(string.Format("={0}", body), System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
                    }
                    else
                    {
                        throw new ArgumentException("Argument 'body' must be of type String.", nameof(body));
                    }
                }
                else
                {
                    throw new ArgumentException(string.Format("{0} value '{1}' not accounted for.", nameof(ContentType), contentType), nameof(contentType));
                }
            }

            // Process request

            HttpResponseMessage httpResponse = null;
            Exception exception = null;
            // Any failure while sending, including network errors and the unknown-verb
            // ArgumentException, is stored and carried into the response.
            try
            {
                httpResponse = await processHttpResponse(requestUri, type, content);
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            // Return Data Access Response

            DataAccessResponse<T> response;
            if (exception == null)
            {
                response = new DataAccessResponse<T>(httpResponse, Translator);
            }
            else
            {
                response = new DataAccessResponse<T>(exception, Translator);
            }
            return response;

        }

        /// <summary>
        /// Always uses Json content; a malformed string makes the Uri constructor throw before any
        /// request is sent.
        /// </summary>
        public static async Task<DataAccessResponse<T>> ProcessRequest<T>(string requestUri, RequestType type, object body = null) where T : class
        {
            return await ProcessRequest<T>(new Uri(requestUri), type, body);
        }

    }
}
