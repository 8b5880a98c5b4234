/*
 * Acts as a collector that measures nothing. InitCollect stores the target white's x and y.
 * StartCollectAsync then, on a pool thread, publishes that point as Result, marks itself Finished
 * and hands it to the callback. The pause, continue and stop calls only record the status and
 * report success.
 */
using System;
using System.Threading.Tasks;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Common.ImageQuality.Interface;
using Nova.DMLayer.Object.Model;

namespace ImageQualityEngine.Collection
{
    /// <summary>
    /// The colour-temperature overwrite: hands the white point chosen by the user (x, y given to
    /// InitCollect) to the colour-temperature collection it is the slave of, which then aims at
    /// it instead of D65.
    /// </summary>
    public class ColorTempOverwriteCollection : ICollectable
    {
        private MeasureInfo _whitePoint;

        public bool IsInit { get; set; }
        public CollectStateEnum CollectState { get; set; } = CollectStateEnum.Idle;
        public CollectStatus CollectStatus { get; set; } = CollectStatus.Stop;
        public object Result { get; set; }
        public string Message { get; set; }
        public Action<ProcessDataModel> CollectProgress { get; set; }
        public int Index { get; set; } = 6;
        public ProcessType ProcessTypeEnum { get; set; } = ProcessType.Slave;
        public CollectTypeEnum CollectTypeEnum { get; set; } = CollectTypeEnum.ColorTemperatureOverwrite;
        public float CollectHz { get; set; }

        /// <param name="pars">the target white x and y</param>
        public Tuple<bool, int> InitCollect(ICollectable collectable, params object[] pars)
        {
            // With no parameters, or fewer than two, IsInit stays false and any earlier white
            // point is kept. Parameters after the second are ignored.
            IsInit = pars != null && pars.Length >= 2;
            if (IsInit)
            {
                _whitePoint = new MeasureInfo { X = Convert.ToDouble(pars[0]), Y = Convert.ToDouble(pars[1]) };
            }
            return new Tuple<bool, int>(IsInit, 0);
        }

        public void StartCollectAsync(Action<ICollectable, object, string> action, bool isAutoCollect = true, params object[] pars)
        {
            Task.Run(() =>
            {
                // Result is set before the callback fires, so a listener reading Result already
                // sees the point.
                Result = _whitePoint;
                CollectState = CollectStateEnum.Finished;
                // The callback runs on the pool thread, and the message is empty. The callback's
                // parameters and isAutoCollect are not used.
                action?.Invoke(this, _whitePoint, string.Empty);
            });
        }

        /// <summary>
        /// DispatchHelper reads the status these three methods set to decide whether to pause,
        /// continue or stop this slave.
        /// </summary>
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
