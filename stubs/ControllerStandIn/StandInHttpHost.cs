// Stand-in plumbing for the outside services (LED controller, u-center): a small HttpListener
// loop that hands every request to one handler, plus the JSON envelope the 020 network layer
// reads. Success is {"code":0,"data":...}: HttpRequestAccesser yields code/data,
// RestHelper.ProcessResponse extracts data, XServerResponse<T> binds Code/Data
// (XxControllerCabinetController.cs:1081), and the RestSharp call sites also require HTTP 200.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    /// <summary>
    /// One answer: an HTTP status and a JSON body.
    /// </summary>
    internal sealed class Reply
    {
        public int Status { get; private set; }
        public JToken Body { get; private set; }

        /// <summary>
        /// {"code":0,"data":data}. data is never left out, so a reader that takes data["..."] or
        /// data.ToString() always finds the member.
        /// </summary>
        public static Reply Ok(JToken data)
        {
            var body = new JObject();
            body["code"] = 0;
            body["data"] = data ?? JValue.CreateNull();
            return new Reply { Status = 200, Body = body };
        }

        /// <summary>
        /// A failure: the HTTP status is repeated as a nonzero code, so both the RestSharp call
        /// sites (StatusCode != OK) and the HttpRequestAccesser ones (code != 0) see it.
        /// </summary>
        public static Reply Error(int status, string message)
        {
            var body = new JObject();
            body["code"] = status;
            body["message"] = message;
            body["data"] = JValue.CreateNull();
            return new Reply { Status = status, Body = body };
        }
    }

    /// <summary>
    /// Runs an HttpListener on the given prefixes and serves each request on the thread pool.
    /// </summary>
    internal sealed class StandInHttpHost : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<HttpListenerContext, Task> _handler;

        public StandInHttpHost(IEnumerable<string> prefixes, Func<HttpListenerContext, Task> handler)
        {
            foreach (var prefix in prefixes)
            {
                _listener.Prefixes.Add(prefix);
            }
            _handler = handler;
        }

        public bool IsListening
        {
            get { return _listener.IsListening; }
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }
            _listener.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        private async Task AcceptLoop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // Stop() makes the pending GetContextAsync throw; that ends the loop.
                    return;
                }
                _ = Task.Run(() => Serve(context));
            }
        }

        private async Task Serve(HttpListenerContext context)
        {
            try
            {
                await _handler(context);
            }
            catch (Exception ex)
            {
                try
                {
                    Write(context.Response, Reply.Error(500, ex.Message));
                }
                catch (Exception)
                {
                    // The connection is already gone or the answer was already sent.
                }
            }
        }

        public static byte[] ReadBody(HttpListenerRequest request)
        {
            if (!request.HasEntityBody)
            {
                return new byte[0];
            }
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        public static void Write(HttpListenerResponse response, Reply reply)
        {
            var bytes = Encoding.UTF8.GetBytes(reply.Body.ToString(Formatting.None));
            response.StatusCode = reply.Status;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }
    }

    /// <summary>
    /// Tolerant readers for the request bodies: member names are matched without regard to case
    /// (the 020 DTOs are serialized by helpers whose naming policy is not in the tree).
    /// </summary>
    internal static class Json
    {
        public static JToken Parse(byte[] body)
        {
            if (body == null || body.Length == 0)
            {
                return null;
            }
            return JToken.Parse(Encoding.UTF8.GetString(body));
        }

        public static JToken Get(JToken token, string name)
        {
            var obj = token as JObject;
            return obj == null ? null : obj.GetValue(name, StringComparison.OrdinalIgnoreCase);
        }

        public static long GetLong(JToken token, string name, long fallback)
        {
            var value = Get(token, name);
            if (value == null || value.Type == JTokenType.Null)
            {
                return fallback;
            }
            if (value.Type == JTokenType.Boolean)
            {
                return value.Value<bool>() ? 1 : 0;
            }
            return Convert.ToInt64(value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
        }

        public static double GetDouble(JToken token, string name, double fallback)
        {
            var value = Get(token, name);
            if (value == null || value.Type == JTokenType.Null)
            {
                return fallback;
            }
            return Convert.ToDouble(value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Cabinet ids arrive as numbers ("idList", XxControllerCabinetController.cs:216), as
        /// decimal strings ("cabinetIDs", UServerAPI.cs:297) or comma-joined ("id=3,7",
        /// XxControllerCabinetController.cs:366; "cabinetIds", UServerAPI.cs:414).
        /// </summary>
        public static List<ulong> ReadIds(JToken token)
        {
            var ids = new List<ulong>();
            if (token == null || token.Type == JTokenType.Null)
            {
                return ids;
            }
            if (token is JArray array)
            {
                foreach (var item in array)
                {
                    ids.AddRange(ReadIds(item));
                }
                return ids;
            }
            return ReadIds(token.ToString());
        }

        public static List<ulong> ReadIds(string text)
        {
            var ids = new List<ulong>();
            if (string.IsNullOrWhiteSpace(text))
            {
                return ids;
            }
            foreach (var part in text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                ids.Add(ulong.Parse(part.Trim(), System.Globalization.CultureInfo.InvariantCulture));
            }
            return ids;
        }

        /// <summary>
        /// Data bytes: a JSON array of numbers, or a string in base64 (the encoding the bin uses,
        /// UServerService.cs:72) or, failing that, hex.
        /// </summary>
        public static byte[] ReadBytes(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return new byte[0];
            }
            if (token is JArray array)
            {
                var bytes = new byte[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    bytes[i] = (byte)array[i].Value<int>();
                }
                return bytes;
            }
            var text = token.ToString().Trim();
            try
            {
                return Convert.FromBase64String(text);
            }
            catch (FormatException)
            {
                return Convert.FromHexString(text.Replace(" ", "").Replace("-", ""));
            }
        }
    }
}
