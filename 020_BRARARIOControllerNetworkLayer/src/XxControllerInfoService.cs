/*
 * Gathers controller hardware information for discovered devices on a background worker and
 * publishes it to shared singleton managers. StartService launches DoGetInfo, which queries every
 * known device once through DoOnceGetInfoOneController, removes devices whose query failed,
 * replaces the controller list and the equipment view's controller entries, and raises
 * GetEquipmentInfoSucceed. The worker then polls a concurrent queue fed by AddNewDeviceInfo,
 * registering each device it can query and raising GetControllerAddEquipmentInfoSucceed for each
 * one. Two public handlers register Mars and UServer controllers directly, giving card details to
 * the entry that matches the given name or IP. The remaining helpers select network adapters by
 * description, operational status and the equipment manager's 5GbE list.
 */
using Common.Log;
using BRARARIO.ControllerMode;
using BRARARIO.ControllerMode._5G;
using BRARARIO.ControllerMode.Enum;
using BRARARIO.ControllerMode.Equipment;
using BRARARIO.ControllerMode.Event;
using BRARARIO.ControllerMode.NetWork;
using BRARARIO.ControllerMode.XxController;
using BRARARIO.ControllerMode.XxController.UServer;
using BRARARIO.MarsProxy;
using BRARARIO.MarsProxy.Mars;
using BRARARIO.MarsProxy.Mode;
using Singleton;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading;

namespace BRARARIO.ControllerNetworkLayer
{
    // 获取Xx系列和Mars系列控制器信息服务，
    // 执行流程(异步和多线程)： 
    // 设备发现=>通过设备信息，获取控制器信息(卡数量、端口数量)
    //  -=>新创建线程继续获取MSR卡信息（设备序列号、比例版本号）
    public class XxControllerInfoService : AbstractService<XxControllerInfoService>
    {
        private static string Tag = "XxControllerInfoService";

        /// <summary>
        /// Both fields are replaced on each StartService; the worker reads its token from a
        /// captured local, so replacing the field does not affect a thread that is already running.
        /// </summary>
        private Thread _deviceInfoThread = null;
        private CancellationTokenSource _deviceInfoCancel = null;

        // 从外部传进来的新设备信息
        private ConcurrentQueue<XxDeviceInfo> _newDeviceInfos = new ConcurrentQueue<XxDeviceInfo>();

        /// <summary>
        /// ConcurrentQueue lets other threads enqueue while the worker dequeues. Entries are read
        /// only by the worker's polling loop, so a device added before or during the initial pass
        /// waits until that pass has finished.
        /// </summary>
        public void AddNewDeviceInfo(XxDeviceInfo deviceInfo)
        {
            _newDeviceInfos.Enqueue(deviceInfo);
        }

        public void StartService()
        {
            // Cancels any live worker before a new one is created. The old thread is not joined,
            // so for a short time both may run, each checking only its own token.
            StopService();

            _deviceInfoCancel = new CancellationTokenSource();
            // Copied into a local so the lambda keeps this token even after a later StartService
            // replaces the field.
            var cancel = _deviceInfoCancel.Token;
            _deviceInfoThread = new Thread(() => DoGetInfo(cancel));
            // A background thread does not keep the process alive when the foreground threads
            // exit.
            _deviceInfoThread.IsBackground = true;
            _deviceInfoThread.Start();
        }

        public void StopService()
        {
            // If the thread has already ended, neither the token nor the field is touched, and
            // StartService simply overwrites them.
            if (_deviceInfoThread != null && _deviceInfoThread.IsAlive)
            {
                // The worker stops at its next turn, never between Clear and the re-adds.
                _deviceInfoCancel.Cancel();
                // Dropping the reference makes a second StopService call do nothing, although the
                // cancelled thread may still be running until it next checks its token.
                _deviceInfoThread = null;
            }
        }

