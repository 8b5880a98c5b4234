/*
 * Wraps UServerAPI calls for controllers reached through the u-server, each addressed by its IP.
 * GetControllerList stores the discovered controllers in ControllerUServers. Every IP-based method
 * after it finds its target by scanning that list with FirstOrDefault, so discovery has to run
 * first: while the list is still null, FirstOrDefault throws ArgumentNullException. An IP missing
 * from the list resolves to null, and that null is handed to UServerAPI as the device. SetFrame
 * and DynamicBoosterUserver take their IP from the first selected equipment entry instead of a
 * parameter.
 */
using Singleton;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BRARARIO.ControllerMode;
using BRARARIO.ControllerMode.Equipment;
using BRARARIO.ControllerMode.XxController;
using BRARARIO.ControllerMode.XxController.UServer;
using BRARARIO.ControllerNetworkLayer.UServer;

namespace BRARARIO.ControllerNetworkLayer
{
    public class UServerService : AbstractService<UServerService>
    {
        /// <summary>
        /// 获取控制器列表
        /// </summary>
        public List<ControllerUServer> ControllerUServers { get; set; }

        /// <summary>
        /// u-server自动发现接口
        /// </summary>
        public List<ControllerUServer> GetControllerList()
        {
            // Replaces the cached list on every call instead of merging it, so a controller
            // missing from a later discovery is no longer found by the IP lookups below.
            ControllerUServers = NormalSingleton<UServerAPI>.Instance.GetControllerList();
            return ControllerUServers;
        }

        /// <summary>
        /// 节点卡信息
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public XxControllerInfo GetControllerCards(ControllerUServer device)
        {
            XxControllerInfo XxControllerInfo = new XxControllerInfo();
            ControllerDetailInfo  controllerInfo = NormalSingleton<UServerAPI>.Instance.GetDetail(device);
            // A failed detail lookup ends the method with null before any card query is sent, so
            // callers must check the result for null.
            if (null == controllerInfo) return null;
            // The IP and model name from the discovery entry overwrite whatever the detail
            // response held, so the result carries the address the controller was discovered
            // under.
            controllerInfo.IpAddress = device.ip;
            controllerInfo.Name = device.modelName;
            XxControllerInfo.ControllerInfo = controllerInfo;
            // The result is marked as TCP/IP, gets a new LockState and has IsUserver set to true;
            // the same IP is also copied into IpAddressData.
            XxControllerInfo.ConnectionMode = EquipmentConnectionMode.TcpIp ;
            XxControllerInfo.LockState = new LockState();
            XxControllerInfo.IsUserver = true;
            XxControllerInfo.IpAddressData = new IpAddressData() { Address = device.ip};

            // GetCards gets the already filled object, and that same instance is returned
            // afterwards, so any card data GetCards records must be stored on it.
            NormalSingleton<UServerAPI>.Instance.GetCards(device,XxControllerInfo);
            return XxControllerInfo;
        }

        #region 更新bin

        /// <summary>
        /// MxPUT更新bin
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="idList"></param>
        /// <param name="bin">Base64后的数据</param>
        /// <param name="isRefreshCard"></param>
        /// <returns></returns>
        public bool MxPutBinAsyncUServer(string ip, List<ulong> idList, string bin, bool isRefreshCard = true)
        {
            bool res = false;
            // Runs the upload on the thread pool and blocks the caller with Task.WaitAll until it
            // ends, so the call is synchronous. res is written inside the lambda and read only
            // after the wait. An exception from the upload reaches the caller wrapped in an
            // AggregateException.
            Task.WaitAll(Task.Run(() =>
            {
                res = NormalSingleton<UServerAPI>.Instance.MxPutBinAsyncUServer(ControllerUServers.FirstOrDefault(r => r.ip.Equals( ip)), idList, bin, isRefreshCard);
            }));
            return res;
        }

        #endregion


        #region GetData+自检固读数据库

