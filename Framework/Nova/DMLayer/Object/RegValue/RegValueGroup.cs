using System;

namespace Nova.DMLayer.Object.RegValue
{
    /// <summary>
    /// One driver-chip register group: the value for each colour channel and VRed.
    /// </summary>
    [Serializable]
    public class RegValueGroup
    {
        public uint Red { get; set; }

        public uint Green { get; set; }

        public uint Blue { get; set; }

        public uint VRed { get; set; }

        public RegValueGroup Clone()
        {
            return (RegValueGroup)MemberwiseClone();
        }
    }
}