        /// <summary>
        /// Runs on the worker thread in a fixed order. It first drops unreachable devices, then
        /// rebuilds the controller list, then rebuilds the equipment view, then raises
        /// GetEquipmentInfoSucceed, and then takes newly added devices from the queue until it is
        /// stopped.
        /// </summary>
        private void DoGetInfo(CancellationToken cancel)
        {
            List<XxControllerInfo> firstControllerInfoList = null;
            List<XxDeviceInfo> toRemoveFirstDeviceInfoList = null;
            //获取连接的应用设备连接的device和controller
            DoOnceGetInfoOneController(out firstControllerInfoList, out toRemoveFirstDeviceInfoList);

            // 移除不存在的控制器
            foreach (var deviceInfo in toRemoveFirstDeviceInfoList)
            {
                // Devices are removed by Ip, so they are skipped on later passes that iterate
                // DeviceInfoList.
                NormalSingleton<XxDeviceInfoManagerService>.Instance.RemoveDeviceInfo(deviceInfo.Ip);
            }

            // Clearing before re-adding makes the manager hold only controllers that answered in
            // this pass. A device whose query failed has already been removed above and gets no
            // entry.
            NormalSingleton<XxControllerInfoManagerService>.Instance.Clear();

            foreach (var controllerInfo in firstControllerInfoList)
            {
                NormalSingleton<XxControllerInfoManagerService>.Instance.AddControllerInfo(controllerInfo);
            }

            // Cleared before the loop below so earlier passes leave no stale controller entries in
            // the equipment view.
            NormalSingleton<EquipmentManagerService>.Instance.ClearControllerReceiverCard();

            // 根据连接方式，将掐像提供的控制器信息分类添加
            foreach (var controllerInfo in firstControllerInfoList)
            {
                // A controller whose mode is neither Mx nor Cx stays in the controller manager but
                // is not added to the equipment view.
                if (controllerInfo.ConnectionMode == EquipmentConnectionMode.Mx)
                {
                    // 添加直连方式的控制器（此方法会过滤重复数据）
                    NormalSingleton<EquipmentManagerService>.Instance.AddMxController(controllerInfo);
                }
                else if (controllerInfo.ConnectionMode == EquipmentConnectionMode.Cx)
                {
                    // 添加级联方式的控制器（此方法会过滤重复数据）
                    NormalSingleton<EquipmentManagerService>.Instance.AddCxController(controllerInfo);
                }
            }

            // 处理发送到主程后，主程进行数据处理，完成后提供给此界面数据然后控制显示内容
            CustomEvent customEvent = new CustomEvent();
            customEvent.EventType = CustomEventEnum.GetEquipmentInfoSucceed; // 获取到设备信息
            // Raised once after the initial pass, even when no controller was found.
            NormalSingleton<CustomEventCenter>.Instance.TriggerEvent(customEvent);

            // The token is checked only here, so a stop takes effect after the current device has
            // been handled or after the current 500 ms sleep ends.
            while (!cancel.IsCancellationRequested)
            {
                // 从队列中取出新添加设备
                XxDeviceInfo newDeviceInfo;
                // TryDequeue fails only when the queue is empty; the worker then waits for devices
                // that AddNewDeviceInfo queues later, until it is stopped.
                bool isSucceed = _newDeviceInfos.TryDequeue(out newDeviceInfo);
                if (!isSucceed)
                {

                    // 没有新增加的设备信息
                    Thread.Sleep(500);
                    continue;
                }

                XxControllerInfo controllerInfo;
                // When the query fails, the device is dropped: it is not re-queued, not removed
                // from the device manager, and no event is raised.
                bool isSucceed1 = NormalSingleton<XxControllerInfoManagerService>.Instance.GetXxControllerHwInfo(newDeviceInfo, out controllerInfo, true);
                if (!isSucceed1)
                {
                    continue;
                }

                // 将新添加控制器数据添加到列表中
                NormalSingleton<XxControllerInfoManagerService>.Instance.AddControllerInfo(controllerInfo);

                // 根据连接方式，将掐像提供的控制器信息分类添加
                if (controllerInfo.ConnectionMode == EquipmentConnectionMode.Mx)
                {
                    // 添加直连方式的控制器（此方法会过滤重复数据）
                    NormalSingleton<EquipmentManagerService>.Instance.AddMxController(controllerInfo);
                }
                else if (controllerInfo.ConnectionMode == EquipmentConnectionMode.Cx)
                {
                    // 添加级联方式的控制器（此方法会过滤重复数据）
                    NormalSingleton<EquipmentManagerService>.Instance.AddCxController(controllerInfo);
                }

                // 处理发送到主程后，主程进行数据处理，完成后提供给此界面数据然后控制显示内容
                CustomEvent ncustomEvent = new CustomEvent();
                ncustomEvent.EventType = CustomEventEnum.GetControllerAddEquipmentInfoSucceed; // 获取到设备信息
                NormalSingleton<CustomEventCenter>.Instance.TriggerEvent(ncustomEvent);

                // Short pause between successive new devices, so a burst of additions raises
                // events at most about every 50 ms plus the query time.
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// 设置所有SMX(Mx)模式的控制器（如果有的话）柜体启动标记
        /// </summary>
        private void UpdateMxControllerCabinetState()
        {
            // Only devices whose controller is known and in Mx mode get the Start cabinet state.
            // The post's result is tested, but the empty branch means a failure for one device
            // does not stop the others.
            foreach (var deviceInfoItem in NormalSingleton<XxDeviceInfoManagerService>.Instance.DeviceInfoList)
            {
                XxControllerInfo controllerInfo = NormalSingleton<XxControllerInfoManagerService>.Instance.GetControllerInfo(deviceInfoItem.Ip);
                if (controllerInfo == null || controllerInfo.ConnectionMode != EquipmentConnectionMode.Mx)
                {
                    continue;
                }

                // 设置所有SMX(Mx)模式的控制器（如果有的话）柜体启动标记
                if (!NormalSingleton<XxControllerCabinetController>.Instance.MxPostCabinetStateOp(deviceInfoItem.Ip,
                    XxControllerCabinetController.XxCardsCabinetState.Start))
                {
                }
            }
        }

        //轮询找寻设备
        private void DoOnceGetInfo(out List<XxControllerInfo> controllerInfoList, out List<XxDeviceInfo> toRemoveDeviceInfoList)
        {
            // Every device is queried with true as the last argument. Each device ends up in
            // exactly one of the two lists, depending on whether the query succeeded.
            toRemoveDeviceInfoList = new List<XxDeviceInfo>();
            controllerInfoList = new List<XxControllerInfo>();

            foreach (var deviceInfo in NormalSingleton<XxDeviceInfoManagerService>.Instance.DeviceInfoList)
            {
                XxControllerInfo controllerInfo;
                // 获取单个控制器信息
                bool isSucceed = NormalSingleton<XxControllerInfoManagerService>.Instance.GetXxControllerHwInfo(deviceInfo, out controllerInfo, true);
                if (!isSucceed)
                {
                    toRemoveDeviceInfoList.Add(deviceInfo);
                    continue;
                }

                // 将控制器数据添加到列表中
                controllerInfoList.Add(controllerInfo);
            }
        }

        //查找应用选中设备
        private void DoOnceGetInfoOneController(out List<XxControllerInfo> controllerInfoList, out List<XxDeviceInfo> toRemoveDeviceInfoList)
        {
            controllerInfoList = new List<XxControllerInfo>();
            toRemoveDeviceInfoList = new List<XxDeviceInfo>();

            // With no devices the log hints at a firewall block, and both output lists stay empty.
            if (NormalSingleton<XxDeviceInfoManagerService>.Instance.DeviceInfoList.Count == 0)
            {
                //3没有发现-1xserver服务-程序没有通过防火墙
                LogHelper.WriteLog(new MsgInfo { ErrLevel = ErrLevel.Debug, Caption = "设备发现", Content = "未发现xserver服务对应设备，请检查是否被防火墙拦截！=>可以尝试允许应用【【程序通过防火墙】】 或者 【【关闭防火墙】】！" });
            }

            LogHelper.WriteLog(new MsgInfo
            {
                Caption = "设备发现",
                Content = $"设备数量-{NormalSingleton<XxDeviceInfoManagerService>.Instance.DeviceInfoList.Count}," +
                $"当前连接设备-{NormalSingleton<SelectedEquipmentManager>.Instance.ConnectionDevice}" +
                $"-上次选中设备-{NormalSingleton<SelectedEquipmentManager>.Instance.LastSelectConnectionDevice}",
                ErrLevel = ErrLevel.Debug
            });

            // 此过程只是监测控制器状态
            foreach (var deviceInfo in NormalSingleton<XxDeviceInfoManagerService>.Instance.DeviceInfoList)
            {
                XxControllerInfo controllerInfo = null;
                // When no device is selected yet, the last selection is restored. If there is
                // none, the device being visited becomes selected. Example: devices A then B with
                // no current or last selection; A becomes selected on the first iteration, so A is
                // queried with true and B with false. If the last selection was B, A is queried
                // with false.
                if (string.IsNullOrEmpty(NormalSingleton<SelectedEquipmentManager>.Instance.ConnectionDevice))
                {
                    NormalSingleton<SelectedEquipmentManager>.Instance.ConnectionDevice =
                        string.IsNullOrEmpty(NormalSingleton<SelectedEquipmentManager>.Instance.LastSelectConnectionDevice) ? deviceInfo.Ip
                        : NormalSingleton<SelectedEquipmentManager>.Instance.LastSelectConnectionDevice;
                }
                // String.Equals here is ordinal and case-sensitive, so the IP text must match
                // exactly.
                if (NormalSingleton<SelectedEquipmentManager>.Instance.ConnectionDevice.Equals(deviceInfo.Ip))
                {
                    // 获取单个控制器信息
                    // 将控制器数据添加到列表中
                    if (NormalSingleton<XxControllerInfoManagerService>.Instance.GetXxControllerHwInfo(deviceInfo, out controllerInfo, true))
                    {
                        controllerInfoList.Add(controllerInfo);
                    }
                    else
                    {
                        toRemoveDeviceInfoList.Add(deviceInfo);
                    }
                    // Skips the general query below, so the selected device is queried only once.
                    continue;
                }

                // 获取单个控制器信息
                if (NormalSingleton<XxControllerInfoManagerService>.Instance.GetXxControllerHwInfo(deviceInfo, out controllerInfo, false))
                {
                    controllerInfoList.Add(controllerInfo);
                }
                else
                {
                    toRemoveDeviceInfoList.Add(deviceInfo);
                }
            }
        }

        /// <summary>
        /// Keeps an adapter only when the equipment manager has no 5GbE entry under its name. Order
        /// is preserved, and an empty input gives an empty list.
        /// </summary>
        private List<NormalAdapterInfo> FilterDirectionConnectionAdapters(List<NormalAdapterInfo> adapterInfoList)
        {
            List<NormalAdapterInfo> filterAdapterInfoList = new List<NormalAdapterInfo>();
            foreach (var adapterInfo in adapterInfoList)
            {
                NormalAdapterInfo fiveGbEAdapter = NormalSingleton<EquipmentManagerService>.Instance.GetFiveGbEAdapterInfo(adapterInfo.AdapterName);
                if (fiveGbEAdapter == null)
                {
                    filterAdapterInfoList.Add(adapterInfo);
                }
            }
            return filterAdapterInfoList;
        }

        /// <summary>
        /// Returns true at the first adapter that has a matching interface that is not Up. Adapters
        /// with no matching interface are ignored, so an empty list, or one with no matches, gives
        /// false.
        /// </summary>
        private bool IfExistUnAvailableAdapters(List<NormalAdapterInfo> adapterInfoList)
        {
            foreach (var adapterInfo in adapterInfoList)
            {
                NetworkInterface networkInterface = NetWorkOperUtils.GetNetWorkInterface(adapterInfo.AdapterName);
                if (networkInterface == null)
                {
                    continue;
                }
                // 已启用
                if (networkInterface.OperationalStatus != OperationalStatus.Up)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps adapters that both resolve to an interface and are Up, in input order. This is the
        /// complement of the adapters that make IfExistUnAvailableAdapters return true.
        /// </summary>
        private List<NormalAdapterInfo> FilterUnAvailableAdapters(List<NormalAdapterInfo> adapterInfoList)
        {
            List<NormalAdapterInfo> filterAdapterInfoList = new List<NormalAdapterInfo>();
            foreach (var adapterInfo in adapterInfoList)
            {
                NetworkInterface networkInterface = NetWorkOperUtils.GetNetWorkInterface(adapterInfo.AdapterName);
                if (networkInterface == null)
                {
                    continue;
                }
                // 已启用
                if (networkInterface.OperationalStatus != OperationalStatus.Up)
                {
                    continue;
                }
                filterAdapterInfoList.Add(adapterInfo);
            }
            return filterAdapterInfoList;
        }

        /// <summary>
        /// Reads a fresh snapshot of the OS interfaces on each call. The availability flag is
        /// captured at that moment and is not updated later.
        /// </summary>
        private List<NormalAdapterInfo> GetAllAdapterInfo()
        {
            List<NormalAdapterInfo> tempAdapterInfoList = new List<NormalAdapterInfo>();
            NetworkInterface[] networkInterfaceList = NetworkInterface.GetAllNetworkInterfaces();
            foreach (var networkInterfaceItem in networkInterfaceList)
            {
                if (!CheckAdapterDescription(networkInterfaceItem.Description))
                {
                    continue;
                }
                var name = networkInterfaceItem.Name;
                var description = networkInterfaceItem.Description;
                var isAvailable = networkInterfaceItem.OperationalStatus == OperationalStatus.Up;
                NormalAdapterInfo normalAdapterInfo = new NormalAdapterInfo(name, description, isAvailable);
                tempAdapterInfoList.Add(normalAdapterInfo);
            }
            return tempAdapterInfoList;
        }

        private static bool CheckAdapterDescription(string description)
        {
            if (description == null)
            {
                return false;
            }
            // Contains is ordinal and case-sensitive. A description containing "Virtual Adapter"
            // is excluded, but one containing "virtual adapter" in lower case is kept. A null
            // description is rejected by the check above.
            if (description.Contains("Virtual Adapter") || description.Contains("Wireless") || description.Contains("Loopback"))
            {
                return false;
            }
            return true;
        }

        public void ComplateConnectAllControllerEventHandler(List<Equipment> equipments, string deviceName, bool isLctImage = false)
        {
            // The proxy flag is set for the whole loop and cleared afterwards. The 5 ms sleep
            // happens after it is set and before any controller is added.
            LCTMarsServerProxy.Instance.IsEquipsForeach = true;
            Thread.Sleep(5);
            foreach (var item in equipments)
            {
                // Only the equipment whose PortName exactly matches deviceName gets full card
                // details, honouring isLctImage. Every other entry is added without cards.
                if (item.PortName.Equals(deviceName))
                {
                    // 添加MARS连接方式的控制器卡信息
                    NormalSingleton<EquipmentManagerService>.Instance.AddMarsController(NormalSingleton<XxControllerInfoManagerService>.Instance.GetMarsControllerHwInfo(item, isLctImage));
                }
                else
                {
                    // 添加MARS连接方式的控制器卡信息
                    NormalSingleton<EquipmentManagerService>.Instance.AddMarsController(NormalSingleton<XxControllerInfoManagerService>.Instance.GetMarsControllerHwInfoNoCards(item));

                }
            }
            LCTMarsServerProxy.Instance.IsEquipsForeach = false;
        }

        public void ComplateConnectAllUServerController(List<ControllerUServer> equipments, string ip)
        {

            // A null list returns with nothing added, and an empty list likewise adds nothing.
            if (equipments == null)
            {
                return;
            }
            foreach (var item in equipments)
            {
                // The entry whose ip matches is resolved to card details and registered in both
                // the equipment view and the controller manager. If several entries match, each
                // one is handled this way. Non-matching entries reach only the equipment view as
                // UServer controllers.
                if (item.ip.Equals(ip))
                {
                    XxControllerInfo xxControllerInfo = NormalSingleton<UServerService>.Instance.GetControllerCards(item);
                    //添加直连方式的控制器（此方法会过滤重复数据）
                    NormalSingleton<EquipmentManagerService>.Instance.AddMxController(xxControllerInfo);
                    NormalSingleton<XxControllerInfoManagerService>.Instance.AddControllerInfo(xxControllerInfo);
                }
                else
                {
                    NormalSingleton<EquipmentManagerService>.Instance.AddUServerController(item);
                }
            }
        }
    }
}
