// Stand-in for the outside LED controller (the "X-server" device) that the 020 network layer
// finds and drives. It lives on one loopback address and serves, from the state it keeps:
//   * the UDP discovery datagram to 127.0.0.1:54623 (Announce, XxControllerScanService.cs),
//   * the direct REST API on http://<ip>:<restPort>/ (ControllerStandIn.Rest.cs),
//   * the unico API for u-center mode on http://<ip>:<unicoPort>/ (ControllerStandIn.Unico.cs),
//   * the xcenter event WebSocket on ws://<ip>:19000/api/v1/xcenter/ws (XxControllerListener.cs).
// Whatever the program writes (bins, firmware, solid/reboot, card data, ...) is kept in public
// lists so that tests can assert on it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public partial class ControllerStandIn : IDisposable
    {
        /// <summary>Fixed xcenter WebSocket port (XxControllerListener.cs:30).</summary>
        public const int WebSocketPort = 19000;
        /// <summary>xcenter WebSocket path (XxControllerListener.cs:103).</summary>
        public const string WebSocketPath = "/api/v1/xcenter/ws";
        /// <summary>Where the program listens for discovery datagrams (XxControllerScanService.cs:35).</summary>
        public const int DiscoveryPort = 54623;
        /// <summary>
        /// Lock holder reported when a test sets Locked without naming one: a documentation-only
        /// address (RFC 5737), so it is never one of this machine's addresses and the 020 lock
        /// checks treat the controller as held by another computer. Nothing is ever sent to it.
        /// </summary>
        public const string OtherComputerIp = "192.0.2.10";

        private readonly object _sync = new object();
        private readonly List<WebSocketClient> _clients = new List<WebSocketClient>();
        private readonly Dictionary<string, Dictionary<uint, byte>> _memory = new Dictionary<string, Dictionary<uint, byte>>();
        private StandInHttpHost _host;
        private bool _locked;
        private string _lockHolderIp = "";

        /// <summary>
        /// A controller on ip (a loopback address, one per controller because the WebSocket port is
        /// fixed), REST on restPort, unico on restPort + 1.
        /// </summary>
        public ControllerStandIn(string ip, int restPort, string type, IEnumerable<StandInCabinet> cabinets)
            : this(ip, restPort, type, cabinets, restPort + 1)
        {
        }

        public ControllerStandIn(string ip, int restPort, string type, IEnumerable<StandInCabinet> cabinets, int unicoPort)
        {
            var address = IPAddress.Parse(ip);
            if (!IPAddress.IsLoopback(address) || address.AddressFamily != AddressFamily.InterNetwork)
            {
                throw new ArgumentException("A stand-in lives on an IPv4 loopback address only: " + ip, "ip");
            }
            if (restPort == unicoPort || restPort == WebSocketPort || unicoPort == WebSocketPort)
            {
                throw new ArgumentException("REST, unico and WebSocket ports must differ");
            }

            Ip = ip;
            RestPort = restPort;
            UnicoPort = unicoPort;
            Type = type ?? "";
            Cabinets = cabinets == null ? new List<StandInCabinet>() : cabinets.ToList();
            Name = (IsMx ? "MX" : "CX") + " stand-in";
            ModelName = Name;
            ModelId = IsMx ? (ushort)0x1001 : (ushort)0x1002;
            Sn = "SI" + ip.Replace(".", "");
            DeviceKey = ip + ":" + restPort;
        }

        // ---- identity, as GET /api/v1/device/hw and unico node/detail report it ----

        public string Ip { get; private set; }
        public int RestPort { get; private set; }
        public int UnicoPort { get; private set; }
        /// <summary>Hardware type; "g3.5" (any case) makes 020 treat it as MX, anything else as CX (XxDeviceInfoManagerService.cs:71).</summary>
        public string Type { get; private set; }
        public bool IsMx
        {
            get { return Type.ToLowerInvariant() == "g3.5"; }
        }
        public List<StandInCabinet> Cabinets { get; private set; }
        public string Name { get; set; }
        /// <summary>Empty by default; 020 then shows Name (XxControllerInfoManagerService.cs:141).</summary>
        public string CustomName { get; set; } = "";
        /// <summary>The name u-center lists (ControllerUServer.modelName).</summary>
        public string ModelName { get; set; }
        public ushort ModelId { get; set; }
        public string Sn { get; set; }
        public string HwVersion { get; set; } = "1.0.0";
        /// <summary>Zero-based as in DeviceCapability; unico sends it one-based (UServerAPI.cs:129).</summary>
        public int DeviceType { get; set; }
        /// <summary>Must hold V&lt;d&gt;.&lt;d&gt; of at least 1.1 for 020 to read the output cards (XxControllerHwController.cs:98-113).</summary>
        public string ProtocolVersion { get; set; } = "V1.1";
        public ushort OutputCardModelId { get; set; } = 0x2001;
        /// <summary>The part of the WebSocket deviceKey before ':' must be this IP (XxControllerListener.cs:403-411).</summary>
        public string DeviceKey { get; set; }

        // ---- live state ----

        public double FrameRate { get; set; } = 60;

        /// <summary>
        /// Hardware lock. Setting it true without a holder makes OtherComputerIp the holder;
        /// a "Reset" request from the program clears both.
        /// </summary>
        public bool Locked
        {
            get
            {
                lock (_sync)
                {
                    return _locked;
                }
            }
            set
            {
                lock (_sync)
                {
                    _locked = value;
                    if (value && string.IsNullOrEmpty(_lockHolderIp))
                    {
                        _lockHolderIp = OtherComputerIp;
                    }
                    if (!value)
                    {
                        _lockHolderIp = "";
                    }
                }
            }
        }

        public string LockHolderIp
        {
            get
            {
                lock (_sync)
                {
                    return _lockHolderIp;
                }
            }
            set
            {
                lock (_sync)
                {
                    _lockHolderIp = value ?? "";
                }
            }
        }

        public Dictionary<string, bool> PortLinks { get; } = new Dictionary<string, bool>();

        // ---- what the program wrote ----

        public List<BinWrite> BinWrites { get; } = new List<BinWrite>();
        public List<FirmwareUpdate> FirmwareUpdates { get; } = new List<FirmwareUpdate>();
        public List<CabinetCommand> Solids { get; } = new List<CabinetCommand>();
        public List<CabinetCommand> Reboots { get; } = new List<CabinetCommand>();
        public List<CabinetStateOp> StateOps { get; } = new List<CabinetStateOp>();
        public List<PreStoreImageSetting> PreStoreImageSettings { get; } = new List<PreStoreImageSetting>();
        public List<PreStoreImageUpload> PreStoreImageUploads { get; } = new List<PreStoreImageUpload>();
        public List<DataWrite> DataWrites { get; } = new List<DataWrite>();
        /// <summary>"METHOD /path" of every request no handler knew.</summary>
        public List<string> UnhandledRequests { get; } = new List<string>();

        // ---- start and stop ----

        public bool IsRunning
        {
            get { return _host != null && _host.IsListening; }
        }

        public void Start()
        {
            if (IsRunning)
            {
                return;
            }
            var prefixes = new[]
            {
                "http://" + Ip + ":" + RestPort + "/",
                "http://" + Ip + ":" + UnicoPort + "/",
                "http://" + Ip + ":" + WebSocketPort + "/",
            };
            _host = new StandInHttpHost(prefixes, Handle);
            _host.Start();
        }

        public void Stop()
        {
            List<WebSocketClient> clients;
            lock (_sync)
            {
                clients = _clients.ToList();
                _clients.Clear();
            }
            foreach (var client in clients)
            {
                client.Close();
            }
            if (_host != null)
            {
                _host.Stop();
                _host = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        // ---- UDP discovery ----

        /// <summary>
        /// {"data":[{apiPort, https, modelId, connectionMode, ip}]}: the XxDeviceInfo array that
        /// XxControllerScanService.cs:453-466 reads. The program takes the IP from the datagram's
        /// sender (485) and overwrites connectionMode and modelId from /api/v1/device/hw
        /// (XxDeviceInfoManagerService.cs:71-81).
        /// </summary>
        public string AnnouncePayload()
        {
            var device = new JObject();
            device["apiPort"] = RestPort;
            device["https"] = false;
            device["modelId"] = ModelId;
            device["connectionMode"] = IsMx ? "MX" : "CX";
            device["ip"] = Ip;
            var payload = new JObject();
            payload["data"] = new JArray(device);
            return payload.ToString(Formatting.None);
        }

        /// <summary>
        /// Sends one discovery datagram from a socket bound to this controller's IP to
        /// 127.0.0.1:54623.
        /// </summary>
        public void Announce()
        {
            var bytes = Encoding.UTF8.GetBytes(AnnouncePayload());
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Parse(Ip), 0)))
            {
                udp.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, DiscoveryPort));
            }
        }

        // ---- WebSocket events ----

        public int WebSocketClientCount
        {
            get
            {
                lock (_sync)
                {
                    return _clients.Count;
                }
            }
        }

        /// <summary>Waits until at least count WebSocket clients are connected.</summary>
        public bool WaitForWebSocketClients(int count, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            while (WebSocketClientCount < count)
            {
                if (DateTime.UtcNow >= deadline)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Sets FrameRate and pushes currentFrameRateChange to every client. The list items must
        /// be flat objects with a key exactly "currentFrameRate" (XxControllerListener.cs:503-521,
        /// 530-548). Returns how many clients it reached.
        /// </summary>
        public int PushFrameRate(double frameRate)
        {
            FrameRate = frameRate;
            var item = new JObject();
            item["currentFrameRate"] = frameRate;
            var eventData = new JObject();
            eventData["currentFrameRateList"] = new JArray(item);
            return Broadcast(Event("currentFrameRateChange", eventData));
        }

        /// <summary>
        /// Records the link state and pushes outputPortLinkChange with
        /// portLinkState:[{"port":port,"linkState":linkState}] (XxControllerListener.cs:454-489);
        /// port is compared with the selected equipment's OutputId.
        /// </summary>
        public int PushPortLink(string port, bool linkState)
        {
            lock (_sync)
            {
                PortLinks[port] = linkState;
            }
            var item = new JObject();
            item["port"] = port;
            item["linkState"] = linkState;
            var eventData = new JObject();
            eventData["portLinkState"] = new JArray(item);
            return Broadcast(Event("outputPortLinkChange", eventData));
        }

        private JObject Event(string eventType, JObject eventData)
        {
            var data = new JObject();
            data["eventType"] = eventType;
            data["eventData"] = eventData;
            var message = new JObject();
            message["deviceKey"] = DeviceKey;
            message["data"] = data;
            return message;
        }

        private int Broadcast(JObject message)
        {
            var bytes = Encoding.UTF8.GetBytes(message.ToString(Formatting.None));
            List<WebSocketClient> clients;
            lock (_sync)
            {
                clients = _clients.ToList();
            }
            int reached = 0;
            foreach (var client in clients)
            {
                if (client.Send(bytes))
                {
                    reached++;
                }
            }
            return reached;
        }

        private async Task HandleWebSocket(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath.TrimEnd('/');
            if (!string.Equals(path, WebSocketPath, StringComparison.OrdinalIgnoreCase))
            {
                StandInHttpHost.Write(context.Response, Reply.Error(404, "no such path"));
                return;
            }
            if (!context.Request.IsWebSocketRequest)
            {
                StandInHttpHost.Write(context.Response, Reply.Error(400, "WebSocket upgrade expected"));
                return;
            }

            var webSocketContext = await context.AcceptWebSocketAsync(null);
            var client = new WebSocketClient(webSocketContext.WebSocket);
            lock (_sync)
            {
                _clients.Add(client);
            }
            try
            {
                // The program sends nothing; reading keeps the connection alive and answers a close.
                var buffer = new byte[4096];
                while (client.Socket.State == WebSocketState.Open)
                {
                    var result = await client.Socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        client.Close();
                    }
                }
            }
            catch (Exception)
            {
                // The client went away without a close handshake.
            }
            finally
            {
                lock (_sync)
                {
                    _clients.Remove(client);
                }
                client.Socket.Dispose();
            }
        }

        /// <summary>
        /// One connected client; sends are serialized because a WebSocket allows one at a time.
        /// </summary>
        private sealed class WebSocketClient
        {
            private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);

            public WebSocketClient(WebSocket socket)
            {
                Socket = socket;
            }

            public WebSocket Socket { get; private set; }

            public bool Send(byte[] bytes)
            {
                _sendLock.Wait();
                try
                {
                    if (Socket.State != WebSocketState.Open)
                    {
                        return false;
                    }
                    Socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None)
                        .GetAwaiter().GetResult();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    _sendLock.Release();
                }
            }

            public void Close()
            {
                _sendLock.Wait();
                try
                {
                    if (Socket.State == WebSocketState.Open || Socket.State == WebSocketState.CloseReceived)
                    {
                        Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait(1000);
                    }
                }
                catch (Exception)
                {
                    Socket.Abort();
                }
                finally
                {
                    _sendLock.Release();
                }
            }
        }

        // ---- receiver-card memory behind the data-transfer endpoints ----

        /// <summary>Puts bytes into a card's memory, as a write from the program would.</summary>
        public void WriteCardMemory(int outputIndex, int cardIndex, int subCardId, uint address, byte[] data)
        {
            lock (_sync)
            {
                var key = outputIndex + "/" + cardIndex + "/" + subCardId;
                Dictionary<uint, byte> memory;
                if (!_memory.TryGetValue(key, out memory))
                {
                    memory = new Dictionary<uint, byte>();
                    _memory[key] = memory;
                }
                for (int i = 0; i < data.Length; i++)
                {
                    memory[unchecked(address + (uint)i)] = data[i];
                }
            }
        }

        /// <summary>Bytes of a card's memory; bytes never written read as 0.</summary>
        public byte[] ReadCardMemory(int outputIndex, int cardIndex, int subCardId, uint address, int length)
        {
            var data = new byte[length];
            lock (_sync)
            {
                Dictionary<uint, byte> memory;
                if (_memory.TryGetValue(outputIndex + "/" + cardIndex + "/" + subCardId, out memory))
                {
                    for (int i = 0; i < length; i++)
                    {
                        byte value;
                        if (memory.TryGetValue(unchecked(address + (uint)i), out value))
                        {
                            data[i] = value;
                        }
                    }
                }
            }
            return data;
        }

        // ---- request dispatch ----

        private Task Handle(HttpListenerContext context)
        {
            int port = context.Request.LocalEndPoint.Port;
            if (port == WebSocketPort)
            {
                return HandleWebSocket(context);
            }

            var request = context.Request;
            var method = request.HttpMethod.ToUpperInvariant();
            var path = request.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant();
            var body = StandInHttpHost.ReadBody(request);
            Reply reply;
            try
            {
                reply = port == UnicoPort
                    ? HandleUnico(request, method, path, body)
                    : HandleRest(request, method, path, body);
            }
            catch (Exception ex) when (ex is JsonException || ex is FormatException || ex is OverflowException
                || ex is InvalidCastException || ex is ArgumentException)
            {
                reply = Reply.Error(400, "bad request: " + ex.Message);
            }
            if (reply == null)
            {
                lock (_sync)
                {
                    UnhandledRequests.Add(request.HttpMethod + " " + request.Url.PathAndQuery);
                }
                reply = Reply.Error(404, "no such path");
            }
            StandInHttpHost.Write(context.Response, reply);
            return Task.CompletedTask;
        }

        /// <summary>null when the method is the expected one, else a 405 answer.</summary>
        private static Reply Expect(string method, string expected)
        {
            return method == expected ? null : Reply.Error(405, "method " + method + " not allowed, " + expected + " expected");
        }

        /// <summary>null when every id is one of this controller's cabinets, else a 400 answer.</summary>
        private Reply CheckIds(List<ulong> ids)
        {
            foreach (var id in ids)
            {
                if (!Cabinets.Any(c => c.Id == id))
                {
                    return Reply.Error(400, "unknown cabinet id " + id);
                }
            }
            return null;
        }

        private static JArray IdArray(IEnumerable<ulong> ids)
        {
            return new JArray(ids.Select(id => (object)id).ToArray());
        }
    }
}
