using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace HttpClient
{
    /// <summary>
    /// A controller's reply: code (0 for success) and data, as the reply envelope
    /// {"code":..,"data":..} gives them.
    /// </summary>
    public class HttpResult
    {
        public int code { get; set; }

        public object data { get; set; }
    }

    public static class HttpRequestAccesser
    {
        private static readonly System.Net.Http.HttpClient _client = new System.Net.Http.HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        /// <summary>
        /// Sends one request and reads the reply envelope. The method is the HTTP method's name in
        /// any case; a token goes as the Authorization header. A reply without an envelope gives
        /// code 0 with the whole reply as data when the status is a success, else the status code.
        /// Null when the controller cannot be reached in time.
        /// </summary>
        public static HttpResult HttpRequestNew(string url, string body, string method, string contentType, Dictionary<string, string> headers = null, int timeout = 5000, string token = null)
        {
            try
            {
                return Task.Run(() => SendAsync(url, body, method, contentType, headers, timeout, token)).GetAwaiter().GetResult();
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static async Task<HttpResult> SendAsync(string url, string body, string method, string contentType, Dictionary<string, string> headers, int timeout, string token)
        {
            using (var request = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), url))
            using (var cancel = new CancellationTokenSource(timeout))
            {
                if (!string.IsNullOrEmpty(body))
                {
                    request.Content = new StringContent(body, Encoding.UTF8, contentType);
                }
                if (!string.IsNullOrEmpty(token))
                {
                    request.Headers.TryAddWithoutValidation("Authorization", token);
                }
                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using (var response = await _client.SendAsync(request, cancel.Token).ConfigureAwait(false))
                {
                    var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    JToken reply = null;
                    try
                    {
                        reply = string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text);
                    }
                    catch (Newtonsoft.Json.JsonException)
                    {
                    }
                    if (reply is JObject envelope && envelope["code"] != null)
                    {
                        return new HttpResult { code = envelope.Value<int>("code"), data = envelope["data"] };
                    }
                    return new HttpResult { code = response.IsSuccessStatusCode ? 0 : (int)response.StatusCode, data = (object)reply ?? text };
                }
            }
        }
    }
}
