// Stand-in for the outside u-center service, which runs on the user's computer at
// http://127.0.0.1:19999/ (UServerAPI.cs:34). It answers
// GET /unico/v1/ucenter/device-list?clientType=10 with the controller stand-ins registered with
// it, each with the unico port the program then logs in to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class UCenterStandIn : IDisposable
    {
        /// <summary>Fixed address of the u-center service (UServerAPI.cs:34).</summary>
        public const string DefaultIp = "127.0.0.1";
        public const int DefaultPort = 19999;

        private readonly object _sync = new object();
        private readonly List<ControllerStandIn> _controllers = new List<ControllerStandIn>();
        private StandInHttpHost _host;

        public UCenterStandIn()
            : this(DefaultIp, DefaultPort)
        {
        }

        public UCenterStandIn(string ip, int port)
        {
            if (!IPAddress.IsLoopback(IPAddress.Parse(ip)))
            {
                throw new ArgumentException("A stand-in lives on a loopback address only: " + ip, "ip");
            }
            Ip = ip;
            Port = port;
        }

        public string Ip { get; private set; }
        public int Port { get; private set; }

        /// <summary>
        /// Name of data's single member. The program reads data as an object with exactly one
        /// member and takes its value as the list (GetJsonObjVal, UServerAPI.cs:41, 702-712); the
        /// real name is not in the tree.
        /// </summary>
        public string ListMemberName { get; set; } = "deviceList";

        /// <summary>The clientType of every device-list request, in order.</summary>
        public List<string> ClientTypes { get; } = new List<string>();

        public IReadOnlyList<ControllerStandIn> Controllers
        {
            get
            {
                lock (_sync)
                {
                    return _controllers.ToList();
                }
            }
        }

        public void Register(ControllerStandIn controller)
        {
            lock (_sync)
            {
                if (!_controllers.Contains(controller))
                {
                    _controllers.Add(controller);
                }
            }
        }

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
            _host = new StandInHttpHost(new[] { "http://" + Ip + ":" + Port + "/" }, Handle);
            _host.Start();
        }

        public void Stop()
        {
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

        /// <summary>
        /// Each entry is a ControllerUServer{ip, modelName, protocols:[{linkType, port}]}; the
        /// program uses the port of the first "http" protocol for every later call
        /// (UServerAPI.cs:72). An empty list is what the service gives with no controller; the
        /// program reports it as null (UServerAPI.cs:44).
        /// </summary>
        public JObject DeviceListData()
        {
            var list = new JArray();
            foreach (var controller in Controllers)
            {
                var protocol = new JObject();
                protocol["linkType"] = "http";
                protocol["port"] = controller.UnicoPort;
                var device = new JObject();
                device["ip"] = controller.Ip;
                device["modelName"] = controller.ModelName;
                device["sn"] = controller.Sn;
                device["protocols"] = new JArray(protocol);
                list.Add(device);
            }
            var data = new JObject();
            data[ListMemberName] = list;
            return data;
        }

        private Task Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant();
            Reply reply;
            if (path != "/unico/v1/ucenter/device-list")
            {
                reply = Reply.Error(404, "no such path");
            }
            else if (request.HttpMethod != "GET")
            {
                reply = Reply.Error(405, "GET expected");
            }
            else
            {
                lock (_sync)
                {
                    ClientTypes.Add(request.QueryString["clientType"]);
                }
                reply = Reply.Ok(DeviceListData());
            }
            StandInHttpHost.Write(context.Response, reply);
            return Task.CompletedTask;
        }
    }
}
