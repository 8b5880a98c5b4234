/*
 * Keeps the devices found by the network scan in a concurrent table keyed by IP address. A new IP
 * is accepted only after its hardware info is read, which sets its connection mode and model id;
 * the device is then stored and handed to XxControllerInfoService. Known IPs are ignored, so later
 * broadcasts never update a stored record.
 */
using System;
using System.Collections.Generic;
using Singleton;
using System.Collections.Concurrent;
using BRARARIO.ControllerMode;
using BRARARIO.ControllerMode.XxController;
using Common.Log;
using Nova.SampleFrameWork.Log;
using Frame.Utilities.Helper;

namespace BRARARIO.ControllerNetworkLayer
{
    public class XxDeviceInfoManagerService : AbstractService<XxDeviceInfoManagerService>
    {
        static string Tag = "XxDeviceInfoManagerService";

        /// <summary>
        /// Keyed by device IP. Since the scan stamps the sender's address onto each record, there
        /// is one entry per sending host.
        /// </summary>
        private ConcurrentDictionary<string/*设备ip*/, XxDeviceInfo> _deviceInfoTable = new ConcurrentDictionary<string, XxDeviceInfo>();
        /// <summary>
        /// 设备信息列表
        /// </summary>
        public List<XxDeviceInfo> DeviceInfoList
        {
            get
            {
                // Returns a fresh list on each call, so callers can change the list without
                // affecting the table. The records in it are the same objects held in the table.
                var alist = new List<XxDeviceInfo>();
                foreach (var item in _deviceInfoTable.Values)
                {
                    alist.Add(item);
                }
                return alist;
            }
        }

        public void RemoveDeviceInfo(string ip)
        {
            XxDeviceInfo info;
            // Removing an unknown IP does nothing.
            _deviceInfoTable.TryRemove(ip, out info);
        }

        /// <summary>
        /// 添加设备信息
        /// </summary>
        /// <param name="deviceInfo"></param>
        public void AddDeviceInfo(XxDeviceInfo deviceInfo)
        {
            //已存在
            if (_deviceInfoTable.ContainsKey(deviceInfo.Ip))
            {
            }
            else
            {
                // The hardware query runs before insertion. If it returns null, the device is not
                // stored, and the same IP is tried again on its next broadcast.
                var hwInfo = NormalSingleton<XxControllerHwController>.Instance.GetHw(deviceInfo);

                if (hwInfo == null)
                {
                    DefaultLogger.Instance.Log(Tag, "GetHw failed");
                }
                else
                {
                    // Only type g3.5, in any letter case, counts as MX. Every other type is
                    // treated as CX, which is what makes the read methods add the CX address
                    // offset.
                    if (hwInfo.Type.ToLower().Equals("g3.5"))
                    {
                        deviceInfo.ConnectionMode = EquipmentConnectionMode.MX;
                        DefaultLogger.Instance.Log(Tag, $"设备属于mx类型，T={hwInfo.Type}，ypemodelId{hwInfo.ModelID}");
                    }
                    else
                    {
                        deviceInfo.ConnectionMode = EquipmentConnectionMode.CX;
                        DefaultLogger.Instance.Log(Tag, $"设备属于cx类型，T={hwInfo.Type}，ypemodelId{hwInfo.ModelID}");
                    }
                    deviceInfo.ModelId = hwInfo.ModelID;

                    _deviceInfoTable[deviceInfo.Ip] = deviceInfo;

                    DefaultLogger.Instance.Log(Tag, "发现新设备" + deviceInfo.ToString());

                    NormalSingleton<XxControllerInfoService>.Instance.AddNewDeviceInfo(deviceInfo);
                }
            }
        }

        public XxDeviceInfo GetDeviceInfo(string ip)
        {
            if (_deviceInfoTable.ContainsKey(ip))
            {
                return _deviceInfoTable[ip];
            }

            return null;
        }

        /// <summary>
        /// Entries are added one at a time in array order, each through the same existence check.
        /// </summary>
        public void AddDeviceInfos(XxDeviceInfo[] deviceInfoArr)
        {
            if (deviceInfoArr == null || deviceInfoArr.Length == 0)
            {
                return;
            }

            foreach (var item in deviceInfoArr)
            {
                AddDeviceInfo(item);
            }
        }
    }
}
