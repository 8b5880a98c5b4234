using System;
using System.Collections.Generic;

namespace Nova.DMLayer.Object.ScanBoard
{
    /// <summary>
    /// The parameters of one receiver card (scan board).
    /// </summary>
    [Serializable]
    public class ReceiverCard
    {
        public ReceiverCardConstData ConstData { get; set; } = new ReceiverCardConstData();

        public Program Program { get; set; } = new Program();

        public MutiModeCalibrationInfo MutiModeCalibrationInfo { get; set; } = new MutiModeCalibrationInfo();

        /// <summary>
        /// Image-engine data per mode: keys are the mode (CollectModelParent or its JSON text),
        /// values its ImageEngineCollectInfo (object or JSON text).
        /// </summary>
        public Dictionary<object, object> ChipListImageQuality { get; set; }
    }
}
