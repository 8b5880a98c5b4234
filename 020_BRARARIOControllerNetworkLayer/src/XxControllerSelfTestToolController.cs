/*
 * Reads and writes card data on a controller through the HTTP endpoints under /api/v1/device/tool.
 * Each method looks up the scanned device record and the controller info for the IP, and refuses
 * when either is missing. It also refuses when the controller is locked by an address that is not
 * one of this machine's IPv4 addresses. Otherwise it sends a JSON PUT request. Reads return the
 * response data as a string and writes return true; every refusal, non-zero result code or
 * exception gives an empty string or false. GetV1 alone first hands the read to UServerService
 * when the selected equipment is a uServer.
 */
using System;
using System.Linq;
using Common.Log;
using BRARARIO.ControllerMode;
using BRARARIO.ControllerMode.NetWork;
using BRARARIO.ControllerMode.XxController;
using Nova.SampleFrameWork.Log;
using Singleton;
using Frame.Utilities.Helper;
using HttpClient;
using System.Net.Sockets;
using CoreHelper;
using BRARARIO.ControllerMode.Equipment;

namespace BRARARIO.ControllerNetworkLayer
{
    public class XxControllerSelfTestToolController : AbstractService<XxControllerSelfTestToolController>
    {
        static string Tag = "XxControllerSelfTestToolController";
        /// <summary>
        /// The timeout defaults to 150000. If a caller passes null, clientTimeout.Value throws, and
        /// the catch turns that into an empty result.
        /// </summary>
        public string GetV1(string ip, SelfTestReadRequestV1 requestV1, int? clientTimeout = 150000)
        {
            try
            {
                // On a uServer the request is rebuilt as SelfTestReadUServer from the same fields,
                // with Address cast to int. The device lookup, lock check and CX address change
                // are all skipped.
                if (NormalSingleton<SelectedEquipmentManager>.Instance.IsUServer)
                {
                    return NormalSingleton<UServerService>.Instance.GetData(ip,new SelfTestReadUServer(requestV1.OutputIndex, requestV1.CardIndex ,(int)requestV1.Address,requestV1.SubCardId,requestV1.DataLen),default);
                }
                // Device info, coming from the scan results, supplies the endpoint. Controller
                // info supplies the lock state and connection mode. Both must exist for the IP.
                var xxDeviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);

                if (xxDeviceInfo == null)
                {
                    LogHelper.WriteLog(new MsgInfo()
                    {
                        Caption = "XxControllerSelfTestToolController.GetV1",
                        Content = $"GetV1 failed ip={ip} not esixt requestV1={requestV1.ToString()}",
                        ErrLevel = ErrLevel.Debug,

                    });

                    return "";
                }

                var xxCtrlInfo = NormalSingleton<XxControllerInfoManagerService>.Instance.GetControllerInfo(ip);

                if (xxCtrlInfo == null)
                {
                    LogHelper.WriteLog(new MsgInfo()
                    {
                        Caption = "XxControllerSelfTestToolController.GetV1",
                        Content = $"GetV1 failed ip={ip} ModelId={xxDeviceInfo.ModelId} XxControllerInfo not esixt requestV1={requestV1.ToString()}",
                        ErrLevel = ErrLevel.Debug,

                    });

                    return "";
                }

                //检查线控器锁
                if (xxCtrlInfo.LockState.Locked == (int)SelfTestLocked._Locked)
                {
                    if (!string.IsNullOrEmpty(xxCtrlInfo.LockState.Ip))
                    {
                        var ValidIpAddress = NetWorkOperUtils.GetLocalIpV4List();
                        var ctrlIp = xxCtrlInfo.LockState.Ip;

                        if (!ValidIpAddress.Contains(ctrlIp))
                        {
                            LogHelper.WriteLog(new MsgInfo()
                            {
                                Caption = "XxControllerSelfTestToolController.GetV1",
                                Content = $"GetV1 failed ModelId={xxDeviceInfo.ModelId} ip={ip} locked requestV1={requestV1.ToString()}",
                                ErrLevel = ErrLevel.Debug,

                            });
                            return "";
                        }
                    }
                }

                if (xxCtrlInfo.ConnectionMode == EquipmentConnectionMode.CX)
                {
                    // For CX controllers 2147483648 is added to the address before sending; the
                    // round trip through Convert.ToString and UInt32.Parse just yields that uint
                    // value. The change is made on the caller's request object, so reusing the
                    // same object adds the value again.
                    var transCode = UInt32.Parse(Convert.ToString(2147483648, 10));
                    requestV1.Address += transCode;
                }

                // Scheme, host and port come from the scanned device record, so the request goes
                // to the IP the scan stamped on it.
                var baseUrl = RestHelper.GetBaseUrl(xxDeviceInfo.Ip, xxDeviceInfo.ApiPort, xxDeviceInfo.Https);
                var paramJson = requestV1.ToJson();
                // Reads are sent as PUT with the request serialized as JSON in the body.
                var httpResult = HttpClient.HttpRequestAccesser.HttpRequestNew(
                    $"{baseUrl}/api/v1/device/tool/read/rvcard/data",
                    paramJson,
                    "PUT",
                    "application/json",
                    null,
                    clientTimeout.Value);

                // Code 0 means success. Any other code yields an empty string after a debug log
                // entry.
                if (httpResult.code != 0)
                {
                    LogHelper.WriteLog(new MsgInfo()
                    {
                        Caption = "XxControllerSelfTestToolController.GetV1",
                        Content = $"GetV1 failed httpResult.code-{httpResult?.code}",
                        ErrLevel = ErrLevel.Debug,

                    });

                    return "";
                }

                // A null data member makes ToString throw, and the catch turns that into an empty
                // string as well.
                return httpResult.data.ToString();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo() 
                { 
                    Caption = "XxControllerSelfTestToolController.GetV1", 
                    Content = "GetV1 Exception=" + ex.ToString() + " requestV1=" + requestV1.ToString(), 
                    ErrLevel = ErrLevel.Debug 
                });

