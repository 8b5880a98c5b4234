/*
 * Wraps the controller's HTTP API for hardware queries and the lock state. Each request builds a
 * base URL from the device record, sends it through HttpRequestAccesser, treats only a response
 * code of 0 as success, and parses the data payload as JSON into a model. Every failure is logged
 * and returned as null or false rather than thrown, so callers must check results. Two of the
 * calls look the device up by IP in XxDeviceInfoManagerService and need it registered there first;
 * the others take the device record directly.
 */
using Common.Log;
using CoreHelper;
using Singleton;
using BRARARIO.ControllerMode.Enum;
using BRARARIO.ControllerMode.XxController;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace BRARARIO.ControllerNetworkLayer
{
    public class XxControllerHwController : AbstractService<XxControllerHwController>
    {
        /// <summary>
        /// Labels the DefaultLogger message written by SetHwLock for an unknown IP; other failures
        /// are logged through LogHelper.
        /// </summary>
        private static string Tag = "XxControllerHwController";

        /// <summary>
        /// Returns null for a null device, a null response, a nonzero code or any exception; every
        /// case except the null device is logged.
        /// </summary>
        public ControllerDetailInfo GetHw(XxDeviceInfo deviceInfo)
        {
            try
            {
                if (deviceInfo == null)
                {
                    return null;
                }

                // Every request in this class builds its base URL from the same three device
                // fields: IP, API port and HTTPS flag.
                var baseUrl = RestHelper.GetBaseUrl(deviceInfo.Ip, deviceInfo.ApiPort, deviceInfo.Https);
                var result = HttpClient.HttpRequestAccesser.HttpRequestNew($"{baseUrl}/api/v1/device/hw", "", "GET", "application/json");
                if (result == null)
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Caption = $"XxControllerHwController.GetHw",
                        Content = $"{result == null}",
                        ErrLevel = ErrLevel.错误
                    });
                    return null;
                }

                // Any code other than 0 is logged as an error and yields null.
                if (result.code != 0)
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Caption = $"XxControllerHwController.GetHw",
                        Content = $"{result.code}",
                        ErrLevel = ErrLevel.错误
                    });
                    return null;
                }

                // The data payload is turned back into text with ToString and parsed again as JSON
                // into ControllerDetailInfo.
                var response = Frame.Utilities.Helper.JsonUtils.ToObject<ControllerDetailInfo>(result?.data?.ToString());
                return response;
            }
            catch (Exception ex)
            {
                // Exceptions are logged at the info level, while nonzero codes above are logged as
                // errors.
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "XxControllerHwController.GetHw",
                    Content = $"获取设备信息异常{ex.Message}\n{ex.StackTrace}",
                    ErrLevel = ErrLevel.信息
                });
                return null;
            }
        }

        /// <summary>
        /// 判断设备是否满足规范
        /// </summary>
        public bool GetHwVersion(XxDeviceInfo deviceInfo)
        {
            // Returns true only when the protocol-version reply holds a version of 1.1 or higher;
            // a nonzero code, no match, a parse failure or an exception all give false.
            try
            {
                var baseUrl = RestHelper.GetBaseUrl(deviceInfo.Ip, deviceInfo.ApiPort, deviceInfo.Https);
                var result = HttpClient.HttpRequestAccesser.HttpRequestNew($"{baseUrl}/api/protocol/version", "", "GET", "application/json");
                if (result.code != 0)
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Caption = $"XxControllerHwController.GetHwVersion",
                        Content = $"{result.code}",
                        ErrLevel = ErrLevel.错误
                    });
                    return false;
                }

                var reg = new Regex("V\\d+.\\d+");
                // The pattern takes the first V followed by digits, any single character (the dot
                // is unescaped) and more digits; for "V1.2" the match is "V1.2", and with no match
                // Value is an empty string.
                var match = Regex.Match(result.data.ToString(), @"V\d+.\d+");
                var vStr = match.Value;
                if (string.IsNullOrWhiteSpace(vStr))
                {
                    return false;
                }

                var versionValue = 1.0;
                // Substring(1) drops the leading "V"; parsing uses the invariant culture, so "1.2"
                // parses as 1.2 under any current culture.
                if (double.TryParse(vStr.Substring(1), NumberStyles.Float, CultureInfo.InvariantCulture, out versionValue))
                {
                    // "V1.2" gives 1.2 and passes, and "V1.0" fails. Because the value is a
                    // double, "V1.10" reads as 1.1 and passes, while "V1.05" reads as 1.05 and
                    // fails.
                    if (versionValue >= 1.1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }



            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "XxControllerHwController.GetHwVersion",
                    Content = "获取设备信息异常" + ex.Message + "\n" + ex.StackTrace,
                    ErrLevel = ErrLevel.信息
                });
                return false;
            }
        }

        /// <summary>
        /// Fetches the output card list and parses it into ChildCardInfo items; a nonzero code or
        /// an exception yields null.
        /// </summary>
        public List<ChildCardInfo> GetHwCards(XxDeviceInfo deviceInfo)
        {
            try
            {
                var baseUrl = RestHelper.GetBaseUrl(deviceInfo.Ip, deviceInfo.ApiPort, deviceInfo.Https);
                var result = HttpClient.HttpRequestAccesser.HttpRequestNew($"{baseUrl}/api/v1/device/outputcard/info", "",
                    "GET", "application/json");
                if (result.code != 0)
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Caption = $"XxControllerHwController.GetHwCards",
                        Content = $"{result.code}",
                        ErrLevel = ErrLevel.错误
                    });
                    return null;
                }

                var response = Frame.Utilities.Helper.JsonUtils.ToObject<List<ChildCardInfo>>(result.data.ToString());
                return response;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "XxControllerHwController.GetHwCards",
                    Content = "获取设备信息异常" + ex.Message + "\n" + ex.StackTrace,
                    ErrLevel = ErrLevel.信息
                });
                return null;
            }
        }

        /// <summary>
        /// 设置控制器的硬件Lock状态
        /// </summary>
        public LockState SetHwLock(string ip, HwlockMode hwlockMode, string json = "")
        {
            // An IP not registered in XxDeviceInfoManagerService is logged under Tag and yields
            // null before any request is sent.
            try
            {
                var deviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);
                if (deviceInfo == null)
                {
                    Nova.SampleFrameWork.Log.DefaultLogger.Instance.Log(Tag, $"GetHwLock failed ip={ip} not exist");
                    return null;
                }

                var baseUrl = RestHelper.GetBaseUrl(deviceInfo.Ip, deviceInfo.ApiPort, deviceInfo.Https);
                // The enum name of hwlockMode is passed as the HTTP method, so HwlockMode.Get
                // sends method "Get". json fills the request-data argument that the GET calls
                // leave empty.
                var result = HttpClient.HttpRequestAccesser.HttpRequestNew($"{baseUrl}/api/v1/device/hw/lock", json,
                     hwlockMode.ToString(), "application/json");
                if (result.code != 0)
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Caption = $"XxControllerHwController.SetHwLock",
                        Content = $"{result.code}",
                        ErrLevel = ErrLevel.错误
                    });
                    return null;
                }

                // A successful call with no data also returns null, so null alone does not tell a
                // failure from an empty reply.
                if (result.data != null) return Frame.Utilities.Helper.JsonUtils.ToObject<LockState>(result.data.ToString());

                return null;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "XxControllerHwController.SetHwLock",
                    Content = "获取设备信息异常" + ex.Message + "\n" + ex.StackTrace,
                    ErrLevel = ErrLevel.信息
                });
                return null;
            }
        }

        public IpAddressData GetHwIpAddress(string ip)
        {
            try
            {
                // Same registry lookup as SetHwLock, but an unknown IP is logged through LogHelper
                // as an error.
                var deviceInfo = NormalSingleton<XxDeviceInfoManagerService>.Instance.GetDeviceInfo(ip);
                if (deviceInfo == null)
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Caption = "XxControllerHwController.GetHwIpAddress",
                        Content = $"GetHwIpAddress failed ip={ip} not exist",
                        ErrLevel = ErrLevel.错误
                    });
                    return null;
                }

                var baseUrl = RestHelper.GetBaseUrl(deviceInfo.Ip, deviceInfo.ApiPort, deviceInfo.Https);
                var result = HttpClient.HttpRequestAccesser.HttpRequestNew($"{baseUrl}/api/v1/device/hw/ipaddress", "",
                    "GET", "application/json");
                if (result.code != 0)
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Caption = $"XxControllerHwController.GetHwIpAddress",
                        Content = $"{result.code}",
                        ErrLevel = ErrLevel.错误
                    });
                    return null;
                }

                return Frame.Utilities.Helper.JsonUtils.ToObject<IpAddressData>(result.data.ToString());
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "XxControllerHwController.GetHwIpAddress",
                    Content = "获取设备信息异常" + ex.Message + "\n" + ex.StackTrace,
                    ErrLevel = ErrLevel.信息
                });
                return null;
            }
        }
    }
}
