// Stand-in for the outside LED controller: its "unico" HTTP API, used in u-center mode. The
// program logs in (POST /unico/v1/system/auth/login) and sends the token it got as the bare
// Authorization header on every other call (UServerAPI.cs:116, 415); calls without it get 401.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public partial class ControllerStandIn
    {
        private readonly HashSet<string> _tokens = new HashSet<string>();
        private readonly Dictionary<ulong, int> _upgradeStatus = new Dictionary<ulong, int>();

        /// <summary>The user name the login accepts (UServerAPI.cs:75).</summary>
        public string UnicoUserName { get; set; } = "admin";
        /// <summary>
        /// The password the login accepts; null accepts any. The real one is not in the tree
        /// (UServerAPI.cs:76 holds a placeholder).
        /// </summary>
        public string UnicoPassword { get; set; }
        /// <summary>The last token issued.</summary>
        public string UnicoToken { get; private set; }

        public List<List<int>> RefreshRequests { get; } = new List<List<int>>();
        public bool DynamicBoosterEnabled { get; private set; }
        public int DynamicBoosterLevel { get; private set; }
        public double? SyncLockFrameRate { get; private set; }
        public int? SyncLockType { get; private set; }
        public double? Gamma { get; private set; }

        private Reply HandleUnico(HttpListenerRequest request, string method, string path, byte[] body)
        {
            if (path == "/unico/v1/system/auth/login")
            {
                return Expect(method, "POST") ?? Login(body);
            }
            if (!path.StartsWith("/unico/v1/"))
            {
                return null;
            }
            var authorization = request.Headers["Authorization"];
            lock (_sync)
            {
                if (authorization == null || !_tokens.Contains(authorization))
                {
                    return Reply.Error(401, "login first");
                }
            }

            switch (path)
            {
                case "/unico/v1/node/detail":
                    return Expect(method, "GET") ?? Reply.Ok(NodeDetail());
                case "/unico/v1/node/subcards":
                    // SubCards{subcards:[{modelId, slotId}]} (UServerAPI.cs:161-172).
                    return Expect(method, "GET") ?? Reply.Ok(new JObject { ["subcards"] = OutputCards() });
                case "/unico/v1/cabinet/info-v2":
                    return Expect(method, "GET") ?? Reply.Ok(new JArray(Cabinets.Select(c => c.ToUnicoInfo())));
                case "/unico/v1/cabinet/bin":
                    return Expect(method, "PUT") ?? StoreBin(body, "unico", "cabinetIDs", "binData", (ids, write) => new JObject { ["cabinetIDs"] = new JArray(ids.Select(id => id.ToString())) });
                case "/unico/v1/cabinet/solid":
                    return Expect(method, "PUT") ?? Command(Solids, "unico", Json.Parse(body), "cabinetIDs");
                case "/unico/v1/cabinet/reboot":
                    return Expect(method, "PUT") ?? Command(Reboots, "unico", Json.Parse(body), "cabinetIDs");
                case "/unico/v1/cabinet/upgrade":
                    return Expect(method, "PUT") ?? UnicoUpgrade(request, body);
                case "/unico/v1/cabinet/states-progress":
                    return Expect(method, "GET") ?? Reply.Ok(UpgradeProgress());
                case "/unico/v1/cabinet/read-data-transfer":
                    return Expect(method, "PUT") ?? UnicoReadData(body);
                case "/unico/v1/cabinet/write-data-transfer":
                    return Expect(method, "PUT") ?? WriteCardData(body, "unico");
                case "/unico/v1/cabinet/refresh":
                    return Expect(method, "PUT") ?? Refresh(body);
                case "/unico/v1/screen/dynamic-booster":
                    return Expect(method, "PUT") ?? DynamicBooster(body);
                case "/unico/v1/ledscreen/sync-lock":
                    return Expect(method, "PUT") ?? SyncLock(body);
                case "/unico/v1/ledscreen/gamma":
                    return Expect(method, "PUT") ?? SetGamma(body);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Body {"username","password","captcha","captchaId"} (UServerAPI.cs:74-82). data must be
        /// an object with exactly one member, the token (GetJsonObjVal, UServerAPI.cs:88, 702-712).
        /// </summary>
        private Reply Login(byte[] body)
        {
            var json = Json.Parse(body);
            var user = Json.Get(json, "username")?.ToString();
            var password = Json.Get(json, "password")?.ToString();
            if (user != UnicoUserName || (UnicoPassword != null && password != UnicoPassword))
            {
                return Reply.Error(401, "wrong user name or password");
            }
            var token = Guid.NewGuid().ToString("N");
            lock (_sync)
            {
                _tokens.Add(token);
                UnicoToken = token;
            }
            return Reply.Ok(new JObject { ["token"] = token });
        }

        /// <summary>ControllerInfo{general{name}, modelId, sn, version, deviceType (one-based)} (UServerAPI.cs:122-129).</summary>
        private JObject NodeDetail()
        {
            var general = new JObject();
            general["name"] = Name;
            var detail = new JObject();
            detail["general"] = general;
            detail["modelId"] = ModelId;
            detail["sn"] = Sn;
            detail["version"] = HwVersion;
            detail["deviceType"] = DeviceType + 1;
            return detail;
        }

        /// <summary>
        /// Multipart cabinetIds="1,2", moduleID, file fileData (UServerAPI.cs:411-419). The answer's
        /// top-level "code" must read "0" (430), then the program polls states-progress.
        /// </summary>
        private Reply UnicoUpgrade(HttpListenerRequest request, byte[] body)
        {
            var parts = Multipart.Parse(request.ContentType, body);
            MultipartPart ids;
            MultipartPart file;
            if (!parts.TryGetValue("cabinetIds", out ids) || !parts.TryGetValue("fileData", out file))
            {
                return Reply.Error(400, "multipart fields cabinetIds and fileData expected");
            }
            var idList = Json.ReadIds(ids.Text);
            var bad = CheckIds(idList);
            if (bad != null)
            {
                return bad;
            }
            MultipartPart moduleId;
            RecordFirmware("unico", idList, parts.TryGetValue("moduleID", out moduleId) ? int.Parse(moduleId.Text) : 0, file.Data);
            return Reply.Ok(new JObject { ["cabinetIds"] = ids.Text, ["length"] = file.Data.Length });
        }

        /// <summary>
        /// Keeps the firmware and marks its cabinets done: status 3 is "finished" for the
        /// program (UServerAPI.cs:475).
        /// </summary>
        private void RecordFirmware(string source, List<ulong> ids, int moduleId, byte[] file)
        {
            lock (_sync)
            {
                FirmwareUpdates.Add(new FirmwareUpdate { Source = source, Ids = ids, ModuleId = moduleId, File = file });
                _upgradeStatus.Clear();
                foreach (var id in ids)
                {
                    _upgradeStatus[id] = 3;
                }
            }
        }

        /// <summary>List&lt;UpdateState{status}&gt; for the cabinets of the last upgrade; empty before any (UServerAPI.cs:470-480).</summary>
        private JArray UpgradeProgress()
        {
            var list = new JArray();
            lock (_sync)
            {
                foreach (var pair in _upgradeStatus)
                {
                    list.Add(new JObject { ["cabinetID"] = pair.Key.ToString(), ["status"] = pair.Value });
                }
            }
            return list;
        }

        /// <summary>
        /// Body SelfTestReadUServer(outputIndex, cardIndex, address, subCardId, dataLen)
        /// (XxControllerSelfTestToolController.cs:33, no CX offset on this path). data is an
        /// object with one member, whose value GetJsonObjVal returns (UServerAPI.cs:528-529).
        /// </summary>
        private Reply UnicoReadData(byte[] body)
        {
            var json = Json.Parse(body);
            var length = (int)Json.GetLong(json, "dataLen", 0);
            if (length < 0 || length > 16 * 1024 * 1024)
            {
                return Reply.Error(400, "bad dataLen " + length);
            }
            var data = ReadCardMemory(
                (int)Json.GetLong(json, "outputIndex", 0),
                (int)Json.GetLong(json, "cardIndex", 0),
                (int)Json.GetLong(json, "subCardId", 0),
                (uint)Json.GetLong(json, "address", 0),
                length);
            return Reply.Ok(new JObject { ["data"] = Convert.ToBase64String(data) });
        }

        /// <summary>{"slotIds":[...]} (UServerAPI.cs:639-646).</summary>
        private Reply Refresh(byte[] body)
        {
            var slots = Json.Get(Json.Parse(body), "slotIds") as JArray;
            if (slots == null)
            {
                return Reply.Error(400, "slotIds expected");
            }
            lock (_sync)
            {
                RefreshRequests.Add(slots.Select(s => s.Value<int>()).ToList());
            }
            return Reply.Ok(new JObject { ["slotIds"] = slots });
        }

        /// <summary>[{"screenID":65535,"enable":0|1,"level":n}] (UServerAPI.cs:551-560).</summary>
        private Reply DynamicBooster(byte[] body)
        {
            var config = (Json.Parse(body) as JArray)?.FirstOrDefault();
            if (config == null)
            {
                return Reply.Error(400, "a list of one config expected");
            }
            lock (_sync)
            {
                DynamicBoosterEnabled = Json.GetLong(config, "enable", 0) != 0;
                DynamicBoosterLevel = (int)Json.GetLong(config, "level", 0);
            }
            return Reply.Ok(new JArray(config));
        }

        /// <summary>
        /// [{"frameRate":f,"syncLockType":3,"ledScreenID":65535}] (UServerAPI.cs:592-599). The
        /// controller takes the new rate and reports it on the WebSocket, as a frame-rate change.
        /// </summary>
        private Reply SyncLock(byte[] body)
        {
            var config = (Json.Parse(body) as JArray)?.FirstOrDefault();
            if (config == null)
            {
                return Reply.Error(400, "a list of one config expected");
            }
            var frameRate = Json.GetDouble(config, "frameRate", 0);
            if (frameRate <= 0)
            {
                return Reply.Error(400, "frameRate must be positive");
            }
            lock (_sync)
            {
                SyncLockFrameRate = frameRate;
                SyncLockType = (int)Json.GetLong(config, "syncLockType", 0);
            }
            PushFrameRate(frameRate);
            return Reply.Ok(new JArray(config));
        }

        /// <summary>{"gammaValue":f} (UServerAPI.cs:676-679).</summary>
        private Reply SetGamma(byte[] body)
        {
            var value = Json.GetDouble(Json.Parse(body), "gammaValue", double.NaN);
            if (double.IsNaN(value))
            {
                return Reply.Error(400, "gammaValue expected");
            }
            lock (_sync)
            {
                Gamma = value;
            }
            return Reply.Ok(new JObject { ["gammaValue"] = value });
        }
    }
}
