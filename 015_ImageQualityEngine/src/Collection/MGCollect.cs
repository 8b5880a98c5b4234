using System;
using System.Threading.Tasks;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Common.ImageQuality.Interface;

namespace ImageQualityEngine.Collection
{
    /// <summary>
    /// The low-gray MG item of a run. The tree says nothing of how its tables are measured, so it
    /// reports the LowGrayMGInfo it holds (given to InitCollect, e.g. an imported one) as its
    /// result, null when it was given none (the panel then keeps the saved tables); its type is
    /// what the result handlers match on.
    /// </summary>
    public class MGCollect : ICollectable
    {
        private LowGrayMGInfo _lowGrayMGInfo;

        public bool IsInit { get; set; }
        public CollectStateEnum CollectState { get; set; } = CollectStateEnum.Idle;
        public CollectStatus CollectStatus { get; set; } = CollectStatus.Stop;
        public object Result { get; set; }
        public string Message { get; set; }
        public Action<ProcessDataModel> CollectProgress { get; set; }
        public int Index { get; set; } = 7;
        public ProcessType ProcessTypeEnum { get; set; } = ProcessType.Master;
        public CollectTypeEnum CollectTypeEnum { get; set; } = CollectTypeEnum.LowGrayMG;
        public float CollectHz { get; set; }

        public Tuple<bool, int> InitCollect(ICollectable collectable, params object[] pars)
        {
            if (pars != null && pars.Length > 0 && pars[0] is LowGrayMGInfo)
            {
                _lowGrayMGInfo = (LowGrayMGInfo)pars[0];
            }
            IsInit = true;
            return new Tuple<bool, int>(true, 0);
        }

        public void StartCollectAsync(Action<ICollectable, object, string> action, bool isAutoCollect = true, params object[] pars)
        {
            Task.Run(() =>
            {
                Result = _lowGrayMGInfo;
                CollectState = CollectStateEnum.Complete;
                action?.Invoke(this, _lowGrayMGInfo, string.Empty);
            });
        }

        public bool PauseCollect()
        {
            CollectStatus = CollectStatus.Pause;
            return true;
        }

        public bool ContinuedCollect()
        {
            CollectStatus = CollectStatus.Continue;
            return true;
        }

        public bool StopCollect()
        {
            CollectStatus = CollectStatus.Stop;
            return true;
        }
    }
}