        /// <summary>
        /// 数据库的原始数据
        /// </summary>
        /// <param name="requestV1"></param>
        /// <returns></returns>
        public string GetData(string ip, SelfTestReadUServer requestV1,int? clientTimeout = null)
        {
            // Returns the raw database text exactly as GetDataUserver gives it, without parsing.
            return NormalSingleton<UServerAPI>.Instance
                .GetDataUserver(ControllerUServers.FirstOrDefault(r => r.ip.Equals(ip)), requestV1);
        }

        /// <summary>
        /// 自检写回数据库接口
        /// </summary>
        /// <param name="requestV1"></param>
        /// <returns></returns>
        public bool WriteData(string ip, SelfTestWriteUServer requestV1, int? clientTimeout = null)
        {
            return NormalSingleton<UServerAPI>.Instance
                .WriteDataUserver(ControllerUServers.FirstOrDefault(r => r.ip.Equals(ip)), requestV1, 30000);
        }

        #endregion

        #region U-Server接口

        #region 纯色图

        /// <summary>
        /// 纯色图
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="idList"></param>
        /// <returns></returns>
        public bool PutSolid(string ip, List<ulong> idList)
        {
            // The id list is passed through unchanged; an empty list is not rejected here.
            return NormalSingleton<UServerAPI>.Instance.MxPutSolidUServer(ControllerUServers.FirstOrDefault(r => r.ip.Equals(ip)), idList);
        }

        #endregion 

        #region 重启
        /// <summary>
        /// 重启
        /// </summary>
        public bool PutReboot(string ip, List<ulong> idList)
        {
            // Same lookup-and-forward pattern as PutSolid, with the restart call in its place.
            return NormalSingleton<UServerAPI>.Instance.MxPutRestartUServer(ControllerUServers.FirstOrDefault(r => r.ip.Equals(ip)), idList);
        }
        #endregion

        #region 接收卡升级
        /// <summary>
        /// 接收卡升级
        /// </summary>
        /// <param name="idList"></param>
        /// <param name="moduleID"></param>
        /// <param name="fileBytes"></param>
        /// <returns></returns>
        public bool PutReceiverCardUpdate(string ip, List<ulong> idList, ushort moduleID, byte[] fileBytes)
        {
            // The firmware is passed as raw bytes, unlike the Base64 string that
            // MxPutBinAsyncUServer takes.
            return NormalSingleton<UServerAPI>
                .Instance.PutReceiverCardUpdateUserver(ControllerUServers.FirstOrDefault(r => r.ip.Equals(ip)), idList, moduleID, fileBytes);
        }


        #endregion

        #region 控制器刷新状态
        /// <summary>
        /// PUT刷新
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public bool MxPostCabinetStateOp(string ip)
        {
            // Unlike the card operations above, this takes no id list; only the resolved device is
            // passed.
            return NormalSingleton<UServerAPI>.Instance.MxPUTRefreshUserver(ControllerUServers.FirstOrDefault(r => r.ip.Equals(ip)));
        }

        #endregion

        #region 动态校正

        #region 同步值
        public bool  SetFrame(float value)
        {
            // An empty selection returns false without contacting any controller. Otherwise only
            // the first selected entry is used, however many are selected.
            if (NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList.Count == 0)
            {
                return false;
            }
            return NormalSingleton<UServerAPI>.Instance.MxPUTSetFrame(ControllerUServers.FirstOrDefault(r => r.ip.Equals(NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList[0].IpAddress)), value);
        }
        #endregion 

        #region 开启动态booster接口
        /// <summary>
        /// 开启动态booster接口
        /// </summary>
        /// <param name="enable"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public bool DynamicBoosterUserver(bool enable,int val)
        {
            // Same guard as SetFrame: with nothing selected, the method returns false and no
            // request is made.
            if (NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList.Count == 0)
            {
                return false;
            }
            // enable and val are forwarded as given; no range check on val happens here.
            return NormalSingleton<UServerAPI>.Instance.DynamicBoosterUserver(ControllerUServers.FirstOrDefault(r => r.ip.Equals(NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList[0].IpAddress)), enable, val);
        }

        #endregion
        #endregion


        #endregion
    }
}
