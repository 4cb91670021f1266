/*
 * Wraps the outcome of one HTTP call: either a received response, whose body is read into T on
 * success, or an exception, which marks the call failed. UserErrorMessage then chooses a
 * translated or default message from the kind of failure.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace ElvoVel.Communications.Helpers.DataAccess
{
    public class DataAccessResponse<T> where T : class
    {
        private readonly Func<int, string> translator;
        private readonly HttpResponseMessage httpResponse;
        private readonly Exception exception;
        public readonly bool Success;
        public readonly HttpStatusCode StatusCode;
        public readonly T Response;
        /// <summary>
        /// Requires a response built from an HttpResponseMessage; on the exception path
        /// httpResponse is null.
        /// </summary>
        public HttpContentHeaders ContentHeaders { get { return httpResponse.Content.Headers; } }

        public string UserErrorMessage
        {
            get
            {
                string msg = null;
                // Null on success. An exception gives the connection message; otherwise 401 gives
                // the login message and any other status the generic one, each looked up by id
                // through the translator.
                if (Success == false)
                {
                    if (exception == null)
                    {
                        if (StatusCode == HttpStatusCode.Unauthorized)
                        {
                            msg = tryTranslate(448555, "Something went wrong. Please check your login details.");
                        }
                        else
                        {
                            msg = tryTranslate(448556, "Something went wrong. Please try again later.");
                        }
                    }
                    else
                    {
                        // The text must contain {0}, which string.Format fills with a line break.
                        msg = string.Format(tryTranslate(448557, "Something went wrong.{0}Please ensure you have an active Internet connection."), Environment.NewLine);
                    }
                }
                return msg;
            }
        }

        public DataAccessResponse(HttpResponseMessage httpResponse, Func<int, string> translator = null)
        {
            this.translator = translator;

            this.httpResponse = httpResponse;
            this.Success = httpResponse.IsSuccessStatusCode;
            this.StatusCode = httpResponse.StatusCode;

            // The body is read only on success, blocking on Result; otherwise Response stays null.
            // Stream and byte[] are taken raw, string is decoded as a JSON string, and any other T
            // is deserialized from JSON.
            if (Success)
            {
                if (typeof(T) == typeof(System.IO.Stream))
                {
                    Response = (httpResponse.Content.ReadAsStreamAsync().Result) as T;
                }
                else if (typeof(T) == typeof(byte[]))
                {
                    Response = (httpResponse.Content.ReadAsByteArrayAsync().Result) as T;
                }
                else if (typeof(T) == typeof(string))
                {
                    Response = (T)Convert.ChangeType(JsonConvert.DeserializeObject<string>(httpResponse.Content.ReadAsStringAsync().Result), typeof(T));
                }
                else
                {
                    string responseContentStr = httpResponse.Content.ReadAsStringAsync().Result;
                    Response = JsonConvert.DeserializeObject<T>(responseContentStr);
                }
            }
        }

        public DataAccessResponse(Exception exception, Func<int, string> translator = null)
        {
            this.translator = translator;

            this.exception = exception;
            // StatusCode keeps its default value 0 and Response stays null here.
            this.Success = false;
        }

        private string tryTranslate(int id, string defaultValue)
        {
            string translation = defaultValue;
            if (translator != null)
            {
                translation = translator(id);
            }
            return translation;
        }

    }
}
