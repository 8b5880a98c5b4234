using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Common.ImageQuality.Interface;
using Nova.SampleFrameWork.Utilities;

namespace ImageQualityEngine.Collection
{
    /// <summary>
    /// Runs one row's collections: creates a collector for each chosen type, chains colour
    /// temperature behind fine gray (and the temperature overwrite behind colour temperature) as
    /// their slaves, and runs the others one after another in the order of their Index, handing
    /// each result to the listener.
    /// </summary>
    public class DispatchHelper
    {
        private readonly List<Tuple<CollectTypeEnum, bool>> _speedUp;
        private readonly List<Tuple<CollectTypeEnum, ICollectable, object[]>> _collects = new List<Tuple<CollectTypeEnum, ICollectable, object[]>>();
        private readonly List<ICollectable> _slaves = new List<ICollectable>();
        private ICollectable _current;
        private bool _isStopped;

        public DispatchHelper() : this(null)
        {
        }

        /// <param name="speedUp">per type, whether its fast variant runs (colour temperature)</param>
        public DispatchHelper(List<Tuple<CollectTypeEnum, bool>> speedUp)
        {
            _speedUp = speedUp ?? new List<Tuple<CollectTypeEnum, bool>>();
        }

        public void CreateCollect(CollectTypeEnum collectType, params object[] pars)
        {
            ICollectable collect;
            switch (collectType)
            {
                case CollectTypeEnum.ColorGamut:
                    var gamut = new ColorGamutCollect();
                    // The gamut of a manual run is the one uploaded.
                    if (pars != null && pars.Length > 0 && pars[0] is ColorGamut)
                    {
                        gamut._colorGamutInfo.LEDColorGamnut = (ColorGamut)pars[0];
                    }
                    collect = gamut;
                    break;
                case CollectTypeEnum.Brightness:
                    collect = new BrightnessCollect();
                    break;
                case CollectTypeEnum.FineGray:
                    collect = new GrayCollect();
                    break;
                case CollectTypeEnum.ColorTemperature:
                    collect = _speedUp.Any(x => x.Item1 == collectType && x.Item2) ? new ColorTempretureCollect_SpeedUp() : new ColorTempretureCollect();
                    break;
                case CollectTypeEnum.ColorTemperatureOverwrite:
                    collect = new ColorTempOverwriteCollection();
                    break;
                case CollectTypeEnum.LowGrayMG:
                    collect = new MGCollect();
                    break;
                default:
                    return;
            }
            _collects.Add(new Tuple<CollectTypeEnum, ICollectable, object[]>(collectType, collect, pars));
        }

        /// <summary>
        /// Initialises every collector; per type whether it is ready and its share of the
        /// progress.
        /// </summary>
        public List<Tuple<CollectTypeEnum, bool, int>> InitCollect(Action<ProcessDataModel> progress, float hz)
        {
            _slaves.Clear();
            var overwrite = Find(CollectTypeEnum.ColorTemperatureOverwrite);
            var colorTemperature = Find(CollectTypeEnum.ColorTemperature);
            var results = new List<Tuple<CollectTypeEnum, bool, int>>();
            // Slaves first: a master takes its slave's share into its own.
            foreach (var item in _collects.OrderBy(x => x.Item1 == CollectTypeEnum.ColorTemperatureOverwrite ? 0 : x.Item1 == CollectTypeEnum.ColorTemperature ? 1 : 2))
            {
                ICollectable slave = null;
                if (item.Item1 == CollectTypeEnum.ColorTemperature)
                {
                    slave = overwrite;
                }
                else if (item.Item1 == CollectTypeEnum.FineGray)
                {
                    slave = colorTemperature;
                }
                if (slave != null)
                {
                    _slaves.Add(slave);
                }
                item.Item2.CollectProgress = progress;
                item.Item2.CollectHz = hz;
                var init = item.Item2.InitCollect(slave, item.Item3);
                results.Add(new Tuple<CollectTypeEnum, bool, int>(item.Item1, init.Item1, init.Item2));
            }
            return results;
        }

        /// <summary>
        /// Runs the collectors that are no one's slave, one after another, and returns when they
        /// have ended; end then gets, on the caller's thread, whether all of them completed. While
        /// it waits, the caller's window goes on handling its messages (ThreadUtils.Delay).
        /// </summary>
        public void StartCollect(Action<ICollectable, object, string> result, Action<bool> end, bool isAutoCollect)
        {
            _isStopped = false;
            var run = Task.Run(() =>
            {
                bool isSuccess = true;
                foreach (var item in _collects.Where(x => !_slaves.Contains(x.Item2)).OrderBy(x => x.Item2.Index))
                {
                    if (_isStopped)
                    {
                        isSuccess = false;
                        break;
                    }
                    _current = item.Item2;
                    using (var finished = new ManualResetEventSlim())
                    {
                        item.Item2.CollectStatus = CollectStatus.Start;
                        item.Item2.StartCollectAsync((collect, data, message) =>
                        {
                            // A listener that throws still ends the job's wait.
                            try
                            {
                                result?.Invoke(collect, data, message);
                            }
                            finally
                            {
                                finished.Set();
                            }
                        }, isAutoCollect, item.Item3);
                        finished.Wait();
                    }
                    isSuccess &= item.Item2.CollectState == CollectStateEnum.Complete;
                }
                _current = null;
                return isSuccess && !_isStopped;
            });
            while (!run.IsCompleted)
            {
                ThreadUtils.Delay(20, 20);
            }
            end?.Invoke(run.Status == TaskStatus.RanToCompletion && run.Result);
        }

        /// <summary>
        /// Pauses, continues or stops the running collector and the slaves it runs. A slave its
        /// master has not started still has the Stop it was made with, and is left alone.
        /// </summary>
        public void SetCollectStatus(CollectStatus status)
        {
            var current = _current;
            if (status == CollectStatus.Stop)
            {
                _isStopped = true;
            }
            if (current == null)
            {
                return;
            }
            foreach (var collect in _slaves.Where(x => x.CollectStatus != CollectStatus.Stop).Prepend(current))
            {
                switch (status)
                {
                    case CollectStatus.Pause:
                        collect.PauseCollect();
                        break;
                    case CollectStatus.Continue:
                        collect.ContinuedCollect();
                        break;
                    case CollectStatus.Stop:
                        collect.StopCollect();
                        break;
                }
            }
        }

        private ICollectable Find(CollectTypeEnum collectType)
        {
            return _collects.FirstOrDefault(x => x.Item1 == collectType)?.Item2;
        }
    }
}
