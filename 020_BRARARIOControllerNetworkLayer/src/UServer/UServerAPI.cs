/*
 * Talks to UServer-managed controllers over HTTP. It discovers controllers through a fixed local
 * endpoint, logs in to each one to get a token, and then sends authenticated reads (detail,
 * sub-cards, cabinets, upgrade progress) and PUT commands that carry that token. Each device call
 * builds its base URL from the controller's ip and the port of its first protocol whose linkType
 * is "http". GetControllerList stores the token on each ControllerUServer, and the later calls
 * read it from deviceInfo.Token. Most methods catch and log exceptions under Tag, then report
 * failure as null, false, an empty string or an unchanged target object.
 */
using Frame.Utilities.Helper;
using HttpClient;
using RestSharp;
using Nova.SampleFrameWork.Log;
using BRARARIO.ControllerMode.Equipment;
using BRARARIO.ControllerMode.XxController;
using BRARARIO.ControllerMode.XxController.UServer;
using Singleton;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace BRARARIO.ControllerNetworkLayer.UServer
{
    /// <summary>
    /// Keeps no per-device state; everything a call needs, including the token, arrives in the
    /// ControllerUServer argument.
    /// </summary>
    public class UServerAPI : AbstractService<UServerAPI>
    {
        /// <summary>
        /// Prefix for every log entry this class writes.
        /// </summary>
        private static string Tag = "UServerAPI";

        /// <summary>
        /// 设备发现UServer,控制器列表
        /// </summary>
        public List<ControllerUServer> GetControllerList()
        {
            // Returns null rather than an empty list when the request fails, the code is nonzero
            // or the device list is empty, so callers need only one null check. If the result
            // object is null, reading result.code throws, the catch handles it, and the method
            // also returns null.
            try
            {
                // Fixed local discovery endpoint; unlike the per-device calls below, it needs no
                // token.
                var url = $"http://127.0.0.1:19999/unico/v1/ucenter/device-list?clientType=10";
                var result = HttpRequestAccesser.HttpRequestNew(url, "", "GET", "application/json", null, 1500, "");

                if (result.code != 0)
                    return null;

                var jsonVal = result.data.ToString();
                // The data field is expected to be a one-key object wrapping the array;
                // GetJsonObjVal removes that wrapper before the list is deserialized.
                var list = JsonUtils.ToObject<List<ControllerUServer>>(GetJsonObjVal(jsonVal));
                if (list == null || list.Count == 0)
                    return null;
                foreach (var item in list)
                {
                    // Logs in to every discovered controller right away. A failed login leaves
                    // Token null, and GetDetail, GetCardsInfo and GetCards then stop early with an
                    // empty-token log instead of sending requests.
                    item.Token = GetToken(item);
                }
                return list;
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(Tag, $"设备发现UServer,控制器列表{ex.ToString()}");
                return null;
            }
        }

        /// <summary>
        /// 鉴权
        /// </summary>
        public string GetToken(ControllerUServer deviceInfo)
        {
            try
            {
                // If the controller lists no protocol with linkType "http", FirstOrDefault yields
                // null and reading .port throws; the catch turns that into a null token. Every
                // device call below does the same lookup.
                var url = CoreHelper.RestHelper.GetBaseUrl(deviceInfo.ip, deviceInfo.protocols.FirstOrDefault(r => r.linkType == "http").port);

                // Login body with fixed username, password and captcha fields, sent exactly as
                // written; nothing in it varies per device.
                var requestObj = new Dictionary<string, object>();
                requestObj["username"] = "admin";
                requestObj["password"] = "<PASSWORD>";
                requestObj["captcha"] = "captcha";
                requestObj["captchaId"] = "captchaId";

                var data = JsonUtils.ToJson(requestObj);

                // There is no token yet, so the last argument is empty.
                var requestResult = HttpRequestAccesser.HttpRequestNew(url + "/unico/v1/system/auth/login", data, "POST", "application/json", null, 1500, "");

                if (requestResult == null || requestResult.code != 0)
                    return null;

                // The token is the value of the single key inside data; see GetJsonObjVal for what
                // happens with an empty or multi-key object.
                return GetJsonObjVal(requestResult.data.ToString());
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(Tag, "GetToken" + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 获取控制器详情
        /// </summary>
        public ControllerDetailInfo GetDetail(ControllerUServer deviceInfo)
        {
            try
            {
                // Checked before the URL is built, so a controller whose login failed costs no
                // network request.
                if (string.IsNullOrWhiteSpace(deviceInfo.Token))
                {
                    DefaultLogger.Instance.Log(Tag, $"token为空");
                    return null;
                }
                string url = CoreHelper.RestHelper.GetBaseUrl(deviceInfo.ip, deviceInfo.protocols.FirstOrDefault(r => r.linkType == "http").port);

                // nodeId=1 is fixed; GetCardsInfo queries the same node.
                url += "/unico/v1/node/detail" + "?nodeId=1";

                var result = HttpRequestAccesser.HttpRequestNew(url, "", "GET", "application/json", null, 1500, deviceInfo.Token);
                if (result == null || result.code != 0)
                    return null;
                var controllerDetailInfo = new ControllerDetailInfo();
                // Unlike GetControllerList, data is deserialized directly, without unwrapping an
                // envelope.
                var info = JsonUtils.ToObject<ControllerInfo>(result.data.ToString());
                controllerDetailInfo.CustomName = info.general.name;
                controllerDetailInfo.ModelID = (ushort)info.modelId;
                controllerDetailInfo.Sn = info.sn;
                controllerDetailInfo.HwVersion = info.version;
                // deviceType is shifted down by one, so a reported 2 is stored as DeviceType 1.
                controllerDetailInfo.Capability = new DeviceCapability { DeviceType = info.deviceType - 1 };
                // Makes a second request. If it fails, CardsInfo is null but the detail object is
                // still returned.
                controllerDetailInfo.CardsInfo = GetCardsInfo(deviceInfo);
                return controllerDetailInfo;
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(Tag, "设备发现UServer,GetDetail" + ex.ToString());
            }
            // Reached only after an exception, since every other path returns earlier.
            return null;
        }

        /// <summary>
        /// 获取箱体信息
        /// </summary>
        public List<ChildCardInfo> GetCardsInfo(ControllerUServer deviceInfo)
        {
            // Same empty-token guard as GetDetail; returns null without sending a request.
            if (string.IsNullOrWhiteSpace(deviceInfo.Token))
            {
                DefaultLogger.Instance.Log(Tag, $"token为空");
                return null;
            }
            try
            {
                string url = CoreHelper.RestHelper.GetBaseUrl(deviceInfo.ip, deviceInfo.protocols.FirstOrDefault(r => r.linkType == "http").port);

                url += "/unico/v1/node/subcards" + "?nodeId=1";
                var result = HttpRequestAccesser.HttpRequestNew(url, "", "GET", "application/json", null, 1500, deviceInfo.Token);

                if (result == null || result.code != 0)
                    return null;
                // A null cardList falls through to the final return null. A non-null cardList
                // whose subcards is null throws in the foreach, and the catch handles it.
                var cardList = JsonUtils.ToObject<SubCards>(result.data.ToString());
                if (cardList != null)
                {
                    var cardsInfoList = new List<ChildCardInfo>();
                    // Only modelId and slotId are copied. SlotId values in a ChildCardInfo list
                    // are what MxPUTRefreshUserver sends.
                    foreach (var item in cardList.subcards)
                    {
                        var card = new ChildCardInfo();
                        card.ModelId = item.modelId;
                        card.SlotId = item.slotId;
                        cardsInfoList.Add(card);
                    }
                    return cardsInfoList;
                }
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(Tag, $"设备发现UServer,GetCardsInfo" + ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Writes four cabinet lists onto controllerInfo instead of returning them. After an early
        /// return or an exception, controllerInfo keeps its previous lists, because all four
        /// assignments happen together at the end.
        /// </summary>
        public void GetCards(ControllerUServer deviceInfo, XxControllerInfo controllerInfo)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(deviceInfo.Token))
                {
                    DefaultLogger.Instance.Log(Tag, $"token为空");
                    return;
                }
                string url = CoreHelper.RestHelper.GetBaseUrl(deviceInfo.ip, deviceInfo.protocols.FirstOrDefault(r => r.linkType == "http").port);

                // Unlike the node queries, this endpoint takes no nodeId.
                url += "/unico/v1/cabinet/info-v2";
                var result = HttpRequestAccesser.HttpRequestNew(url, "", "GET", "application/json", null, 1500, deviceInfo.Token);
                if (result == null || result.code != 0)
                    return;
                var cabinetBaseinfoListAll = new List<JsonCabinetBasicProp>();
                var cabinetInfoListAll = new List<JsonCabinetInfo>();
                // A null cabinetList makes the foreach throw, and the catch logs it.
                var cabinetList = JsonUtils.ToObject<List<CardInfoUserver>>(result.data.ToString());
                // Each cabinet in the response produces two records, basic properties and
                // placement info, both keyed by the same parsed cabinetID.
                foreach (var item in cabinetList)
                {
                    var basicProp = new JsonCabinetBasicProp();
                    // cabinetID arrives as text. UInt64.Parse throws on non-numeric or negative
                    // text, which abandons the whole update.
                    basicProp.Id = UInt64.Parse(item.cabinetID);
                    basicProp.MacAddr = item.cabinetBaseInfo.macAddr;
                    basicProp.ModelId = (ushort)item.cabinetBaseInfo.modelId;
                    basicProp.UserVer = item.cabinetBaseInfo.workVer;
                    cabinetBaseinfoListAll.Add(basicProp);

                    var info = new JsonCabinetInfo();
                    info.OutputCardID = item.cabinetIdObj.slotId;
                    info.RvCardName = item.cabinetBaseInfo.modelName;
                    info.OutputId = (short)item.cabinetIdObj.connectorId;
                    info.Index = (uint)item.cabinetIndex;
                    info.ID = UInt64.Parse(item.cabinetID);
                    info.CabType = item.cabinetBaseInfo.cabType;
                    info.Manufacture = item.cabinetPhysicalInfo.manuFacture;
                    cabinetInfoListAll.Add(info);
                }

                // Both lists grow together, so checking one covers both; with no cabinets,
                // controllerInfo is left unchanged.
                if (cabinetBaseinfoListAll.Count == 0)
                    return;

                // Sorted by Id ascending before the cap is applied, so the capped list keeps the
                // lowest IDs rather than the response order.
                cabinetBaseinfoListAll.Sort((basicProp1, basicProp2) => basicProp1.Id.CompareTo(basicProp2.Id));
                var cabinetBaseinfoList = new List<JsonCabinetBasicProp>();
                // When Authorizing() returns -1 there is no cap, and the capped list is the same
                // List object as the full one, not a copy. Otherwise the first min(count,
                // Authorizing()) entries are kept: with 10 cabinets and a limit of 4, the four
                // lowest IDs remain. A limit of 0, or any negative value other than -1, gives an
                // empty list.
                if (NormalSingleton<EquipmentAuthorizingService>.Instance.Authorizing() == -1)
                {
                    cabinetBaseinfoList = cabinetBaseinfoListAll;
                }
                else
                {
                    var count = cabinetBaseinfoListAll.Count;
                    if (count > NormalSingleton<EquipmentAuthorizingService>.Instance.Authorizing())
                        count = NormalSingleton<EquipmentAuthorizingService>.Instance.Authorizing();
                    for (int j = 0; j < count; j++)
                    {
                        cabinetBaseinfoList.Add(cabinetBaseinfoListAll[j]);
                    }
                }
                // Same sort and cap as above, applied to the placement records. Both capped lists
                // cover the same cabinets as long as Authorizing() returns the same value on every
                // call.
                cabinetInfoListAll.Sort((cabinetInfo1, cabinetInfo2) => cabinetInfo1.ID.CompareTo(cabinetInfo2.ID));
                var cabinetInfoList = new List<JsonCabinetInfo>();
                if (NormalSingleton<EquipmentAuthorizingService>.Instance.Authorizing() == -1)
                {
                    cabinetInfoList = cabinetInfoListAll;
                }
                else
                {
                    var count = cabinetInfoListAll.Count;
                    if (count > NormalSingleton<EquipmentAuthorizingService>.Instance.Authorizing())
                        count = NormalSingleton<EquipmentAuthorizingService>.Instance.Authorizing();
                    for (int j = 0; j < count; j++)
                    {
                        cabinetInfoList.Add(cabinetInfoListAll[j]);
                    }
                }
                controllerInfo.CabinetBaseinfoList = cabinetBaseinfoList;
                controllerInfo.CabinetBaseinfoListAll = cabinetBaseinfoListAll;
                controllerInfo.CabinetInfoList = cabinetInfoList;
                controllerInfo.CabinetInfoListAll = cabinetInfoListAll;
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(Tag, $"设备发现UServer,GetDetail" + ex.ToString());
            }
        }

        /// <summary>
        /// Sends bin data to the listed cabinets in one PUT. A null deviceInfo returns false
        /// without sending a request.
        /// </summary>
        public bool MxPutBinAsyncUServer(ControllerUServer deviceInfo, List<ulong> idList, string bin, bool isRefreshCard = true)
        {
            bool result = false;
            try
            {
                if (deviceInfo != null)
                {
                    var url = CoreHelper.RestHelper.GetBaseUrl(deviceInfo.ip, deviceInfo.protocols.FirstOrDefault(r => r.linkType == "http").port);
                    url += "/unico/v1/cabinet/bin";

                    var requestObj = new Dictionary<string, object>();

                    var ids = new List<string>();
                    // IDs are sent as decimal strings, so 42UL becomes "42". A null idList throws,
                    // and the catch returns false.
                    idList.ForEach(id => { ids.Add(id.ToString()); });
                    requestObj["cabinetIDs"] = ids.ToArray();
                    requestObj["binData"] = bin;
                    // The device field is the inverse of the parameter: isRefreshCard true sends
                    // 0, false sends 1.
                    requestObj["notRefreshCard"] = isRefreshCard ? 0 : 1;
                    var data = JsonUtils.ToJson(requestObj);
                    // The timeout argument is 150000, a hundred times the one used for lookups.
                    // The token is sent without checking that it is set.
                    var requestResult = HttpRequestAccesser.HttpRequestNew(url, data, "PUT", "application/json", null, 1500 * 100, deviceInfo.Token);
                    // If requestResult is null, reading code throws and the catch returns false.
                    if (requestResult.code != 0)
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(Tag, "MxPutBinAsyncUServer Exception =" + ex.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Same request shape as MxPutBinAsyncUServer without binData and the refresh flag; it
        /// differs from MxPutRestartUServer only in the path.
        /// </summary>
        public bool MxPutSolidUServer(ControllerUServer deviceInfo, List<ulong> idList)
        {
            bool result = false;
            try
            {
                if (deviceInfo != null)
                {
                    var url = CoreHelper.RestHelper.GetBaseUrl(deviceInfo.ip, deviceInfo.protocols.FirstOrDefault(r => r.linkType == "http").port);
                    url += "/unico/v1/cabinet/solid";

                    var requestObj = new Dictionary<string, object>();

                    var ids = new List<string>();
                    idList.ForEach(id => { ids.Add(id.ToString()); });
                    requestObj["cabinetIDs"] = ids.ToArray();

                    var data = JsonUtils.ToJson(requestObj);
                    var requestResult = HttpRequestAccesser.HttpRequestNew(url, data, "PUT", "application/json", null, 1500 * 100, deviceInfo.Token);
                    if (requestResult.code != 0)
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(Tag, "MxPutSolidUServer Exception =" + ex.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Identical to MxPutSolidUServer except for the path.
        /// </summary>
        public bool MxPutRestartUServer(ControllerUServer deviceInfo, List<ulong> idList)
        {
            bool result = false;
            try
            {
                if (deviceInfo != null)
                {
                    var url = CoreHelper.RestHelper.GetBaseUrl(deviceInfo.ip, deviceInfo.protocols.FirstOrDefault(r => r.linkType == "http").port);
                    url += "/unico/v1/cabinet/reboot";

                    var requestObj = new Dictionary<string, object>();

                    var ids = new List<string>();
                    idList.ForEach(id => { ids.Add(id.ToString()); });
                    requestObj["cabinetIDs"] = ids.ToArray();

                    var data = JsonUtils.ToJson(requestObj);
                    var requestResult = HttpRequestAccesser.HttpRequestNew(url, data, "PUT", "application/json", null, 1500 * 100, deviceInfo.Token);
                    if (requestResult.code != 0)
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(Tag, "MxPutRestartUServer Exception =" + ex.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 接收卡强制升级
        /// </summary>
        public bool PutReceiverCardUpdateUserver(ControllerUServer deviceInfo, List<ulong> idList, ushort moduleID, byte[] fileBytes)
        {
            bool result = false;
            try
            {
                // Uses RestSharp because the file is uploaded as multipart form data. The method
                // returns true only if the upload is accepted and the progress polling in
                // GetStatesProgress also succeeds.
                if (deviceInfo != null)
                {
                    var url = CoreHelper.RestHelper.GetBaseUrl(deviceInfo.ip, deviceInfo.protocols.FirstOrDefault(r => r.linkType == "http").port);
                    var client = new RestClient(url);
                    // 600000 ms, ten minutes, for the upload alone; the polling afterwards has its
                    // own five-minute limit.
                    client.Timeout = 600000;
                    var request = new RestRequest($"/unico/v1/cabinet/upgrade", Method.PUT);
                    // Here the IDs travel as one comma-joined parameter, so [3, 7] becomes "3,7",
                    // unlike the JSON arrays used by the other cabinet calls.
                    string ids = string.Join(",", idList);
                    // The raw token is the entire Authorization header value.
                    request.AddHeader("Authorization", deviceInfo.Token);
                    request.AddParameter("cabinetIds", ids);
                    request.AddParameter("moduleID", moduleID);

                    request.AddFile("fileData", fileBytes, "fileBytes");
                    var response = client.Execute(request);
                    // A transport-level check only; a 200 response can still carry a nonzero code
                    // in the body, which is checked next.
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        DefaultLogger.Instance.Log(Tag, $"PutReceiverCardUpdate ProcessResponse failed StatusCode={response.StatusCode}");
                        return false;
                    }
                    var jsonVal = response.Content;
                    var dataObj = JsonUtils.ToObject<Dictionary<string, object>>(jsonVal);
                    // The body's code is compared as text, so it must render as exactly "0". A
                    // body without a code key throws KeyNotFoundException, and the catch below
                    // returns false.
                    if (dataObj != null && dataObj["code"].ToString() == "0")
                        return GetStatesProgress(deviceInfo);
                    return false;
                }
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(Tag, "PutReceiverCardUpdateUserver Exception =" + ex.Message);
                result = false;
            }
            // Reached only for a null deviceInfo or after an exception.
            return result;
        }

        /// <summary>
        /// 进度查询
        /// </summary>
        public bool GetStatesProgress(ControllerUServer deviceInfo)
        {
            // Not wrapped in try. A missing http protocol, a null result or unparsable JSON throws
            // to the caller; PutReceiverCardUpdateUserver catches it.
            var url = CoreHelper.RestHelper.GetBaseUrl(deviceInfo.ip, deviceInfo.protocols.FirstOrDefault(r => r.linkType == "http").port);
            url += "/unico/v1/cabinet/states-progress";
            // The clock starts before the first request, so the 300-second limit counts request
            // time as well as the sleeps.
            var oldDt = DateTime.Now;
            while (true)
            {
                var newDt = DateTime.Now;
                var timeSpan = newDt - oldDt;
                // With 3-second sleeps this allows about 100 polls, fewer when requests are slow.
                if (timeSpan.TotalSeconds >= 300)
                    return false;
                var result = HttpRequestAccesser.HttpRequestNew(url, "", "GET", "application/json", null, 1500, deviceInfo.Token);
                if (result.code != 0)
                    return false;
                var jsonVal = result.data.ToString();
                var updateStateList = JsonUtils.ToObject<List<UpdateState>>(jsonVal);
                // A null or empty state list counts as failure, not as nothing left to wait for.
                if (updateStateList != null && updateStateList.Count > 0)
                {
                    // Succeeds only when no entry has a status other than 3. Statuses [3, 3, 2]
                    // keep the loop polling; [3, 3, 3] returns true.
                    if (!updateStateList.Exists(r => r.status != 3))
                        return true;

                }
                else
                    return false;
                // Blocks the calling thread between polls.
                Thread.Sleep(3000);
            }
        }

        /// <summary>
        /// 安防地盘测试传送数据协议
        /// </summary>
        public bool WriteDataUserver(ControllerUServer deviceInfo, SelfTestWriteUServer requestV1, int clientTimeout = 30000)
        {
            // Unlike most calls, this one uses the caller's clientTimeout, which defaults to
            // 30000, and does not check deviceInfo for null.
            try
            {
                var url = CoreHelper.RestHelper.GetBaseUrl(deviceInfo.ip, deviceInfo.protocols.FirstOrDefault(r => r.linkType == "http").port);

                url += "/unico/v1/cabinet/write-data-transfer";
                // The whole request object is serialized as the body.
                var data = JsonUtils.ToJson(requestV1);
                var result = HttpRequestAccesser.HttpRequestNew(url, data, "PUT", "application/json", null, clientTimeout, deviceInfo.Token);
                if (result.code != 0)
                    return false;
                return true;
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(Tag, $"WriteDataUserver Exception=" + ex.ToString() + " requestV1=" + requestV1.ToString());
                return false;
            }
        }

        /// <summary>
        /// 安防地盘测试读取数据协议
        /// </summary>
        public string GetDataUserver(ControllerUServer deviceInfo, SelfTestReadUServer requestV1)
        {
            // Sent as a PUT even though it reads data. Failures return an empty string, while a
            // data object with no keys returns null through GetJsonObjVal.
            try
            {
                var url = CoreHelper.RestHelper.GetBaseUrl(deviceInfo.ip, deviceInfo.protocols.FirstOrDefault(r => r.linkType == "http").port);

                url += "/unico/v1/cabinet/read-data-transfer";
                var data = JsonUtils.ToJson(requestV1);
                var result = HttpRequestAccesser.HttpRequestNew(url, data, "PUT", "application/json", null, 1500 * 100, deviceInfo.Token);
                if (result.code != 0)
                    return "";
                var jsonVal = result.data.ToString();
                // The reply's data is a one-key object, and its single value is returned as text.
                return GetJsonObjVal(jsonVal);
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(Tag, $"GetDataUserver Exception=" + ex.ToString() + " requestV1=" + requestV1.ToString());
                return "";
            }
        }


        /// <summary>
        /// 动态增亮控制
        /// </summary>
        public bool DynamicBoosterUserver(ControllerUServer deviceInfo, bool enable, int level)
        {
            bool result = false;
            try
            {
                if (deviceInfo != null)
                {
                    var url = CoreHelper.RestHelper.GetBaseUrl(deviceInfo.ip, deviceInfo.protocols.FirstOrDefault(r => r.linkType == "http").port);
                    url += "/unico/v1/screen/dynamic-booster";
                    // enable becomes 1 or 0 and level is sent unchanged; screenID 65535 is fixed.
                    var config = new DynamicBoosterConfig();
                    config.screenID = 65535;
                    config.enable = enable ? 1 : 0;
                    config.level = level;

                    // The config is wrapped in a one-element list, so the body is a JSON array
                    // rather than an object.
                    var data = JsonUtils.ToJson(new List<DynamicBoosterConfig> { config });
                    var requestResult = HttpRequestAccesser.HttpRequestNew(url, data, "PUT", "application/json", null, 1500 * 100, deviceInfo.Token);
                    if (requestResult.code != 0)
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(Tag, "DynamicBoosterUserver Exception =" + ex.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 帧率控制
        /// </summary>
        public bool MxPUTSetFrame(ControllerUServer deviceInfo, float val)
        {
            bool result = false;
            try
            {
                if (deviceInfo != null)
                {
                    var url = CoreHelper.RestHelper.GetBaseUrl(deviceInfo.ip, deviceInfo.protocols.FirstOrDefault(r => r.linkType == "http").port);
                    url += "/unico/v1/ledscreen/sync-lock";
                    // Same one-element array body as DynamicBoosterUserver. syncLockType 3 and
                    // ledScreenID 65535 are fixed; only frameRate varies.
                    var config = new GenlockConfig();
                    config.frameRate = val;
                    config.syncLockType = 3;
                    config.ledScreenID = 65535;

                    var data = JsonUtils.ToJson(new List<GenlockConfig> { config });
                    var requestResult = HttpRequestAccesser.HttpRequestNew(url, data, "PUT", "application/json", null, 1500 * 100, deviceInfo.Token);
                    if (requestResult.code != 0)
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(Tag, "MxPUTSyncLockUserver Exception =" + ex.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 刷卡
        /// </summary>
        public bool MxPUTRefreshUserver(ControllerUServer deviceInfo)
        {
            bool result = false;
            try
            {
                if (deviceInfo != null)
                {
                    var url = CoreHelper.RestHelper.GetBaseUrl(deviceInfo.ip, deviceInfo.protocols.FirstOrDefault(r => r.linkType == "http").port);
                    url += "/unico/v1/cabinet/refresh";

                    // Reads the controller's stored info by ip from XxControllerInfoManagerService
                    // instead of querying the device. A missing entry returns false without
                    // sending a request.
                    var controllerInfo = NormalSingleton<XxControllerInfoManagerService>.Instance.GetControllerInfo(deviceInfo.ip);
                    if (controllerInfo == null)
                        return false;

                    var requestObj = new Dictionary<string, object>();
                    var slotIds = new List<int>();
                    // Every known card's SlotId goes into the body, so cards in slots 1 and 2 send
                    // {"slotIds":[1,2]}. An empty CardsInfo sends an empty array; a null one
                    // throws, and the catch returns false.
                    controllerInfo.ControllerInfo.CardsInfo.ForEach(card => { slotIds.Add(card.SlotId); });
                    requestObj["slotIds"] = slotIds;

                    var data = JsonUtils.ToJson(requestObj);
                    // 150000 written as a literal, equal to the 1500 * 100 used elsewhere.
                    var requestResult = HttpRequestAccesser.HttpRequestNew(url, data, "PUT", "application/json", null, 150000, deviceInfo.Token);
                    if (requestResult.code != 0)
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(Tag, "MxPUTRefreshUserver Exception =" + ex.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Sends one gammaValue in a plain object body, not an array, with no screen ID.
        /// </summary>
        public bool MxPUTGammaUserver(ControllerUServer deviceInfo, float gammaValue)
        {
            bool result = false;
            try
            {
                if (deviceInfo != null)
                {
                    var url = CoreHelper.RestHelper.GetBaseUrl(deviceInfo.ip, deviceInfo.protocols.FirstOrDefault(r => r.linkType == "http").port);
                    url += "/unico/v1/ledscreen/gamma";

                    var requestObj = new Dictionary<string, object>();
                    requestObj["gammaValue"] = gammaValue;

                    var data = JsonUtils.ToJson(requestObj);
                    var requestResult = HttpRequestAccesser.HttpRequestNew(url, data, "PUT", "application/json", null, 150000, deviceInfo.Token);
                    if (requestResult.code != 0)
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(Tag, "MxPUTGammaUserver Exception =" + ex.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 解析返回最外层类
        /// </summary>
        public string GetJsonObjVal(string val)
        {
            // Unwraps data objects that hold exactly one key; {"k":"abc"} returns the text form of
            // "abc".
            var objDic = JsonUtils.ToObject<Dictionary<string, object>>(val);
            // An input that parses to null or to an empty object gives null, which GetToken passes
            // on as a null token.
            if (objDic == null || objDic.Count == 0)
                return null;
            // SingleOrDefault throws InvalidOperationException when there are two or more keys,
            // and a null value for the single key makes ToString throw; every caller here catches
            // both.
            return objDic.SingleOrDefault().Value.ToString();
        }
    }
}
