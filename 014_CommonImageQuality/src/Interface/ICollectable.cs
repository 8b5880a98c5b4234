using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using System;

namespace Common.ImageQuality.Interface
{
    /// <summary>
    /// 采集接口
    /// </summary>
    public interface ICollectable
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="collectable">采集接口</param>
        /// <param name="pars">其它需要参数</param>
        Tuple<bool, int> InitCollect(ICollectable collectable, params object[] pars);
        /// <summary>
        /// 是否已初始化
        /// </summary>
        bool IsInit { get; set; }

        /// <summary>
        /// 采集异步方法
        /// </summary>
        void StartCollectAsync(Action<ICollectable, object, string> action, bool isAutoCollect = true, params object[] pars);
        /// <summary>
        /// 获取真实的采集状态
        /// </summary>
        CollectStateEnum CollectState { get; set; }
        /// <summary>
        /// 采集状态
        /// </summary>
        CollectStatus CollectStatus { get; set; }

        /// <summary>
        /// 采集结果
        /// </summary>
        object Result { get; set; }
        /// <summary>
        /// 信息
        /// </summary>
        string Message { get; set; }
        /// <summary>
        /// 暂停采集
        /// </summary>
        bool PauseCollect();
        /// <summary>
        /// 继续采集
        /// </summary>
        bool ContinuedCollect();
        /// <summary>
        /// 停止采集
        /// </summary>
        bool StopCollect();
        /// <summary>
        /// 采集进度
        /// </summary>
        Action<ProcessDataModel> CollectProgress { get; set; }
        /// <summary>
        /// 采集的序号
        /// </summary>
        int Index { get; set; }
        /// <summary>
        /// 采集流程层级
        /// </summary>
        ProcessType ProcessTypeEnum { get; set; }
        /// <summary>
        /// 采集类型
        /// </summary>
        CollectTypeEnum CollectTypeEnum { get; set; }
        /// <summary>
        /// 采集频率/次数
        /// </summary>
        float CollectHz { get; set; }

    }
}
