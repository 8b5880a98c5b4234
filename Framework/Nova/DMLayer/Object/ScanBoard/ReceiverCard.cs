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
        /// <summary>
        /// Image-engine data per mode: keys are the mode (CollectModelParent or its JSON text),
        /// values its ImageEngineCollectInfo (object or JSON text).
        /// </summary>
        public Dictionary<object, object> ChipListImageQuality { get; set; }
    }
}
