/*
 * Holds relative request paths for the controller's HTTP API. No path includes a host, so callers
 * must put a base address in front of them. Most paths sit under /api/v1/device, with a parallel
 * /api/v1/screen group for medium-size screens. Some paths carry literal brace tokens, such as
 * {op} in MxSuCabinetStateOp, that must be replaced by text substitution before sending.
 * MxSuCabineRefreshStateInfo is the same path as MxSuCabinetStateOp without its query string.
 */
namespace BRARARIO.ControllerNetworkLayer
{
    /// <summary>
    /// Only const strings live here. C# copies const values into every assembly that uses them at
    /// compile time, so after a path is edited, the dependent assemblies must be rebuilt too.
    /// </summary>
    public class UrlsConstants
    {
        /// <summary>
        /// 控制器信息
        /// </summary>
        public const string Cabinet = "/api/v1/device/cabinet";

        /// <summary>
        /// 控制器基础信息
        /// </summary>
        public const string CabinetBaseinfo = "/api/v1/device/cabinet/baseinfo";

        /// <summary>
        /// A plain cabinet sub-path with no query string; any card selection has to travel in the
        /// request itself.
        /// </summary>
        public const string MxSuPutCabinetRvCardBin = "/api/v1/device/cabinet/rvcardbin";

        /// <summary>
        /// Solid and reboot are sibling sub-paths of Cabinet and need no substitution.
        /// </summary>
        public const string CabinetSolid = "/api/v1/device/cabinet/solid";
        public const string CabinetReboot = "/api/v1/device/cabinet/reboot";

        /// <summary>
        /// Contains three literal tokens, {id}, {moduleID} and {token}. Because this is a const and
        /// not an interpolated string, the braces stay in the text until a caller replaces them.
        /// For example, replacing {id} with 5 and {moduleID} with 2 yields
        /// rvupdate?id=5&amp;moduleID=2&amp;token=... Any token left unreplaced is sent with its
        /// braces intact.
        /// </summary>
        public const string CabinetRxUpdate
            = "/api/v1/device/cabinet/rvupdate?id={id}&moduleID={moduleID}&token={token}";

        /// <summary>
        /// Another cabinet sub-path with no placeholders.
        /// </summary>
        public const string CabinetPreStoreImage
            = "/api/v1/device/cabinet/prestoreimage";

        /// <summary>
        /// Hw is the prefix shared by HwLock and HwIpAddress, so renaming its segment means editing
        /// those paths as well.
        /// </summary>
        public const string Hw = "/api/v1/device/hw";
        public const string HwCard = "/api/v1/device/outputcard/info";
        /// <summary>
        /// The only path here without the v1 segment; it sits directly under /api.
        /// </summary>
        public const string ProtocolVer = "/api/protocol/version";

        /// <summary>
        /// Lock state path under Hw; it has no query part, so any lock parameters must go elsewhere
        /// in the request.
        /// </summary>
        public const string HwLock = "/api/v1/device/hw/lock";

        /// <summary>
        /// 获取IP地址
        /// </summary>
        public const string HwIpAddress = "/api/v1/device/hw/ipaddress";

        /// <summary>
        /// RV自检读
        /// </summary>
        public const string SelfTestReadV0 = "/api/v1/device/selftest/read";

        /// <summary>
        /// 自检发送
        /// </summary>
        public const string SelfTestSendV0 = "/api/v1/device/selftest/send";

        /// <summary>
        ///自检固读数据库
        /// </summary>
        public const string SelfTestReadV1 = "/api/v1/device/tool/read/rvcard/data";

        /// <summary>
        /// 自检写回数据库
        /// </summary>
        public const string SelfTestWriteV1 = "/api/v1/device/tool/write/rvcard/data";

        /// <summary>
        /// 控制器刷新状态
        /// </summary>
        public const string MxSuCabinetStateOp = "/api/v1/device/cabinet/state?op={op}";

#region 启停动态校正
        /// <summary>
        /// ABL开关
        /// </summary>
        public const string ABLEnable = "/api/v1/device/processing/imagequality/abl/enable";
        
