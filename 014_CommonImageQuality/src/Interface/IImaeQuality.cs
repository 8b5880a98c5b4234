using Common.ImageQuality.Enum;
using System;

namespace Common.ImageQuality.Interface
{
    /// <summary>
    /// Host side of a collection run; the delegate properties are callbacks the caller assigns
    /// before collection starts.
    /// </summary>
    public interface IImaeQuality
    {
        /// <summary>
        /// 采集是否已经进行
        /// </summary>
        bool IsCollect { get; set; }

        /// <summary>
        /// Receives each change of collection action, such as pause or stop.
        /// </summary>
        Action<CollectStatus> CollectStatus_Action { get; set; }
        /// <summary>
        /// 采集
        /// </summary>
        Func<float, bool> CollectHz { get; set; }
        /// <summary>
        /// Each Func returns true on success; SetModeData takes the mode data as a string.
        /// </summary>
        Func<float, bool> SetHz { get; set; }
        Func<string, bool> SetModeData { get; set; }
        /// <summary>
        /// 重置模式数据
        /// </summary>
        Action ResetModeConfig { get; set; }
        /// <summary>
        /// 采集数据
        /// </summary>
        Action<int, object> CollectResultAction { get; set; }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        bool Init();

        /// <summary>
        /// 保存数据
        /// </summary>
        bool SaveData();

        /// <summary>
        /// Start and stop of collection, with no result returned.
        /// </summary>
        void StartCollectFun();
        void StopCollectFun();
    }
}