                return "";
            }
        }

        /// <summary>
        /// Uses the same lookups and lock rule as GetV1, but has no uServer branch and no CX
        /// address change. The request goes to the write endpoint unchanged.
        /// </summary>
        public bool WriteV1(string ip, SelfTestWriteRequestV1 requestV1, int clientTimeout = 30000)
        {
            try
            {
                var xxDeviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);

                if (xxDeviceInfo == null)
                {
                    Nova.SampleFrameWork.Log.DefaultLogger.Instance.Log(Tag, $"WriteV1 failed ip={ip} not esixt requestV1={requestV1.ToString()}");
                    return false;
                }

                var xxCtrlInfo = NormalSingleton<XxControllerInfoManagerService>.Instance.GetControllerInfo(ip);

                if (xxCtrlInfo == null)
                {
                    Nova.SampleFrameWork.Log.DefaultLogger.Instance.Log(Tag, $"WriteV1 failed ip={ip} ModelId={xxDeviceInfo.ModelId} XxControllerInfo not esixt requestV1={requestV1.ToString()}");
                    return false;
                }

                //检查线控器锁
                if (xxCtrlInfo.LockState.Locked == (int)SelfTestLocked._Locked)
                {
                    if (!string.IsNullOrEmpty(xxCtrlInfo.LockState.Ip))
                    {
                        var ValidIpAddress = NetWorkOperUtils.GetLocalIpV4List();
                        var ctrlIp = xxCtrlInfo.LockState.Ip;

                        if (!ValidIpAddress.Contains(ctrlIp))
                        {
                            Nova.SampleFrameWork.Log.DefaultLogger.Instance.Log(Tag, $"WriteV1 failed ip={ip} ModelId={xxDeviceInfo.ModelId} locked requestV1={requestV1.ToString()}");
                            return false;
                        }
                    }
                }

                var baseUrl = RestHelper.GetBaseUrl(xxDeviceInfo.Ip, xxDeviceInfo.ApiPort, xxDeviceInfo.Https);
                var paramJson = requestV1.ToJson();
                var httpResult = HttpClient.HttpRequestAccesser.HttpRequestNew(
                    $"{baseUrl}/api/v1/device/tool/write/rvcard/data",
                    paramJson,
                    "PUT",
                    "application/json",
                    null,
                    clientTimeout);

                // A non-zero code returns false without a log entry, unlike the read methods.
                if (httpResult.code != 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Nova.SampleFrameWork.Log.DefaultLogger.Instance.Log(Tag, "WriteV1 Exception=" + ex.ToString() + " requestV1=" + requestV1.ToString());
                return false;
            }
        }

        /// <summary>
        /// Card variant of GetV1 with the same checks and CX address change but no uServer branch.
        /// It calls the same read endpoint with a fixed timeout of 150000.
        /// </summary>
        public string GetCardV1(string ip, SelfTestReadRequestCard requestV1, int? clientTimeout = null)
        {
            try
            {
                var xxDeviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);

                if (xxDeviceInfo == null)
                {
                    LogHelper.WriteLog(new MsgInfo()
                    {
                        Caption = "XxControllerSelfTestToolController.GetCardV1",
                        Content = $"GetV1 failed ip={ip} not esixt requestV1={requestV1.ToString()}",
                        ErrLevel = ErrLevel.Debug,
                    });
                    return "";
                }

                var xxCtrlInfo = NormalSingleton<XxControllerInfoManagerService>.Instance.GetControllerInfo(ip);

                if (xxCtrlInfo == null)
                {
                    LogHelper.WriteLog(new MsgInfo()
                    {
                        Caption = "XxControllerSelfTestToolController.GetCardV1",
                        Content = $"GetV1 failed ip={ip} ModelId={xxDeviceInfo.ModelId} XxControllerInfo not esixt requestV1={requestV1.ToString()}",
                        ErrLevel = ErrLevel.Debug,
                    });

                    return "";
                }

                //检查线控器锁
                if (xxCtrlInfo.LockState.Locked == (int)SelfTestLocked._Locked)
                {
                    if (!string.IsNullOrEmpty(xxCtrlInfo.LockState.Ip))
                    {
                        var ValidIpAddress = NetWorkOperUtils.GetLocalIpV4List();
                        var ctrlIp = xxCtrlInfo.LockState.Ip;

                        if (!ValidIpAddress.Contains(ctrlIp))
                        {
                            LogHelper.WriteLog(new MsgInfo()
                            {
                                Caption = "XxControllerSelfTestToolController.GetCardV1",
                                Content = $"GetV1 failed ModelId={xxDeviceInfo.ModelId} ip={ip} locked requestV1={requestV1.ToString()}",
                                ErrLevel = ErrLevel.Debug,
                            });
                            return "";
                        }
                    }
                }

                if (xxCtrlInfo.ConnectionMode==EquipmentConnectionMode.CX)
                {
                    var transCode = UInt32.Parse(Convert.ToString(2147483648, 10));
                    requestV1.Address += transCode;
                }

                var baseUrl = RestHelper.GetBaseUrl(xxDeviceInfo.Ip, xxDeviceInfo.ApiPort, xxDeviceInfo.Https);
                var paramJson = requestV1.ToJson();
                var httpResult = HttpClient.HttpRequestAccesser.HttpRequestNew(
                    $"{baseUrl}/api/v1/device/tool/read/rvcard/data",
                    paramJson,
                    "PUT",
                    "application/json",
                    null,
                    150000);
                if (httpResult.code != 0)
                {
                    LogHelper.WriteLog(new MsgInfo()
                    {
                        Caption = "XxControllerSelfTestToolController.GetCardV1",
                        Content = $"httpResult.code-{httpResult?.code}",
                        ErrLevel = ErrLevel.Debug,
                    });

                    return "";
                }
                return httpResult.data.ToString();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "XxControllerSelfTestToolController.GetCardV1", Content = ex.Message + "\n" + ex.StackTrace + "-requestV1=" + requestV1.ToString(), ErrLevel = ErrLevel.Error });

                return "";
            }
        }
        /// <summary>
        /// Card variant of WriteV1 with the same checks. Only the request type differs, and it
        /// calls the same write endpoint.
        /// </summary>
        public bool WriteCardV1(string ip, SelfTestWriteRequestCard request, int clientTimeout = 30000)
        {
            try
            {
                var xxDeviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);

                if (xxDeviceInfo == null)
                {
                    Nova.SampleFrameWork.Log.DefaultLogger.Instance.Log(Tag, $"WriteV1 failed ip={ip} not esixt requestV1={request.ToString()}");
                    return false;
                }

                var xxCtrlInfo = NormalSingleton<XxControllerInfoManagerService>.Instance.GetControllerInfo(ip);

                if (xxCtrlInfo == null)
                {
                    Nova.SampleFrameWork.Log.DefaultLogger.Instance.Log(Tag, $"WriteV1 failed ip={ip} ModelId={xxDeviceInfo.ModelId} XxControllerInfo not esixt request={request.ToString()}");
                    return false;
                }

                //检查线控器锁
                if (xxCtrlInfo.LockState.Locked == (int)SelfTestLocked._Locked)
                {
                    if (!string.IsNullOrEmpty(xxCtrlInfo.LockState.Ip))
                    {
                        var ValidIpAddress = NetWorkOperUtils.GetLocalIpV4List();
                        var ctrlIp = xxCtrlInfo.LockState.Ip;

                        if (!ValidIpAddress.Contains(ctrlIp))
                        {
                            Nova.SampleFrameWork.Log.DefaultLogger.Instance.Log(Tag, $"WriteV1 failed ip={ip} ModelId={xxDeviceInfo.ModelId} locked request={request.ToString()}");
                            return false;
                        }
                    }
                }

                var baseUrl = RestHelper.GetBaseUrl(xxDeviceInfo.Ip, xxDeviceInfo.ApiPort, xxDeviceInfo.Https);
                var paramJson = request.ToJson();
                var httpResult = HttpClient.HttpRequestAccesser.HttpRequestNew(
                    $"{baseUrl}/api/v1/device/tool/write/rvcard/data",
                    paramJson,
                    "PUT",
                    "application/json",
                    null,
                    clientTimeout);

                if (httpResult.code != 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Nova.SampleFrameWork.Log.DefaultLogger.Instance.Log(Tag, "WriteV1 Exception=" + ex.ToString() + " request=" + request.ToString());
                return false;
            }
        }
    }
}
