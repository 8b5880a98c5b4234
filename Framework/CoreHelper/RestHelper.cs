using Newtonsoft.Json.Linq;
using RestSharp;

namespace CoreHelper
{
    /// <summary>
    /// REST calls to a controller.
    /// </summary>
    public static class RestHelper
    {
        public static string GetBaseUrl(string ip, int port, bool https = false)
        {
            return $"{(https ? "https" : "http")}://{ip}:{port}";
        }

        /// <summary>
        /// GET of a path on the controller.
        /// </summary>
        public static IRestResponse GetContent(string ip, int port, bool https, string path)
        {
            var client = new RestClient(GetBaseUrl(ip, port, https));
            return client.Execute(new RestRequest(path, Method.GET));
        }

        /// <summary>
        /// Reads the reply envelope {"code":..,"data":..}: true for code 0, with data as text.
        /// </summary>
        public static bool ProcessResponse(string content, out string data)
        {
            data = null;
            try
            {
                var envelope = JObject.Parse(content);
                if (envelope.Value<int?>("code") != 0)
                {
                    return false;
                }
                var value = envelope["data"];
                data = value == null || value.Type == JTokenType.Null ? null : value.Type == JTokenType.String ? value.ToString() : value.ToString(Newtonsoft.Json.Formatting.None);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
