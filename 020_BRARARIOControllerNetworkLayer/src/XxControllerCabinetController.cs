/*
 * Wraps the controller's cabinet REST endpoints. Each public method resolves the ip to device info
 * through XxDeviceInfoManagerService, builds a base URL from its Ip, ApiPort and Https with
 * RestHelper.GetBaseUrl, sends one request, and reports the outcome as a bool, a list or a
 * deserialized object. Before writing, most methods also fetch controller info and apply one lock
 * rule: a controller whose LockState.Locked is 1 and whose LockState.Ip is set is refused unless
 * that Ip is one of this machine's IPv4 addresses; methods that take an id list also validate it
 * with XxControllerInfoManagerService.Check. Several methods hand the call to UServerService
 * instead when SelectedEquipmentManager reports IsUServer. A response counts as success only when
 * the HTTP status is 200 and, for most methods, RestHelper.ProcessResponse accepts the body. Most
 * methods catch failures, log them and return false or null; some run their work on a pool task
 * while the caller blocks on it.
 */
using Common.Log;
using CoreHelper;
using Frame.Utilities.Helper;
using HttpClient;
using Nova.SampleFrameWork.Log;
using RestSharp;
using BRARARIO.ControllerMode;
using BRARARIO.ControllerMode.Equipment;
using BRARARIO.ControllerMode.NetWork;
using BRARARIO.ControllerMode.XxController;
using Singleton;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace BRARARIO.ControllerNetworkLayer
{
    /// <summary>
    /// Instances hold no fields. Every method looks the device and controller up again by ip on
    /// each call, so nothing is cached here between requests.
    /// </summary>
    public class XxControllerCabinetController : AbstractService<XxControllerCabinetController>
    {
        /// <summary>
        /// Source name passed to DefaultLogger.Instance.Log and LogHelper.WriteLog(Tag, ...). The
        /// two GetCabinet methods and PutReceiverCardUpdate log through MsgInfo objects instead.
        /// </summary>
        private static String Tag = "XxControllerCabinetController";

        /// <summary>
        /// The op values of a cabinet state operation.
        /// </summary>
        public static class XxCardsCabinetState
        {
            /// <summary>
            /// Passed as op to MxPostCabinetStateOp or MxPostCabinetStateOpWithLock, this value is
            /// sent as the query string op=1.
            /// </summary>
            public const int Start = 1;
        }
        /// <summary>
        /// Returns null when the ip has no device info or when anything throws. It returns an empty
        /// list when the controller answers with a non-200 status or ProcessResponse rejects the
        /// body, so callers can tell a missing device from a failed query. Being read-only, it runs
        /// no controller, lock or id checks.
        /// </summary>
        public List<JsonCabinetInfo> GetCabinet(String ip)
        {
            try
            {
                // Device info supplies the Ip, ApiPort and Https flag used to reach the
                // controller; without it no URL can be built.
                var deviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);
                if (deviceInfo == null)
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Caption = "XxControllerCabinetController.GetCabinet",
                        Content =
                            "GetCabinet failed ip=" + ip + " not esixt",
                        ErrLevel = ErrLevel.Error
                    });
                    return null;
                }
                // Issues the GET through RestHelper.GetContent. The response is then checked in
                // two stages: HTTP status first, then the body envelope.
                var responseGet =
                    RestHelper.GetContent(deviceInfo.Ip,
                        deviceInfo.ApiPort, deviceInfo.Https,
                        "/api/v1/device/cabinet");
                if (responseGet.StatusCode != HttpStatusCode.OK)
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Caption = "XxControllerCabinetController.GetCabinet",
                        Content =
                            String.Format(
                                "GetCabinet ProcessResponse failed StatusCode={0}",
                                responseGet.StatusCode),
                        ErrLevel = ErrLevel.Error
                    });
                    return new List<JsonCabinetInfo>();
                }
                var contentGet = responseGet.Content;
                String data;
                // ProcessResponse returns false when it rejects the body. On true, data holds the
                // payload string that is deserialized below, not the raw content.
                if (!RestHelper.ProcessResponse(contentGet, out data))
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Caption = "XxControllerCabinetController.GetCabinet",
                        Content =
                            "GetCabinet ProcessResponse failed contentGet=" +
                            contentGet,
                        ErrLevel = ErrLevel.Error
                    });
                    return new List<JsonCabinetInfo>();
                }
                // Deserializes the payload from ProcessResponse into the list; any exception here
                // reaches the catch and yields null.
                return JsonUtils.ToObject<List<JsonCabinetInfo>>(data);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "XxControllerCabinetController.GetCabinet",
                    Content =
                        "GetCabinet Exception=" + ex.ToString(),
                    ErrLevel = ErrLevel.Exception
                });
                return null;
            }
        }
        /// <summary>
        /// Follows the same flow as GetCabinet against the baseinfo endpoint, with one difference
        /// in results. A non-200 status returns null here, while a rejected body still returns an
        /// empty list, so null alone does not mean the device is unknown.
        /// </summary>
        public List<JsonCabinetBasicProp> GetCabinetBaseinfo(String ip)
        {
            try
            {
                var deviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);
                if (deviceInfo == null)
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Caption = "XxControllerCabinetController.GetCabinetBaseinfo",
                        Content =
                            "GetCabinetBaseinfo failed ip=" + ip + " not esixt",
                        ErrLevel = ErrLevel.Error
                    });
                    return null;
                }
                var responseGet =
                    RestHelper.GetContent(deviceInfo.Ip,
                        deviceInfo.ApiPort, deviceInfo.Https,
                        "/api/v1/device/cabinet/baseinfo");
                if (responseGet.StatusCode != HttpStatusCode.OK)
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Caption = "XxControllerCabinetController.GetCabinetBaseinfo",
                        Content =
                            String.Format(
                                "GetCabinetBaseinfo ProcessResponse failed StatusCode={0}",
                                responseGet.StatusCode),
                        ErrLevel = ErrLevel.Error
                    });
                    return null;
                }
                var contentGet = responseGet.Content;
                String data;
                if (!RestHelper.ProcessResponse(contentGet, out data))
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Caption = "XxControllerCabinetController.GetCabinetBaseinfo",
                        Content =
                            "GetCabinetBaseinfo ProcessResponse failed contentGet=" +
                            contentGet,
                        ErrLevel = ErrLevel.Error
                    });
                    return new List<JsonCabinetBasicProp>();
                }
                return JsonUtils.ToObject<List<JsonCabinetBasicProp>>(data);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "XxControllerCabinetController.GetCabinetBaseinfo",
                    Content =
                        "GetCabinetBaseinfo Exception=" + ex.ToString(),
                    ErrLevel = ErrLevel.Exception
                });
                return null;
            }
        }
        /// <summary>
        /// Blocks the calling thread until the PUT finishes, even though the name ends in Async.
        /// The work runs on a pool task and Task.WaitAll waits for it. Returns true only when
        /// HttpRequestAccesser reports code 0.
        /// </summary>
        public bool MxPutCabinetRvCardBinAsync(String ip, List<UInt64> idList, String bin, bool isRefreshCard = true)
        {
            // Written by the task body and read after WaitAll. Every path in the body either
            // assigns it or leaves the initial false.
            bool res = false;
            // The body catches all exceptions itself, so WaitAll does not throw an
            // AggregateException for failures inside it.
            Task.WaitAll(Task.Run(() =>
            {
                try
                {
                    var deviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);
                    // An unknown device does not return here. The later lookups still run, but
                    // each step that needs device info tests deviceInfo != null, so no request is
                    // sent and the method returns false.
                    if (deviceInfo == null)
                    {
                        DefaultLogger.Instance.Log(Tag, "MxPutCabinetRvCardBinAsync failed ip=" + ip + " not exist");
                        res = false;
                    }

                    // Controller info comes from EquipmentManagerService here, not from
                    // XxControllerInfoManagerService as in MxPostCabinetStateOpWithLock.
                    var controllerInfo = NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo(ip);
                    if (controllerInfo == null && deviceInfo != null)
                    {
                        DefaultLogger.Instance.Log(Tag, String.Format("MxPutCabinetRvCardBinAsync failed ip={0} ModelId ={1} XxControllerInfo not exist", ip, deviceInfo.ModelId));
                        res = false;
                        return;
                    }
                    // Check receives the ip and the id list; a false result stops the upload
                    // before any request is built.
                    if (!NormalSingleton<XxControllerInfoManagerService>.Instance.Check(ip, idList) && deviceInfo != null)
                    {
                        DefaultLogger.Instance.Log(Tag, String.Format("MxPutCabinetRvCardBinAsync failed ModelId ={0} idList={1} not exist", deviceInfo.ModelId, idList.ToString()));
                        res = false;
                        return;
                    }
                    if (controllerInfo != null)
                    {
                        // This is the lock rule shared with the other write methods. The call is
                        // refused only when Locked is 1, the lock Ip is non-empty, and that Ip is
                        // missing from NetWorkOperUtils.GetLocalIpV4List. A lock with an empty Ip
                        // lets the call through.
                        if (controllerInfo.LockState.Locked == 1)
                        {
                            if (!string.IsNullOrEmpty(controllerInfo.LockState.Ip))
                            {
                                if (!NetWorkOperUtils.GetLocalIpV4List().Contains(controllerInfo.LockState.Ip)
                                    && deviceInfo != null)
                                {
                                    DefaultLogger.Instance.Log(Tag, String.Format("MxPutCabinetRvCardBinAsync failed ip={0} ModelId ={1} locked", ip, deviceInfo.ModelId));
                                    res = false;
                                    return;
                                }
                            }
                        }
                    }
                    if (deviceInfo != null)
                    {
                        // The base URL is assembled from the device's Ip, ApiPort and Https flag;
                        // the endpoint path is appended by string concatenation below.
                        String baseUrl = RestHelper.GetBaseUrl(deviceInfo.Ip, deviceInfo.ApiPort, deviceInfo.Https);
                        // The isRefreshCard argument is stored under the key notRefreshCard
                        // exactly as passed. With the default true, the body carries
                        // notRefreshCard set to true.
                        Dictionary<string, object> parameters = new Dictionary<string, object>
                        {
                            { "idList", idList},
                            { "bin", bin },
                            { "notRefreshCard", isRefreshCard}
                        };
                        // 将参数转换为JSON字符串
                        string json = JsonUtils.ToJson(parameters);
                        // Sent through HttpRequestAccesser rather than RestSharp, with 150_000 as
                        // the last argument. The outcome is read from HttpResult.code instead of
                        // from an HTTP status.
                        HttpResult result = HttpRequestAccesser.HttpRequestNew(baseUrl + "/api/v1/device/cabinet/rvcardbin",
                   json, "PUT", "application/json", null, 150_000);
                        // Any nonzero code counts as failure, and the whole HttpResult is
                        // serialized into the log.
                        if (result.code != 0)
                        {
                            LogHelper.WriteLog(new MsgInfo { Content = $"返回结果{result.code}-{Newtonsoft.Json.JsonConvert.SerializeObject(result)}" });

                            res = false;
                        }
                        else
                        {

                            res = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the lookups, Check or the request end here with res false.
                    DefaultLogger.Instance.Log(Tag, "MxPutCabinetRvCardBinAsync Exception =" + ex.ToString());
                    res = false;

                }
            }));
            return res;
        }

        /// <summary>
        /// Uploads a receiver card image and reports the cause of failure through updateFail. The
        /// out value starts as 无 and becomes 路由不通 only for network causes: a failed pre-ping, a
        /// ping lost during upload, a faulted request task, a RestSharp Error or TimedOut status, a
        /// socket or web exception, or a non-200 status. Validation failures, lock refusals, a
        /// rejected body and caught exceptions leave it at 无.
        /// </summary>
        public bool PutReceiverCardUpdate(String ip, List<UInt64> idList,
            UInt16 moduleID, byte[] fileBytes, out Common.Public.Enums.UpdateFailEnum updateFail)
        {
            updateFail = Common.Public.Enums.UpdateFailEnum.无;
            try
            {
                // With a UServer selected, the bool from UServerService is returned directly and
                // updateFail stays 无.
                if (NormalSingleton<SelectedEquipmentManager>.Instance.IsUServer)
                {
                    return NormalSingleton<UServerService>.Instance.PutReceiverCardUpdate(ip, idList, moduleID, fileBytes);
                }
                var deviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);
                if (deviceInfo == null)
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Content = "PutCabinetRvUpdate failed ip=" + ip + " not esixt"
                    });
                    return false;
                }

                // Fetched from EquipmentManagerService. Its LockState is read below without a null
                // test, so a null LockState throws into the outer catch and returns false.
                XxControllerInfo controller =
                    NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo(ip);
                if (controller == null)
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Content =
                            String.Format(
                                "PutCabinetRvUpdate failed ip={0} ModelId={1} XxControllerInfo not esixt",
                                ip, deviceInfo.ModelId)
                    });
                    return false;
                }
                // Check must accept the ip and id list; a rejection returns false with updateFail
                // still 无.
                var checkFlag = NormalSingleton<XxControllerInfoManagerService>.Instance.Check(ip, idList);
                if (!checkFlag)
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Content =
                            String.Format(
                                "PutCabinetRvUpdate failed idList={0} ModelId={1} check failed",
                                idList.ToString(), deviceInfo.ModelId)
                    });
                    return false;
                }
                //锁控，守护
                if (controller.LockState.Locked == 1)
                {
                    // Same lock rule as the other writers: an empty lock Ip lets the upload go on
                    // even while Locked is 1.
                    if (!string.IsNullOrEmpty(controller.LockState.Ip))
                    {
                        if (!NetWorkOperUtils.GetLocalIpV4List().Contains(controller.LockState.Ip))
                        {
                            LogHelper.WriteLog(new MsgInfo
                            {
                                Content =
                                    $"PutReceiverCardUpdate failed ip={ip} ModelId={deviceInfo.ModelId} locked"
                            });
                            return false;
                        }
                    }
                }

                // 检测目标IP是否可路由
                bool isTargetReachable = false;
                // Probes the device once with ICMP before the upload starts, so an unreachable
                // controller fails fast instead of waiting on the long HTTP timeout set later. A
                // host that does not answer ping is treated as unreachable as well.
                try
                {
                    using (var pingGuard = new Ping())
                    {
                        var pingReply = pingGuard.Send(deviceInfo.Ip, 2000); // 2秒超时
                        isTargetReachable = pingReply != null && pingReply.Status == IPStatus.Success;
                    }
                }
                catch (Exception pingException)
                {
                    // Ping throws for problems such as a host name it cannot resolve; that case is
                    // handled the same as a failed reply.
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Content = $"PutReceiverCardUpdate Ping failed: {pingException.Message}",
                        ErrLevel = ErrLevel.Error
                    });
                    isTargetReachable = false;
                }

                // This branch and the later network checks are the only places that set 路由不通.
                if (!isTargetReachable)
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Content = $"PutReceiverCardUpdate Target IP {deviceInfo.Ip} is not reachable",
                        ErrLevel = ErrLevel.Error
                    });
                    updateFail = Common.Public.Enums.UpdateFailEnum.路由不通;
                    return false;
                }

                var baseUrl = RestHelper.GetBaseUrl(deviceInfo.Ip, deviceInfo.ApiPort, deviceInfo.Https);
                // A fresh client is created per upload, so the timeout set on it applies to this
                // one request only.
                var clientPost = new RestClient(baseUrl);
                // 增加超时时间到600秒，适用于固件升级等长时间操作
                clientPost.Timeout = 600000;
                var requestPost =
                    new RestRequest(
                        "/api/v1/device/cabinet/rvupdate",
                        Method.PUT);
                // Cabinet ids go into the query string comma-joined. For example, ids 3 and 7
                // become "id=3,7". RestSharp fills no {placeholders} in a query, so the values
                // are query parameters; a directly connected controller issues no token.
                var ids = String.Join(",", idList);
                requestPost.AddQueryParameter("id", ids);
                requestPost.AddQueryParameter("moduleID", moduleID.ToString());
                requestPost.AddQueryParameter("token", string.Empty);
                // The file bytes go in as the raw request body. With ParameterType.RequestBody,
                // RestSharp uses the parameter name as the Content-Type, so the body is labelled
                // multipart/form-data rather than split into form parts.
                requestPost.AddParameter("multipart/form-data", fileBytes, ParameterType.RequestBody);
                
                // Filled from the request task only when no disconnect was seen.
                IRestResponse responsePost = null;
                // Written by the monitor task and read on this thread after WaitAny; once set it
                // is never cleared.
                bool networkDisconnected = false;
                // Shared by both sides. The monitor cancels it when a ping fails, and this thread
                // cancels it after WaitAny to stop the monitor once the request is done.
                var networkMonitorCts = new CancellationTokenSource();
                
                // 创建网络监控任务，每2秒通过ping检查一次网络状态
                var networkMonitorTask = Task.Run(async () =>
                {
                    // Loops until cancelled. Each round pings with a one-second timeout and then
                    // waits two seconds. For example, a drop just after a successful ping is
                    // caught by the next ping about two seconds later, plus up to one second of
                    // ping timeout.
                    while (!networkMonitorCts.Token.IsCancellationRequested)
                    {
                        try
                        {
                            using (var ping = new Ping())
                            {
                                var reply = ping.Send(deviceInfo.Ip, 1000); // 1秒超时
                                // A single failed or null reply is enough to mark the network as
                                // down; there is no retry.
                                if (reply == null || reply.Status != IPStatus.Success)
                                {
                                    networkDisconnected = true;
                                    LogHelper.WriteLog(new MsgInfo
                                    {
                                        Content = "PutReceiverCardUpdate Network disconnected during request execution",
                                        ErrLevel = ErrLevel.Error
                                    });
                                    // The break ends the monitor task, which wakes WaitAny on the
                                    // calling thread. The Cancel also makes any later check of the
                                    // token see cancellation.
                                    networkMonitorCts.Cancel();
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception from Ping is treated as a disconnect, the same as a
                            // failed reply.
                            networkDisconnected = true;
                            LogHelper.WriteLog(new MsgInfo
                            {
                                Content = $"PutReceiverCardUpdate Network check failed during request: {ex.Message}",
                                ErrLevel = ErrLevel.Error
                            });
                            networkMonitorCts.Cancel();
                            break;
                        }
                        
                        try
                        {
                            // The delay observes the token, so the Cancel after WaitAny ends the
                            // wait at once instead of after the full two seconds.
                            await Task.Delay(2000, networkMonitorCts.Token);
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation during the delay is the normal way the monitor stops
                            // after the request has finished.
                            break;
                        }
                    }
                }, networkMonitorCts.Token);
                
                // 执行HTTP请求，添加异常处理
                var requestTask = Task.Run(() =>
                {
                    // RestSharp's Execute reports most transport failures in the response rather
                    // than throwing. Anything it does throw is logged and rethrown, so requestTask
                    // ends faulted.
                    try
                    {
                        return clientPost.Execute(requestPost);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog(new MsgInfo
                        {
                            Content = $"PutReceiverCardUpdate Execute exception: {ex.ToString()}",
                            ErrLevel = ErrLevel.Error
                        });
                        // Rethrowing faults requestTask; reading its Result later then throws,
                        // which is handled below as a network failure.
                        throw;
                    }
                });
                
                // 等待任一任务完成（HTTP请求完成或网络断开）
                Task.WaitAny(requestTask, networkMonitorTask);
                
                // 取消网络监控任务
                networkMonitorCts.Cancel();
                
                // 如果网络断开，立即返回失败
                if (networkDisconnected)
                {
                    // Reached when the monitor found a failed ping, normally before the request
                    // finished. The request task is not awaited on this path, so the upload may
                    // still be in flight when false is returned.
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Content = "PutReceiverCardUpdate Network disconnected during request, returning failure immediately",
                        ErrLevel = ErrLevel.Error
                    });
                    updateFail = Common.Public.Enums.UpdateFailEnum.路由不通;
                    return false;
                }
                
                try
                {
                    // In the monitor's own code, every exit taken before the Cancel call sets
                    // networkDisconnected, so here WaitAny returned because the request task ended
                    // and Result does not block. A faulted task makes Result throw an
                    // AggregateException.
                    responsePost = requestTask.Result;
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Content = $"PutReceiverCardUpdate Execute task exception: {ex.ToString()}",
                        ErrLevel = ErrLevel.Error
                    });
                    updateFail = Common.Public.Enums.UpdateFailEnum.路由不通;
                    return false;
                }
                
                // 增强异常处理，检查各种网络异常
                if (responsePost.ResponseStatus == ResponseStatus.Error || 
                    responsePost.ResponseStatus == ResponseStatus.TimedOut ||
                    (responsePost.ErrorException != null && 
                     (responsePost.ErrorException is System.Net.Sockets.SocketException || 
                      responsePost.ErrorException is System.Net.WebException)))
                {
                    // Transport-level failures from RestSharp, including the client timeout
                    // expiring, are all reported as 路由不通, even when ping still succeeds.
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Content = $"PutReceiverCardUpdate Network error: ResponseStatus={responsePost.ResponseStatus}, ErrorException={responsePost.ErrorException?.ToString()}",
                        ErrLevel = ErrLevel.Error
                    });
                    updateFail = Common.Public.Enums.UpdateFailEnum.路由不通;
                    return false;
                }
                // A completed request with any status other than 200 is also reported as 路由不通.
                if (responsePost.StatusCode != HttpStatusCode.OK)
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Content =
                            String.Format(
                                "PutReceiverCardUpdate ProcessResponse failed StatusCode={0}",
                                responsePost.StatusCode),
                        ErrLevel = ErrLevel.Error
                    });
                    updateFail = Common.Public.Enums.UpdateFailEnum.路由不通;
                    return false;
                }
                var contentPost = responsePost.Content;
                // The raw response is logged at Error level on every upload that reaches this
                // point, whether or not it succeeded.
                LogHelper.WriteLog(new MsgInfo { Content= "PutCabinetRvUpdate contentPost="+contentPost,ErrLevel=ErrLevel.Error });
                String data;
                // A body that ProcessResponse rejects returns false with updateFail still 无. This
                // tells callers the controller answered but its body was not accepted.
                if (!RestHelper.ProcessResponse(contentPost, out data))
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Content =
                            String.Format(
                    "PutCabinetRvUpdate ProcessResponse failed ModelId={0} contentPost={1}",
                                deviceInfo.ModelId,
                                contentPost),
                        ErrLevel = ErrLevel.Error
                    });
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions anywhere above, including the lookups and Check, end here. updateFail
                // keeps 无 because each path that sets 路由不通 returns immediately afterward.
                LogHelper.WriteLog(new MsgInfo
                {
                    Content =
                        "PutCabinetRvUpdate Exception=" + ex.ToString()
                });
            }
            return false;
        }


        /// <summary>
        /// Sends a cabinet state operation as POST /api/v1/device/cabinet/state with op in the
        /// query string. Unlike the id-based writers, it takes no id list and runs no Check.
        /// Controller info comes from XxControllerInfoManagerService, keyed by the device's Ip
        /// rather than by the ip argument.
        /// </summary>
        public bool MxPostCabinetStateOpWithLock(String ip,
            int op)
        {
            try
            {
                if (NormalSingleton<SelectedEquipmentManager>.Instance.IsUServer)
                {
                    // With a UServer selected, only ip is passed on; op is not forwarded.
                    return NormalSingleton<UServerService>.Instance.MxPostCabinetStateOp(ip);
                }

                var deviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);
                if (deviceInfo == null)
                {
                    DefaultLogger.Instance.Log(Tag, "PostCabinetStateOp failed ip=" + ip + " not esixt");
                    return false;
                }
                var controllerInfo =
                     NormalSingleton<XxControllerInfoManagerService>.Instance.GetControllerInfo(deviceInfo.Ip);
                if (controllerInfo == null)
                {

                    DefaultLogger.Instance.Log(Tag, String.Format("MxPostCabinetStateOp failed ip={0} ModelId={1} XxControllerInfo not esixt", ip, deviceInfo.ModelId));
                    return false;
                }
                // controllerInfo is already non-null here, so this test only guards LockState. A
                // null LockState skips the lock rule and lets the call through, where PutSolid and
                // similar methods would throw instead.
                if (controllerInfo?.LockState != null)
                {
                    if (controllerInfo.LockState.Locked == 1)
                    {
                        if (!string.IsNullOrEmpty(controllerInfo.LockState.Ip))
                        {
                            if (!NetWorkOperUtils.GetLocalIpV4List().Contains(controllerInfo.LockState.Ip))
                            {
                                DefaultLogger.Instance.Log(Tag, String.Format("MxPostCabinetStateOp failed ip={0} ModelId={1} locked", ip, deviceInfo.ModelId));
                                return false;
                            }
                        }
                    }
                }
                var baseUrl = RestHelper.GetBaseUrl(deviceInfo.Ip, deviceInfo.ApiPort, deviceInfo.Https);
                var client = new RestClient(baseUrl);
                var requestPost = new RestRequest("/api/v1/device/cabinet/state",
                    Method.POST);
                // op is sent as its decimal text; for example, op = XxCardsCabinetState.Start
                // gives ?op=1. No body is attached.
                requestPost.AddQueryParameter("op", op.ToString());
                // No timeout is set on this client, unlike Request and PutReceiverCardUpdate,
                // which set one.
                var responsePost = client.Execute(requestPost);
                if (responsePost.StatusCode != HttpStatusCode.OK)
                {
                    DefaultLogger.Instance.Log(Tag, String.Format("MxPostCabinetStateOp ProcessResponse failed StatusCode={0}", responsePost.StatusCode));
                    return false;
                }
                var contentPost = responsePost.Content;
                String data;
                if (!RestHelper.ProcessResponse(contentPost, out data))
                {

                    DefaultLogger.Instance.Log(Tag, String.Format("PostCabinetStateOp ProcessResponse failed ModelId ={0} contentPost={1}", deviceInfo.ModelId, contentPost));
                    return false;

                }

                // Success is logged with the model id; failures above are logged under the
                // PostCabinetStateOp or MxPostCabinetStateOp names.
                DefaultLogger.Instance.Log(Tag, String.Format("PostCabinetStateOp ModelId ={0}", deviceInfo.ModelId));
                return true;
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(Tag, "PostCabinetStateOp Exception =" + ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// Runs the device, controller and lock checks, then posts the state operation op through
        /// MxPostCabinetStateOpWithLock.
        /// </summary>
        public bool MxPostCabinetStateOp(String ip,
            int op)
        {
            try
            {
                // The same UServer branch is tested again inside MxPostCabinetStateOpWithLock;
                // here it returns first, so the inner branch is not reached in that case.
                if (NormalSingleton<SelectedEquipmentManager>.Instance.IsUServer)
                {
                    return NormalSingleton<UServerService>.Instance.MxPostCabinetStateOp(ip);
                }

                var deviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);
                if (deviceInfo == null)
                {
                    DefaultLogger.Instance.Log(Tag, "PostCabinetStateOp failed ip=" + ip + " not esixt");
                    return false;
                }
                var controllerInfo =
                     NormalSingleton<XxControllerInfoManagerService>.Instance.GetControllerInfo(deviceInfo.Ip);
                if (controllerInfo == null)
                {

                    DefaultLogger.Instance.Log(Tag, String.Format("MxPostCabinetStateOp failed ip={0} ModelId={1} XxControllerInfo not esixt", ip, deviceInfo.ModelId));
                    return false;
                }
                if (controllerInfo?.LockState != null)
                {
                    if (controllerInfo.LockState.Locked == 1)
                    {
                        if (!string.IsNullOrEmpty(controllerInfo.LockState.Ip))
                        {
                            if (!NetWorkOperUtils.GetLocalIpV4List().Contains(controllerInfo.LockState.Ip))
                            {
                                DefaultLogger.Instance.Log(Tag, String.Format("MxPostCabinetStateOp failed ip={0} ModelId={1} locked", ip, deviceInfo.ModelId));
                                return false;
                            }
                        }
                    }
                }
                // MxPostCabinetStateOpWithLock repeats the device, controller and lock checks
                // before sending, so each lookup runs twice per call. If the lock state changes
                // between the two checks, the second one decides.
                return MxPostCabinetStateOpWithLock(ip, op);
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(Tag, "PostCabinetStateOp Exception =" + ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// Sends PUT /api/v1/device/cabinet/solid for the given ids. It follows the common write
        /// order: UServer hand-off, device lookup, controller lookup, id Check, lock rule, request,
        /// then status and body checks. Any failing step returns false.
        /// </summary>
        public bool PutSolid(String ip, List<UInt64> idList)
        {
            try
            {
                if (NormalSingleton<SelectedEquipmentManager>.Instance.IsUServer)
                {
                    return NormalSingleton<UServerService>.Instance.PutSolid(ip, idList);
                }

                var deviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);
                if (deviceInfo == null)
                {
                    DefaultLogger.Instance.Log(Tag, "PutSolid failed ip=" + ip + " not esixt");
                    return false;
                }
                var controllerInfo = NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo(ip);
                if (controllerInfo == null)
                {
                    DefaultLogger.Instance.Log(Tag, "PutSolid failed ip=" + ip + " XxControllerInfo not esixt");
                    return false;
                }
                var checkFlag = NormalSingleton<XxControllerInfoManagerService>.Instance.Check(ip, idList);
                if (!checkFlag)
                {
                    DefaultLogger.Instance.Log(Tag, "PutSolid failed idList=" + idList.ToString() + " check failed");
                    return false;
                }
                // LockState is dereferenced without a null test; a null LockState throws into the
                // catch and the call returns false.
                if (controllerInfo.LockState.Locked == 1)
                {
                    if (!string.IsNullOrEmpty(controllerInfo.LockState.Ip))
                    {
                        if (!NetWorkOperUtils.GetLocalIpV4List().Contains(controllerInfo.LockState.Ip))
                        {
                            DefaultLogger.Instance.Log(Tag, "PutSolid failed ip=" + ip + " locked");
                            return false;
                        }
                    }
                }
                var baseUrl = RestHelper.GetBaseUrl(deviceInfo.Ip, deviceInfo.ApiPort, deviceInfo.Https);
                var client = new RestClient(baseUrl);
                var requestPost = new RestRequest("/api/v1/device/cabinet/solid",
                    Method.PUT);
                // type is always sent as 1; callers cannot choose another value through this
                // method.
                var parameters = new Dictionary<string, object>
                {
                    { "idList", idList },
                    { "type", 1 }
                };
                // 将参数转换为JSON字符串
                string json = JsonUtils.ToJson(parameters);
                // With ParameterType.RequestBody, RestSharp takes the first argument as the
                // Content-Type, so the JSON string is sent as the raw body.
                requestPost.AddParameter("application/json", json, ParameterType.RequestBody);
                var responsePost = client.Execute(requestPost);
                if (responsePost.StatusCode != HttpStatusCode.OK)
                {
                    DefaultLogger.Instance.Log(Tag, String.Format("PutSolid ProcessResponse failed StatusCode={0}", responsePost.StatusCode));
                    return false;
                }
                var contentPost = responsePost.Content;
                String data;
                if (!RestHelper.ProcessResponse(contentPost, out data))
                {
                    DefaultLogger.Instance.Log(Tag, "PutSolid ProcessResponse failed contentPost=" + contentPost);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(Tag, "PutSolid Exception=" + ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// Sends PUT /api/v1/device/cabinet/reboot with only the id list in the JSON body; the
        /// checks and results match PutSolid.
        /// </summary>
        public bool PutReboot(String ip,
            List<UInt64> idList)
        {
            try
            {
                if (NormalSingleton<SelectedEquipmentManager>.Instance.IsUServer)
                {
                    return NormalSingleton<UServerService>.Instance.PutReboot(ip, idList);
                }

                var deviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);
                if (deviceInfo == null)
                {
                    DefaultLogger.Instance.Log(Tag, "PutReboot failed ip=" + ip + " not esixt");
                    return false;
                }
                var controllerInfo = NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo(ip);
                if (controllerInfo == null)
                {

                    DefaultLogger.Instance.Log(Tag, "PutReboot failed ip=" + ip + " XxControllerInfo not esixt");
                    return false;
                }
                var checkFlag = NormalSingleton<XxControllerInfoManagerService>.Instance.Check(ip, idList);
                if (!checkFlag)
                {
                    DefaultLogger.Instance.Log(Tag, "PutReboot failed idList=" + idList.ToString() + " check failed");
                    return false;
                }
                if (controllerInfo.LockState.Locked == 1)
                {
                    if (!string.IsNullOrEmpty(controllerInfo.LockState.Ip))
                    {
                        if (!NetWorkOperUtils.GetLocalIpV4List().Contains(controllerInfo.LockState.Ip))
                        {
                            DefaultLogger.Instance.Log(Tag, "PutReboot failed ip=" + ip + " locked");
                            return false;
                        }
                    }
                }
                var baseUrl = RestHelper.GetBaseUrl(deviceInfo.Ip, deviceInfo.ApiPort, deviceInfo.Https);
                var client = new RestClient(baseUrl);
                var requestPost = new RestRequest("/api/v1/device/cabinet/reboot",
                    Method.PUT);
                var parameters = new Dictionary<string, object>
                {
                    { "idList", idList }
                };
                // 将参数转换为JSON字符串
                string json = JsonUtils.ToJson(parameters);
                requestPost.AddParameter("application/json", json, ParameterType.RequestBody);
                var responsePost = client.Execute(requestPost);
                if (responsePost.StatusCode != HttpStatusCode.OK)
                {
                    DefaultLogger.Instance.Log(Tag, String.Format("PutReboot ProcessResponse failed StatusCode={0}", responsePost.StatusCode));
                    return false;
                }
                var contentPost = responsePost.Content;
                String data;
                if (!RestHelper.ProcessResponse(contentPost, out data))
                {
                    DefaultLogger.Instance.Log(Tag, "PutReboot ProcessResponse failed contentPost=" + contentPost);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(Tag, "PutReboot Exception =" + ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// Writes the prestore image settings as a PUT to /api/v1/device/cabinet/prestoreimage,
        /// passing the ids, abnormalMode and prestoreImageType through unchanged. There is no
        /// UServer branch, so it always talks to the controller directly.
        /// </summary>
        public bool PutCabinetPreStoreImage(String ip, List<UInt64> idList,
            int abnormalMode, int prestoreImageType)
        {
            try
            {
                var deviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);
                if (deviceInfo == null)
                {
                    DefaultLogger.Instance.Log(Tag, "PutCabinetPreStoreImage failed ip=" + ip + " not esixt");
                    return false;
                }
                var controllerInfo = NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo(ip);
                if (controllerInfo == null)
                {

                    DefaultLogger.Instance.Log(Tag, "PutCabinetPreStoreImage failed ip=" + ip + " XxControllerInfo not esixt");
                    return false;
                }
                var checkFlag = NormalSingleton<XxControllerInfoManagerService>.Instance.Check(ip, idList);
                if (!checkFlag)
                {
                    DefaultLogger.Instance.Log(Tag, "PutCabinetPreStoreImage failed idList=" + idList.ToString() + " check failed");
                    return false;
                }
                if (controllerInfo.LockState.Locked == 1)
                {
                    if (!string.IsNullOrEmpty(controllerInfo.LockState.Ip))
                    {
                        if (!NetWorkOperUtils.GetLocalIpV4List().Contains(controllerInfo.LockState.Ip))
                        {
                            DefaultLogger.Instance.Log(Tag, "PutCabinetPreStoreImage failed ip=" + ip + " locked");
                            return false;
                        }
                    }
                }
                var baseUrl = RestHelper.GetBaseUrl(deviceInfo.Ip, deviceInfo.ApiPort, deviceInfo.Https);
                var client = new RestClient(baseUrl);
                var requestPost = new RestRequest("/api/v1/device/cabinet/prestoreimage",
                    Method.PUT);
                var parameters = new Dictionary<string, object>
                {
                    { "idList", idList },
                    { "abnormalMode", abnormalMode },
                    { "prestoreImageType", prestoreImageType }
                };
                // 将参数转换为JSON字符串
                string json = JsonUtils.ToJson(parameters);
                requestPost.AddParameter("application/json", json, ParameterType.RequestBody);
                var responsePost = client.Execute(requestPost);
                if (responsePost.StatusCode != HttpStatusCode.OK)
                {
                    DefaultLogger.Instance.Log(Tag, String.Format("PutCabinetPreStoreImage ProcessResponse failed StatusCode={0}", responsePost.StatusCode));
                    return false;
                }
                var contentPost = responsePost.Content;
                String data;
                if (!RestHelper.ProcessResponse(contentPost, out data))
                {
                    DefaultLogger.Instance.Log(Tag, "PutCabinetPreStoreImage ProcessResponse failed contentPost=" + contentPost);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(Tag, "PutCabinetPreStoreImage Exception =" + ex.ToString());
                return false;
            }
        }
        //标准卡控制器--图片预存储

        public bool PostCabinetPreStoreImage(String ip, List<UInt64> idList, int zoomType, String file)
        {
            // Uploads an image file for the given cabinets as multipart form data, via POST to the
            // same prestoreimage path that PutCabinetPreStoreImage uses with PUT. The file
            // argument is a path on disk read by RestSharp's AddFile; there is no UServer branch.
            try
            {
                var deviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);
                if (deviceInfo == null)
                {
                    DefaultLogger.Instance.Log(Tag, "PostCabinetPreStoreImage failed ip=" + ip + " not esixt");
                    return false;
                }
                var controllerInfo = NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo(ip);
                if (controllerInfo == null)
                {

                    DefaultLogger.Instance.Log(Tag, "PostCabinetPreStoreImage failed ip=" + ip + " XxControllerInfo not esixt");
                    return false;
                }
                var checkFlag = NormalSingleton<XxControllerInfoManagerService>.Instance.Check(ip, idList);
                if (!checkFlag)
                {
                    DefaultLogger.Instance.Log(Tag, "PostCabinetPreStoreImage failed idList=" + idList.ToString() + " check failed");
                    return false;
                }
                if (controllerInfo.LockState.Locked == 1)
                {
                    if (!string.IsNullOrEmpty(controllerInfo.LockState.Ip))
                    {
                        if (!NetWorkOperUtils.GetLocalIpV4List().Contains(controllerInfo.LockState.Ip))
                        {
                            DefaultLogger.Instance.Log(Tag, "PostCabinetPreStoreImage failed ip=" + ip + " locked");
                            return false;
                        }
                    }
                }
                var baseUrl = RestHelper.GetBaseUrl(deviceInfo.Ip, deviceInfo.ApiPort, deviceInfo.Https);
                RestClient client = new RestClient(baseUrl);
                RestRequest request = new RestRequest("/api/v1/device/cabinet/prestoreimage", Method.POST);
                // Forces a multipart body even though the request also carries plain form values.
                request.AlwaysMultipartFormData = true;
                // The ids become one comma-joined field, so ids 3 and 7 are sent as id=3,7; an
                // empty list sends an empty id field.
                var idListAsString = String.Join(",", new List<UInt64>(idList).ConvertAll(i => i.ToString()).ToArray());
                request.AddParameter("id", idListAsString);
                request.AddParameter("zoomType", zoomType);
                // AddFile reads the file from the given path. A missing or unreadable file ends in
                // a false result, either through the catch or through a non-200 status.
                request.AddFile("file", file);
                request.AddHeader("Content-Type", "multipart/form-data");
                IRestResponse responsePost = client.Execute(request);
                if (responsePost.StatusCode != HttpStatusCode.OK)
                {
                    // This method logs through LogHelper.WriteLog with Tag, unlike its siblings
                    // that use DefaultLogger.
                    LogHelper.WriteLog(Tag,
                        $"PostCabinetPreStoreImage ProcessResponse failed StatusCode={responsePost.StatusCode}");
                    return false;
                }
                String contentPost = responsePost.Content;
                String data;
                if (!RestHelper.ProcessResponse(contentPost, out data))
                {
                    LogHelper.WriteLog(Tag, "PostCabinetPreStoreImage ProcessResponse failed contentPost=" + contentPost);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(Tag, ex);
                return false;
            }
        }
        /// <summary>
        /// Sends jsonStr as the JSON body of a PUT to url, a path relative to the device's base
        /// URL, after the usual device, controller and lock checks. Unlike the cabinet writers, it
        /// runs no id Check.
        /// </summary>
        public bool SetControlURL(string ip, string jsonStr, string url)
        {
            return MxPutURLAsync(ip, jsonStr, url);
        }
        /// <summary>
        /// Blocks the caller until the pool task ends and returns its result: false when the
        /// device or controller is unknown, the controller is locked, or the PUT fails or throws.
        /// </summary>
        private bool MxPutURLAsync(String ip, String jsonStr, String url)
        {
            // Because the lambda catches every exception, Result does not rethrow for failures
            // inside it. Log entries use the MxPutCabinetRvCardBinAsync name, so search for that
            // text when tracing these calls.
            return Task.Run(() =>
            {
                try
                {
                    var deviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);
                    if (deviceInfo == null)
                    {
                        DefaultLogger.Instance.Log(Tag, "MxPutCabinetRvCardBinAsync failed ip=" + ip + " not exist");
                        return false;
                    }
                    var controllerInfo = NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo(ip);
                    if (controllerInfo == null)
                    {
                        DefaultLogger.Instance.Log(Tag, String.Format("MxPutCabinetRvCardBinAsync failed ip={0} ModelId ={1} XxControllerInfo not exist", ip, deviceInfo.ModelId));
                        return false;
                    }
                    // Same lock rule as the other writers. LockState must be non-null, or the
                    // catch returns false.
                    if (controllerInfo.LockState.Locked == 1)
                    {
                        if (!string.IsNullOrEmpty(controllerInfo.LockState.Ip))
                        {
                            if (!NetWorkOperUtils.GetLocalIpV4List().Contains(controllerInfo.LockState.Ip))
                            {
                                DefaultLogger.Instance.Log(Tag, String.Format("MxPutCabinetRvCardBinAsync failed ip={0} ModelId ={1} locked", ip, deviceInfo.ModelId));
                                return false;
                            }
                        }
                    }
                    String baseUrl = RestHelper.GetBaseUrl(deviceInfo.Ip, deviceInfo.ApiPort, deviceInfo.Https);
                    RestClient client = new RestClient(baseUrl);
                    RestRequest request = new RestRequest(url,
           Method.PUT);
                    // jsonStr is sent verbatim; it is not parsed or validated here.
                    request.AddParameter("application/json", jsonStr, ParameterType.RequestBody);
                    IRestResponse responsePost = client.Execute(request);
                    if (responsePost.StatusCode != HttpStatusCode.OK)
                    {
                        DefaultLogger.Instance.Log(Tag, String.Format("MxPutCabinetRvCardBinAsync ProcessResponse failed StatusCode={0}", responsePost.StatusCode));
                        return false;
                    }
                    String contentPost = responsePost.Content;
                    String data;
                    if (!RestHelper.ProcessResponse(contentPost, out data))
                    {
                        DefaultLogger.Instance.Log(Tag, String.Format("MxPutCabinetRvCardBinAsync ProcessResponse failed ModelId ={0} contentPost={1}", deviceInfo.ModelId, contentPost));
                        return false;
                    }

                    DefaultLogger.Instance.Log(Tag, String.Format("MxPutCabinetRvCardBinAsync ModelId ={0}", deviceInfo.ModelId));
                    return true;
                }
                catch (Exception ex)
                {
                    DefaultLogger.Instance.Log(Tag, "MxPutCabinetRvCardBinAsync Exception =" + ex.ToString());
                    return false;

                }
            }).Result;
        }

        /// <summary>
        /// Reads the Data field of the controller's response envelope for a GET to url. Returns
        /// null when the device or controller is unknown, the controller is locked, the request
        /// fails or throws, or the envelope has no Data. A nonzero Code is only logged, so Data
        /// from an error response is still returned. timeOut is in seconds.
        /// </summary>
        public T RequestGet<T>(string ip, string url, int timeOut = 10) where T : class
        {
            // Set by the task body. The bool the body returns is discarded by WaitAll, so this
            // variable alone carries the outcome.
            T result = default(T);
            Task.WaitAll(Task.Run(() =>
            {
                try
                {
                    var deviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);
                    if (deviceInfo == null)
                    {
                        DefaultLogger.Instance.Log(Tag, "RequestGet failed ip=" + ip + " not exist");
                        return false;
                    }
                    var controllerInfo = NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo(ip);
                    if (controllerInfo == null)
                    {
                        DefaultLogger.Instance.Log(Tag, String.Format("RequestGet failed ip={0} ModelId ={1} XxControllerInfo not exist", ip, deviceInfo.ModelId));
                        return false;
                    }
                    if (controllerInfo.LockState.Locked == 1)
                    {
                        if (!string.IsNullOrEmpty(controllerInfo.LockState.Ip))
                        {
                            // Logs the lock owner's address at Error level, under a GetScreenInfo
                            // caption, before the comparison, even when the lock turns out to
                            // belong to this machine.
                            LogHelper.WriteLog(new MsgInfo
                            {
                                Content =
                                    "GetScreenInfo LockState--" +
                                    controllerInfo.LockState.Ip + " ",
                                ErrLevel = ErrLevel.Error
                            });
                            if (!NetWorkOperUtils.GetLocalIpV4List().Contains(controllerInfo.LockState.Ip))
                            {


                                DefaultLogger.Instance.Log(Tag, String.Format("RequestGet failed ip={0} ModelId ={1} locked", ip, deviceInfo.ModelId));
                                return false;
                            }
                        }
                    }
                    String baseUrl = RestHelper.GetBaseUrl(deviceInfo.Ip, deviceInfo.ApiPort, deviceInfo.Https);
                    // Request returns null for a non-200 status, and JsonConvert.DeserializeObject
                    // then throws on the null string. Such a response therefore ends in the catch,
                    // and result stays null.
                    var responsePost = Request(baseUrl, url, Method.GET, null, timeOut);

                    DefaultLogger.Instance.Log(Tag, "RequestGet response =" + responsePost);
                    XServerResponse<T> resobj = Newtonsoft.Json.JsonConvert.DeserializeObject<XServerResponse<T>>(responsePost);
                    // resobj?.Code is null when the body deserialized to null, and null != 0 is
                    // true, so an empty envelope is logged as a failure as well.
                    if (resobj?.Code != 0)
                    {
                        DefaultLogger.Instance.Log(Tag, String.Format("RequestGet ProcessResponse failed ModelId ={0} GetUrl:{1}{2}", deviceInfo.ModelId, baseUrl, url));
                    }
                    // Assigned whether or not Code was 0.
                    result = resobj?.Data;
                    return true;
                }
                catch (Exception ex)
                {
                    DefaultLogger.Instance.Log(Tag, "RequestGet Exception =" + ex.ToString());
                    return false;
                }
            }));
            return result;
        }

        /// <summary>
        /// Same checks and result rules as RequestGet, with content sent as the JSON body of a PUT;
        /// null or empty content sends no body.
        /// </summary>
        public T RequestPut<T>(string ip, string url, string content, int timeOut = 10) where T : class
        {
            T result = default(T);
            // WaitAll blocks the caller until the request and deserialization finish on the pool
            // thread.
            Task.WaitAll(Task.Run(() =>
            {
                try
                {
                    var deviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);
                    if (deviceInfo == null)
                    {
                        DefaultLogger.Instance.Log(Tag, "RequestPut failed ip=" + ip + " not exist");
                        return false;
                    }
                    var controllerInfo = NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo(ip);
                    if (controllerInfo == null)
                    {
                        DefaultLogger.Instance.Log(Tag, String.Format("RequestPut failed ip={0} ModelId ={1} XxControllerInfo not exist", ip, deviceInfo.ModelId));
                        return false;
                    }
                    if (controllerInfo.LockState.Locked == 1)
                    {
                        if (!string.IsNullOrEmpty(controllerInfo.LockState.Ip))
                        {
                            if (!NetWorkOperUtils.GetLocalIpV4List().Contains(controllerInfo.LockState.Ip))
                            {
                                DefaultLogger.Instance.Log(Tag, String.Format("RequestPut failed ip={0} ModelId ={1} locked", ip, deviceInfo.ModelId));
                                return false;
                            }
                        }
                    }
                    String baseUrl = RestHelper.GetBaseUrl(deviceInfo.Ip, deviceInfo.ApiPort, deviceInfo.Https);
                    var responsePost = Request(baseUrl, url, Method.PUT,content,timeOut);

                    DefaultLogger.Instance.Log(Tag, "RequestPut response =" + responsePost);
                    XServerResponse<T> resobj = Newtonsoft.Json.JsonConvert.DeserializeObject<XServerResponse<T>>(responsePost);
                    if (resobj?.Code != 0)
                    {
                        DefaultLogger.Instance.Log(Tag, String.Format("RequestPut ProcessResponse failed ModelId ={0} ", deviceInfo.ModelId)+ "PutUrl:" + baseUrl + url+"RequestContent:"+content);
                    }
                    result = resobj?.Data;
                    return true;
                }
                catch (Exception ex)
                {
                    DefaultLogger.Instance.Log(Tag, "RequestPut Exception =" + ex.ToString());
                    return false;
                }
            }));
            return result;

        }
        /// <summary>
        /// Unlike the GET/PUT/DELETE helpers, no Data is read back. The type argument only shapes
        /// deserialization of the response. False when the device or controller is unknown, the
        /// controller is locked, or the request throws.
        /// </summary>
        public bool RequestPost<T>(string ip, string url, string content, int timeOut = 10) where T : class
        {
            // Blocks on the pool task's Result. The lambda catches its own exceptions, so Result
            // yields the bool rather than throwing.
            return Task.Run(() =>
            {
                try
                {
                    var deviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);
                    if (deviceInfo == null)
                    {
                        DefaultLogger.Instance.Log(Tag, "RequestPost failed ip=" + ip + " not exist");
                        return false;
                    }
                    var controllerInfo = NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo(ip);
                    if (controllerInfo == null)
                    {
                        DefaultLogger.Instance.Log(Tag, String.Format("RequestPost failed ip={0} ModelId ={1} XxControllerInfo not exist", ip, deviceInfo.ModelId));
                        return false;
                    }
                    if (controllerInfo.LockState.Locked == 1)
                    {
                        if (!string.IsNullOrEmpty(controllerInfo.LockState.Ip))
                        {
                            if (!NetWorkOperUtils.GetLocalIpV4List().Contains(controllerInfo.LockState.Ip))
                            {
                                DefaultLogger.Instance.Log(Tag, String.Format("RequestPost failed ip={0} ModelId ={1} locked", ip, deviceInfo.ModelId));
                                return false;
                            }
                        }
                    }
                    String baseUrl = RestHelper.GetBaseUrl(deviceInfo.Ip, deviceInfo.ApiPort, deviceInfo.Https);
                    var responsePost = Request(baseUrl, url, Method.POST, content, timeOut);

                    DefaultLogger.Instance.Log(Tag, "RequestPost response =" + responsePost);
                    // A non-200 status makes Request return null and the deserializer throw,
                    // giving false. A nonzero Code is only logged, so the method still returns
                    // true.
                    XServerResponse<T> resobj = Newtonsoft.Json.JsonConvert.DeserializeObject<XServerResponse<T>>(responsePost);
                    if (resobj?.Code != 0)
                    {
                        DefaultLogger.Instance.Log(Tag, String.Format("RequestPost ProcessResponse failed ModelId ={0} ", deviceInfo.ModelId) + 
                            "PostUrl:" + baseUrl + url + "RequestContent:" + content);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    DefaultLogger.Instance.Log(Tag, "RequestPost Exception =" + ex.ToString());
                    return false;
                }
            }).Result;
        }

        /// <summary>
        /// DELETE counterpart of RequestGet: no body is sent, and Data from the envelope is
        /// returned under the same null rules.
        /// </summary>
        public T RequestDelete<T>(string ip, string url, int timeOut = 10) where T : class
        {
            T result = default(T);
            Task.WaitAll(Task.Run(() =>
            {
                try
                {
                    var deviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);
                    if (deviceInfo == null)
                    {
                        DefaultLogger.Instance.Log(Tag, "RequestDelete failed ip=" + ip + " not exist");
                        return false;
                    }
                    var controllerInfo = NormalSingleton<EquipmentManagerService>.Instance.GetControllerInfo(ip);
                    if (controllerInfo == null)
                    {
                        DefaultLogger.Instance.Log(Tag, String.Format("RequestDelete failed ip={0} ModelId ={1} XxControllerInfo not exist", ip, deviceInfo.ModelId));
                        return false;
                    }
                    if (controllerInfo.LockState.Locked == 1)
                    {
                        if (!string.IsNullOrEmpty(controllerInfo.LockState.Ip))
                        {
                            if (!NetWorkOperUtils.GetLocalIpV4List().Contains(controllerInfo.LockState.Ip))
                            {
                                DefaultLogger.Instance.Log(Tag, String.Format("RequestDelete failed ip={0} ModelId ={1} locked", ip, deviceInfo.ModelId));
                                return false;
                            }
                        }
                    }
                    String baseUrl = RestHelper.GetBaseUrl(deviceInfo.Ip, deviceInfo.ApiPort, deviceInfo.Https);
                    var responsePost = Request(baseUrl, url, Method.DELETE, null, timeOut);

                    DefaultLogger.Instance.Log(Tag, "RequestDelete response =" + responsePost);
                    XServerResponse<T> resobj = Newtonsoft.Json.JsonConvert.DeserializeObject<XServerResponse<T>>(responsePost);
                    if (resobj?.Code != 0)
                    {
                        DefaultLogger.Instance.Log(Tag, String.Format("RequestDelete ProcessResponse failed ModelId ={0} DeleteUrl:{1}{2}", deviceInfo.ModelId, baseUrl, url));
                    }
                    result = resobj?.Data;
                    return true;
                }
                catch (Exception ex)
                {
                    DefaultLogger.Instance.Log(Tag, "RequestDelete Exception =" + ex.ToString());
                    return false;
                }
            }));
            return result;
        }
        /// <summary>
        /// Shared transport for the generic request helpers. It builds a new RestClient for
        /// baseUrl, sends path with the given method, and returns the raw body text, or null for
        /// any non-200 status. timeOut is in seconds and becomes the client timeout in
        /// milliseconds, so the default 10 gives 10000. It has no try block, so exceptions from
        /// building or sending reach the caller.
        /// </summary>
        public String Request(String baseUrl, String path, Method method, String content, int timeOut = 10)
        {
            var client = new RestClient(baseUrl);
            var request = new RestRequest(path,
           method);
            // Null or empty content sends no body, which is how the GET and DELETE helpers pass
            // null.
            if (!string.IsNullOrEmpty(content))
            {
                request.AddParameter("application/json", content, ParameterType.RequestBody);
            }
            client.Timeout = timeOut * 1000;
            IRestResponse responsePost = client.Execute(request);
            // RestSharp reports a transport failure with status 0, which is also non-200, so
            // connection errors return null as well.
            if (responsePost.StatusCode != HttpStatusCode.OK)
            {
                // The log text says RequestGet for every method, including PUT, POST and DELETE.
                DefaultLogger.Instance.Log(Tag, String.Format("RequestGet ProcessResponse failed StatusCode={0}", responsePost.StatusCode));
                return null;
            }
            return responsePost.Content;
        }
        /// <summary>
        /// Posts the id list and type as a JSON body to /api/v1/device/cabinet/state, the endpoint
        /// MxPostCabinetStateOpWithLock calls with an op query instead. The checks mirror that
        /// method: no id Check, controller info from XxControllerInfoManagerService, and a lock
        /// rule skipped when LockState is null.
        /// </summary>
        public bool MxPutReceiverCardUpdate(String ip,
              List<UInt64> idList, int type)
        {
            try
            {
                if (NormalSingleton<SelectedEquipmentManager>.Instance.IsUServer)
                {
                    // With a UServer selected, only ip is handed to
                    // UServerService.MxPostCabinetStateOp; idList and type are not passed on.
                    return NormalSingleton<UServerService>.Instance.MxPostCabinetStateOp(ip);
                }

                var deviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);
                if (deviceInfo == null)
                {
                    DefaultLogger.Instance.Log(Tag, "PostCabinetStateOp failed ip=" + ip + " not esixt");
                    return false;
                }
                var controllerInfo =
                     NormalSingleton<XxControllerInfoManagerService>.Instance.GetControllerInfo(deviceInfo.Ip);
                if (controllerInfo == null)
                {

                    DefaultLogger.Instance.Log(Tag, String.Format("MxPostCabinetStateOp failed ip={0} ModelId={1} XxControllerInfo not esixt", ip, deviceInfo.ModelId));
                    return false;
                }
                if (controllerInfo?.LockState != null)
                {
                    if (controllerInfo.LockState.Locked == 1)
                    {
                        if (!string.IsNullOrEmpty(controllerInfo.LockState.Ip))
                        {
                            if (!NetWorkOperUtils.GetLocalIpV4List().Contains(controllerInfo.LockState.Ip))
                            {
                                DefaultLogger.Instance.Log(Tag, String.Format("MxPostCabinetStateOp failed ip={0} ModelId={1} locked", ip, deviceInfo.ModelId));
                                return false;
                            }
                        }
                    }
                }
                var baseUrl = RestHelper.GetBaseUrl(deviceInfo.Ip, deviceInfo.ApiPort, deviceInfo.Https);
                var client = new RestClient(baseUrl);
                RestRequest request = new RestRequest("/api/v1/device/cabinet/state", Method.POST);
                // PutPostBody wraps the id list and type. AddJsonBody serializes it with
                // RestSharp's serializer, rather than with JsonUtils as in PutSolid.
                var body = new PutPostBody<List<UInt64>, int>(idList, type);
                request.AddJsonBody(body);
                // The explicit header repeats the JSON content type that AddJsonBody sets.
                request.AddHeader("Content-Type", "application/json");
                var responsePost = client.Execute(request);
                if (responsePost.StatusCode != HttpStatusCode.OK)
                {
                    // Non-200 statuses are logged through LogHelper with the
                    // PostCabinetPreStoreImage text, while body failures below go to
                    // DefaultLogger.
                    LogHelper.WriteLog(Tag,
                        $"PostCabinetPreStoreImage ProcessResponse failed StatusCode={responsePost.StatusCode}");
                    return false;
                }
                var contentPost = responsePost.Content;
                String data;
                if (!RestHelper.ProcessResponse(contentPost, out data))
                {
             
                    DefaultLogger.Instance.Log(Tag, String.Format("PostCabinetStateOp ProcessResponse failed ModelId ={0} contentPost={1}", deviceInfo.ModelId, contentPost));
                    return false;
                }

                DefaultLogger.Instance.Log(Tag, String.Format("PostCabinetStateOp ModelId ={0}", deviceInfo.ModelId));
                return true;
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(Tag, "PostCabinetStateOp Exception =" + ex.ToString());
                return false;
            }
        }

    }
}
