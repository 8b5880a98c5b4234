/*
 * Holds the request paths for the u-server API. DeviceList is the only absolute URL: it points at
 * a fixed local host and port and already carries a clientType query. Every other entry is a
 * relative path under /unico/v1 that needs a base address put in front of it. HwEthernet and
 * HwIpAddress hold the same path. Some names, such as Cabinet, SetFrame and Gamma, repeat names
 * from UrlsConstants but with different paths, so the class the name comes from matters.
 */
using Common.Public;

namespace BRARARIO.ControllerNetworkLayer
{
    /// <summary>
    /// The values are all consts, so changing one requires rebuilding every assembly that reads it.
    /// </summary>
    public class UrlsConstantsUSserver
    {
        /// <summary>
        /// Used as-is, with no base address added and no placeholder to fill.
        /// </summary>
        public const string DeviceList  = "http://127.0.0.1:19999/unico/v1/ucenter/device-list?clientType=10";
        /// <summary>
        /// token
        /// </summary>
        public const string Token = "/unico/v1/system/auth/login";

        #region 系统管理
        /// <summary>
        /// 控制器信息
        /// </summary>
        public const string Cabinet = "/unico/v1/cabinet/info-v2";

        /// <summary>
        /// The u-server's bin upload path; it takes no query parameters, unlike the rvupdate path
        /// in UrlsConstants.
        /// </summary>
        public const string MxSuPutCabinetRvCardBin = "/unico/v1/cabinet/bin";

        /// <summary>
        /// 控制器刷新状态
        /// </summary>
        public const string StatesProgress = "/unico/v1/cabinet/states-progress";
        #endregion

        /// <summary>
        /// 纯色测试图
        /// </summary>
        public const string CabinetSolid = "/unico/v1/cabinet/solid";

        /// <summary>
        /// 控制器重启
        /// </summary>
        public const string CabinetReboot = "/unico/v1/cabinet/reboot";

        /// <summary>
        /// 接收卡升级
        /// </summary>
        public const string CabinetRxUpdate
    = "/unico/v1/cabinet/upgrade";

        /// <summary>
        /// 获取节点详情信息
        /// </summary>
        public const string HwDetail = "/unico/v1/node/detail";

        /// <summary>
        /// 获取以太网信息
        /// </summary>
        public const string HwEthernet = "/unico/v1/node/ethernet";

        /// <summary>
        /// 获取固件版本接口
        /// </summary>
        public const string HwVersion = "/unico/v1/node/firmware/version";
        /// <summary>
        /// 获取接收卡列表信息
        /// </summary>
        public const string HwCard = "/unico/v1/node/subcards";

        /// <summary>
        /// 获取IP地址， MAC地址
        /// </summary>
        public const string HwIpAddress = "/unico/v1/node/ethernet";

        /// <summary>
        /// 自检读
        /// </summary>
        public const string SelfTestRead = "/unico/v1/cabinet/read-data-transfer";

        /// <summary>
        /// 自检写
        /// </summary>
        public const string SelfTestWrite = "/unico/v1/cabinet/write-data-transfer";

        /// <summary>
        /// 控制器刷新状态
        /// </summary>
        public const string MxSuCabinetStateOp = "/unico/v1/cabinet/refresh";

        #region 动态校正

        /// <summary>
        /// DynamicBooster开关接口
        /// </summary>
        public const string DynamicEnable = "/unico/v1/screen/dynamic-booster";

        #endregion


        #region 设置同步值   曝光参数
        /// <summary>
        /// Sync-lock lives under ledscreen rather than cabinet, so it addresses the screen and not
        /// a single cabinet.
        /// </summary>
        public const string SetFrame = "/unico/v1/ledscreen/sync-lock";

        /// <summary>
        /// Gamma also sits under the ledscreen branch.
        /// </summary>
        public const string Gamma = "/unico/v1/ledscreen/gamma";
        #endregion

 #region 坏点维修
        /// <summary>
        /// The three painter paths share the ledscreen/painter prefix: enable, background colour
        /// and region drawing.
        /// </summary>
        public const string ControlHitScreenEnable = "/unico/v1/ledscreen/painter/enable";
        public const string SetBackGround = "/unico/v1/ledscreen/painter/backgroundcolor";
        public const string DrawMutiRegion = "/unico/v1/ledscreen/painter/region";

        #endregion
    }
}
