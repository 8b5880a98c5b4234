using System;
using System.Collections.Generic;

namespace Nova.DMLayer.Object
{
    /// <summary>
    /// The image-engine calibrations of every mode of a receiver card.
    /// </summary>
    [Serializable]
    public class MutiModeCalibrationInfo
    {
        public List<OneMutiModePreciseGrayscaleCoef> PreciseGrayscaleCoefsList { get; set; } = new List<OneMutiModePreciseGrayscaleCoef>();
    }

    /// <summary>
    /// One mode's calibrations, one per frequency.
    /// </summary>
    [Serializable]
    public class OneMutiModePreciseGrayscaleCoef
    {
        public string ModeName { get; set; }

        public List<PreciseGrayscaleCoef> PreciseGrayscaleCoefsList { get; set; } = new List<PreciseGrayscaleCoef>();
    }
}