        /// <summary>
        /// Itmo开关接口
        /// </summary>
        public const string ItmoEnable = "/api/v1/device/processing/imagequality/itmo/enable";

        /// <summary>
        /// EDE开关
        /// </summary>
        public const string EDEEnable = "/api/v1/device/processing/imagequality/ede/enable";
        
        /// <summary>
        /// EDE增益
        /// </summary>
        public const string EDEGain = "/api/v1/device/processing/imagequality/ede/gain";

        /// <summary>
        /// ABL亮度系数接口
        /// </summary>
        public const string ABLCoef = "/api/v1/device/processing/imagequality/abl/coefficient";

        /// <summary>
        /// 亮度测量接口
        /// </summary>
        public const string ABLMeasure = "/api/v1/device/processing/imagequality/abl/measurement";

        /// <summary>
        /// 设置同步值
        /// </summary>
        public const string SetFrame = "/api/v1/device/correctionop/cabinets/testvsyncvalue";

        /// <summary>
        /// Gamma灰度调整开关
        /// </summary>
        public const string Gamma = "/api/v1/device/cabinet/gamma";
        #endregion

        #region 中型屏启停动态校正
        /// <summary>
        /// 动态ABL开关
        /// </summary>
        public const string ScreenABLEnable = "/api/v1/screen/processing/imagequality/abl/enable";

        /// <summary>
        /// 动态Itmo开关接口
        /// </summary>
        public const string ScreenItmoEnable = "/api/v1/screen/processing/imagequality/itmo/enable";

        /// <summary>
        /// 动态EDE开关
        /// </summary>
        public const string ScreenEDEEnable = "/api/v1/screen/processing/imagequality/ede/enable";

        /// <summary>
        /// 动态EDE增益
        /// </summary>
        public const string ScreenEDEGain = "/api/v1/screen/processing/imagequality/ede/gain";

        /// <summary>
        /// 动态ABL亮度系数接口
        /// </summary>
        public const string ScreenABLCoef = "/api/v1/screen/processing/imagequality/abl/coefficient";

        /// <summary>
        /// 动态亮度测量接口
        /// </summary>
        public const string ScreenABLMeasure = "/api/v1/screen/processing/imagequality/abl/measurement";
        #endregion
        /// <summary>
        /// 打开绘制坏点模式
        /// </summary>
        public const string ControlHitScreenEnable = "/api/v1/device/hwscreen/correction";

        /// <summary>
        /// 设置背景图
        /// </summary>
        public const string SetBackGround = "/api/v1/device/hwscreen/backgroundchanged";

        /// <summary>
        /// 绘制坏点
        /// </summary>
        public const string Drawregion  = "/api/v1/device/hwscreen/correction/drawregion";

        /// <summary>
        /// 绘制坏点
        /// </summary>
        public const string DrawMutiRegion = "/api/v1/device/hwscreen/correction/drawmultiregion";

        /// <summary>
        /// 中小屏设置坏点
        /// </summary>
        public const string DrawMutiRegionScreen = "/api/v1/screen/hwscreen/correction/drawmultiregion";

        /// <summary>
        /// 清空坏点
        /// </summary>
        public const string Clear = "/api/v1/device/hwscreen/clear";
        /// <summary>
        /// 获取显示参数
        /// </summary>
        public const string DisplayParams = "/api/v1/device/cabinet/displayparams";
        /// <summary>
        /// 设置出卡
        /// </summary>
        public const string ScreenOutput = "/api/v1/screen/output";
        /// <summary>
        /// 设置cinemaTest
        /// </summary>
        public const string CinemaTest = "/api/v1/device/screen/controller/pattern/cinema/test";
        /// <summary>
        /// 控制器自动刷新状态
        /// </summary>
        public const string MxSuCabineAutoRefreshStateOp = "/api/v1/device/auto/enable";

        /// <summary>
        /// 控制器基本信息
        /// </summary>
        public const string MxSuCabineRefreshStateInfo = "/api/v1/device/cabinet/state";
    }
}
