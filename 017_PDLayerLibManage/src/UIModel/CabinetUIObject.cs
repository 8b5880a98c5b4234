/*
 * Carries the state passed between cabinet screens: the receiver card being worked on, the
 * requested action, the selected file name, how the operation was reached, whether the card was
 * read from hardware, and a callback that receives the updated card.
 */
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ScanBoard;
using PDLayer.LibManage.Provider;
using System;

namespace PDLayer.LibManage.UIModel
{
    public class CabinetUIObject
    {
        /// <summary>
        /// 机柜信息
        /// 扫描卡ICS参数配置界面、序列号写入界面、基础参数调整界面都用到了这个类型属性
        /// </summary>
        public ReceiverCard CabinetInfo { get; set; }

        /// <summary>
        /// ActionPathEnum starts as Unknown until a screen sets it.
        /// </summary>
        public ActionEnum ActionInt { get; set; }
        public string SelectFileName { get; set; }

        /// <summary>
        /// 操作状态追踪
        /// </summary>
        public ActionPath ActionPathEnum { get; set; } = ActionPath.Unknown;

        /// <summary>
        /// 是否是通过读卡，然后保存到机柜库的
        /// </summary>
        public bool IsReadParamFromScan { get; set; } = false;


        /// <summary>
        /// Add By Excel 用于写完ICS后返回新增扫描卡的回调方法
        /// </summary>
        public Action<ReceiverCard> CabinetUpdateCallback { set; get; }
    }
}
