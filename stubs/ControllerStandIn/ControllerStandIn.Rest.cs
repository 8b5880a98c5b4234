// Stand-in for the outside LED controller: its direct ("X-server") REST API, every path that
// 020_BRARARIOControllerNetworkLayer calls under /api/v1/device/..., /api/v1/screen/output and
// /api/protocol/version. Answers come from the controller's own state; writes are kept.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public partial class ControllerStandIn
    {
        private Reply HandleRest(HttpListenerRequest request, string method, string path, byte[] body)
        {
            switch (path)
            {
                case "/api/v1/device/hw":
                    return Expect(method, "GET") ?? Reply.Ok(HwInfo());
                case "/api/protocol/version":
                    // The data text is searched for V<d>.<d> (XxControllerHwController.cs:101).
                    return Expect(method, "GET") ?? Reply.Ok(ProtocolVersion);
                case "/api/v1/device/outputcard/info":
                    return Expect(method, "GET") ?? Reply.Ok(OutputCards());
                case "/api/v1/device/hw/lock":
                    return HwLock(request, method, body);
                case "/api/v1/device/hw/ipaddress":
                    // IpAddressData{Address} (XxControllerHwController.cs:260).
                    return Expect(method, "GET") ?? Reply.Ok(new JObject { ["address"] = Ip });
                case "/api/v1/device/cabinet":
                    return Expect(method, "GET") ?? Reply.Ok(new JArray(Cabinets.Select(c => c.ToCabinetInfo())));
                case "/api/v1/device/cabinet/baseinfo":
                    return Expect(method, "GET") ?? Reply.Ok(new JArray(Cabinets.Select(c => c.ToBasicProp())));
                case "/api/v1/device/cabinet/state":
                    return Expect(method, "POST") ?? CabinetState(request, body);
                case "/api/v1/device/cabinet/rvcardbin":
                    return Expect(method, "PUT") ?? StoreBin(body, "rest", "idList", "bin", (ids, write) => new JObject { ["idList"] = IdArray(ids), ["length"] = write.Bin.Length });
                case "/api/v1/device/cabinet/rvupdate":
                    return Expect(method, "PUT") ?? RvUpdate(request, body);
                case "/api/v1/device/cabinet/solid":
                    return Expect(method, "PUT") ?? Command(Solids, "rest", Json.Parse(body), "idList");
                case "/api/v1/device/cabinet/reboot":
                    return Expect(method, "PUT") ?? Command(Reboots, "rest", Json.Parse(body), "idList");
                case "/api/v1/device/cabinet/prestoreimage":
                    if (method == "PUT")
                    {
                        return PreStoreImageSetting(body);
                    }
                    return Expect(method, "POST") ?? PreStoreImageUpload(request, body);
                case "/api/v1/device/cabinet/displayparams":
                    return Expect(method, "GET") ?? Reply.Ok(DisplayParams());
                case "/api/v1/screen/output":
                    return Expect(method, "GET") ?? Reply.Ok(ScreenOutput());
                case "/api/v1/device/tool/read/rvcard/data":
                    return Expect(method, "PUT") ?? ReadCardData(body);
                case "/api/v1/device/tool/write/rvcard/data":
                    return Expect(method, "PUT") ?? WriteCardData(body, "rest");
                default:
                    return null;
            }
        }

        /// <summary>ControllerDetailInfo (XxControllerHwController.cs:61; fields used in XxDeviceInfoManagerService.cs:71-81 and XxControllerInfoManagerService.cs:138-146).</summary>
        private JObject HwInfo()
        {
            var capability = new JObject();
            capability["deviceType"] = DeviceType;
            var hw = new JObject();
            hw["ipAddress"] = Ip;
            hw["name"] = Name;
            hw["customName"] = CustomName;
            hw["type"] = Type;
            hw["modelID"] = ModelId;
            hw["sn"] = Sn;
            hw["hwVersion"] = HwVersion;
            hw["capability"] = capability;
            return hw;
        }

        /// <summary>List&lt;ChildCardInfo{ModelId, SlotId}&gt;, one per output-card slot the cabinets use.</summary>
        private JArray OutputCards()
        {
            var cards = new JArray();
            foreach (var slot in Cabinets.Select(c => c.OutputCardId).Distinct().OrderBy(s => s))
            {
                cards.Add(new JObject { ["modelId"] = OutputCardModelId, ["slotId"] = slot });
            }
            return cards;
        }

        /// <summary>
        /// SetHwLock sends HwlockMode.ToString(), i.e. "Get" or "Reset", as the HTTP method
        /// (XxControllerHwController.cs:195-196); methods are compared in upper case, so "GET" and
        /// "RESET" work as well. DELETE also unlocks; PUT/POST lock for the body's "ip", or else for
        /// the caller's address. The answer is LockState{Locked (0/1), Ip} (line 210).
        /// </summary>
        private Reply HwLock(HttpListenerRequest request, string method, byte[] body)
        {
            switch (method)
            {
                case "GET":
                    break;
                case "RESET":
                case "DELETE":
                    Locked = false;
                    break;
                case "PUT":
                case "POST":
                    var holder = Json.Get(Json.Parse(body), "ip")?.ToString();
                    LockHolderIp = string.IsNullOrEmpty(holder) ? request.RemoteEndPoint.Address.ToString() : holder;
                    Locked = true;
                    break;
                default:
                    return Reply.Error(405, "method " + method + " not allowed on the lock");
            }
            var state = new JObject();
            lock (_sync)
            {
                state["locked"] = _locked ? 1 : 0;
                state["ip"] = _lockHolderIp;
            }
            return Reply.Ok(state);
        }

        /// <summary>
        /// Two callers: MxPostCabinetStateOpWithLock sends ?op=N and no body
        /// (XxControllerCabinetController.cs:588-592); MxPutReceiverCardUpdate sends the JSON of
        /// PutPostBody&lt;List&lt;ulong&gt;,int&gt;(ids, type) (1330-1333), whose member names are not
        /// in the tree, so the first array is taken as the ids and the first integer as the type.
        /// </summary>
        private Reply CabinetState(HttpListenerRequest request, byte[] body)
        {
            var record = new CabinetStateOp { Ids = new List<ulong>() };
            var op = request.QueryString["op"];
            if (IsPlaceholder(op))
            {
                return Unfilled("op");
            }
            if (!string.IsNullOrEmpty(op))
            {
                record.Op = int.Parse(op);
            }
            var json = Json.Parse(body) as JObject;
            if (json != null)
            {
                bool haveIds = false;
                foreach (var property in json.Properties())
                {
                    if (property.Value is JArray && !haveIds)
                    {
                        record.Ids = Json.ReadIds(property.Value);
                        haveIds = true;
                    }
                    else if (property.Value.Type == JTokenType.Integer && record.Type == null)
                    {
                        record.Type = property.Value.Value<int>();
                    }
                }
            }
            var bad = CheckIds(record.Ids);
            if (bad != null)
            {
                return bad;
            }
            lock (_sync)
            {
                StateOps.Add(record);
            }
            return Reply.Ok(new JObject { ["op"] = record.Op, ["idList"] = IdArray(record.Ids), ["type"] = record.Type });
        }

        /// <summary>
        /// Keeps a receiver-card bin. REST: {"idList":[...],"bin":"&lt;base64&gt;","notRefreshCard":bool}
        /// (XxControllerCabinetController.cs:214-225); u-center: {"cabinetIDs":["..."],"binData":"&lt;base64&gt;",
        /// "notRefreshCard":0} (UServerAPI.cs:293-301).
        /// </summary>
        private Reply StoreBin(byte[] body, string source, string idsKey, string binKey, Func<List<ulong>, BinWrite, JObject> reply)
        {
            var json = Json.Parse(body);
            var ids = Json.ReadIds(Json.Get(json, idsKey));
            var bad = CheckIds(ids);
            if (bad != null)
            {
                return bad;
            }
            var write = new BinWrite
            {
                Source = source,
                Ids = ids,
                Bin = Convert.FromBase64String(Json.Get(json, binKey)?.ToString() ?? ""),
                NotRefreshCard = Json.GetLong(json, "notRefreshCard", 0) != 0,
            };
            lock (_sync)
            {
                BinWrites.Add(write);
            }
            return Reply.Ok(reply(ids, write));
        }

        /// <summary>
        /// PUT rvupdate?id=1,2&amp;moduleID=N&amp;token={token}: RestSharp puts the file bytes as the
        /// raw body under the content type "multipart/form-data" (XxControllerCabinetController.cs:
        /// 360-371). The token query value is not checked. A real multipart body is
        /// also accepted (its first file part is the firmware).
        /// </summary>
        private Reply RvUpdate(HttpListenerRequest request, byte[] body)
        {
            if (IsPlaceholder(request.QueryString["id"]) || IsPlaceholder(request.QueryString["moduleID"]))
            {
                return Unfilled("id/moduleID");
            }
            var ids = Json.ReadIds(request.QueryString["id"]);
            var bad = CheckIds(ids);
            if (bad != null)
            {
                return bad;
            }
            var file = body;
            if (Multipart.LooksLikeMultipart(request.ContentType, body))
            {
                var filePart = Multipart.Parse(request.ContentType, body).Values.FirstOrDefault(p => p.FileName != null);
                if (filePart != null)
                {
                    file = filePart.Data;
                }
            }
            if (file.Length == 0)
            {
                return Reply.Error(400, "no firmware bytes");
            }
            RecordFirmware("rest", ids, int.Parse(request.QueryString["moduleID"] ?? "0"), file);
            return Reply.Ok(new JObject { ["idList"] = IdArray(ids), ["length"] = file.Length });
        }

        /// <summary>
        /// True for a query value that is still a "{name}" template. RestSharp 106.6.2 and later
        /// (106.10.1 and 106.15.0 are the 106 builds served) turn the query part of a resource into
        /// query parameters and fill AddUrlSegment values into the path only, so
        /// "state?op={op}" and "rvupdate?id={id}&amp;moduleID={moduleID}" arrive unfilled
        /// (XxControllerCabinetController.cs:362-368, 588-592).
        /// </summary>
        private static bool IsPlaceholder(string value)
        {
            return value != null && value.StartsWith("{") && value.EndsWith("}");
        }

        private static Reply Unfilled(string name)
        {
            return Reply.Error(400, "query " + name + " is an unfilled {placeholder}: RestSharp 106.6.2+ fills "
                + "AddUrlSegment into the path only; send it with AddQueryParameter");
        }

        /// <summary>
        /// Solid {"idList":[...],"type":1} (XxControllerCabinetController.cs:713-720), reboot
        /// {"idList":[...]} (789-795); on unico {"cabinetIDs":["..."]} (UServerAPI.cs:337-338, 373-374).
        /// </summary>
        private Reply Command(List<CabinetCommand> into, string source, JToken json, string idsName)
        {
            var ids = Json.ReadIds(Json.Get(json, idsName));
            var bad = CheckIds(ids);
            if (bad != null)
            {
                return bad;
            }
            var type = Json.Get(json, "type");
            var command = new CabinetCommand
            {
                Source = source,
                Ids = ids,
                Type = type == null ? (int?)null : type.Value<int>(),
            };
            lock (_sync)
            {
                into.Add(command);
            }
            return Reply.Ok(new JObject { ["idList"] = IdArray(ids) });
        }

        /// <summary>{"idList","abnormalMode","prestoreImageType"} (XxControllerCabinetController.cs:860-868).</summary>
        private Reply PreStoreImageSetting(byte[] body)
        {
            var json = Json.Parse(body);
            var setting = new PreStoreImageSetting
            {
                Ids = Json.ReadIds(Json.Get(json, "idList")),
                AbnormalMode = (int)Json.GetLong(json, "abnormalMode", 0),
                PrestoreImageType = (int)Json.GetLong(json, "prestoreImageType", 0),
            };
            var bad = CheckIds(setting.Ids);
            if (bad != null)
            {
                return bad;
            }
            lock (_sync)
            {
                PreStoreImageSettings.Add(setting);
            }
            return Reply.Ok(new JObject { ["idList"] = IdArray(setting.Ids) });
        }

        /// <summary>Multipart id="1,2", zoomType, file (XxControllerCabinetController.cs:928-936).</summary>
        private Reply PreStoreImageUpload(HttpListenerRequest request, byte[] body)
        {
            var parts = Multipart.Parse(request.ContentType, body);
            MultipartPart ids;
            MultipartPart file;
            if (!parts.TryGetValue("id", out ids) || !parts.TryGetValue("file", out file))
            {
                return Reply.Error(400, "multipart fields id and file expected");
            }
            MultipartPart zoomType;
            var upload = new PreStoreImageUpload
            {
                Ids = Json.ReadIds(ids.Text),
                ZoomType = parts.TryGetValue("zoomType", out zoomType) ? int.Parse(zoomType.Text) : 0,
                FileName = file.FileName,
                File = file.Data,
            };
            var bad = CheckIds(upload.Ids);
            if (bad != null)
            {
                return bad;
            }
            lock (_sync)
            {
                PreStoreImageUploads.Add(upload);
            }
            return Reply.Ok(new JObject { ["idList"] = IdArray(upload.Ids), ["length"] = upload.File.Length });
        }

        /// <summary>
        /// List&lt;XServerDisplayParams&gt; for 018 (ProtocolLibV3Command.PackagesAndSmartParams.cs:626). That type is not
        /// in the tree; one entry per cabinet with its id, port, index and size.
        /// </summary>
        private JArray DisplayParams()
        {
            var list = new JArray();
            foreach (var cabinet in Cabinets)
            {
                list.Add(new JObject
                {
                    ["id"] = cabinet.Id,
                    ["outputId"] = cabinet.OutputId,
                    ["index"] = cabinet.Index,
                    ["width"] = cabinet.Width,
                    ["height"] = cabinet.Height,
                });
            }
            return list;
        }

        /// <summary>
        /// List&lt;XServerScreenInfo&gt; for 018 (ProtocolLibV3Command.PackagesAndSmartParams.cs:651); 018 reads only
        /// [0].CurrentFrameRate (ProtocolLibV3ReadCommand.cs:868-877).
        /// </summary>
        private JArray ScreenOutput()
        {
            return new JArray(new JObject { ["screenId"] = 0, ["currentFrameRate"] = FrameRate });
        }

        /// <summary>
        /// Body: SelfTestReadRequestV1{OutputIndex, CardIndex, Address, SubCardId, DataLen}
        /// (XxControllerSelfTestToolController.cs:33, 99). For a CX controller 020 adds 0x80000000
        /// to the address of reads only (92-96), so a CX device drops that bit. The data is
        /// answered as one base64 string, which GetV1 returns as data.ToString() (125).
        /// </summary>
        private Reply ReadCardData(byte[] body)
        {
            var json = Json.Parse(body);
            var address = (uint)Json.GetLong(json, "address", 0);
            if (!IsMx)
            {
                address &= 0x7FFFFFFF;
            }
            var length = (int)Json.GetLong(json, "dataLen", 0);
            if (length < 0 || length > 16 * 1024 * 1024)
            {
                return Reply.Error(400, "bad dataLen " + length);
            }
            var data = ReadCardMemory(
                (int)Json.GetLong(json, "outputIndex", 0),
                (int)Json.GetLong(json, "cardIndex", 0),
                (int)Json.GetLong(json, "subCardId", 0),
                address,
                length);
            return Reply.Ok(Convert.ToBase64String(data));
        }

        /// <summary>
        /// Body: SelfTestWriteRequestV1 / SelfTestWriteUServer, not in the tree; taken to be the
        /// read request's members plus "data" (base64, hex or a number array).
        /// </summary>
        private Reply WriteCardData(byte[] body, string source)
        {
            var json = Json.Parse(body);
            var write = new DataWrite
            {
                Source = source,
                OutputIndex = (int)Json.GetLong(json, "outputIndex", 0),
                CardIndex = (int)Json.GetLong(json, "cardIndex", 0),
                SubCardId = (int)Json.GetLong(json, "subCardId", 0),
                Address = (uint)Json.GetLong(json, "address", 0),
                Data = Json.ReadBytes(Json.Get(json, "data")),
            };
            if (!IsMx && source == "rest")
            {
                write.Address &= 0x7FFFFFFF;
            }
            WriteCardMemory(write.OutputIndex, write.CardIndex, write.SubCardId, write.Address, write.Data);
            lock (_sync)
            {
                DataWrites.Add(write);
            }
            return Reply.Ok(new JObject { ["address"] = write.Address, ["length"] = write.Data.Length });
        }
    }
}
