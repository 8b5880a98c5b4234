// Stand-in for the decode-chip table of the chip database (outside the tree): it lists one
// decode chip per ModuleDecodeType value, by that value as chip code, with series variant 0 and
// no CBB decoding.
using System;
using System.Collections.Generic;
using System.Linq;
using Nova.DMLayer.Object.ChipManager;

namespace Nova.DMLayer.Common
{
    public class ArrayChipMarker
    {
        public static ArrayChipMarker Instance
        {
            get { return Singleton.NormalSingleton<ArrayChipMarker>.Instance; }
        }

        /// <summary>
        /// The decode chips that can be chosen.
        /// </summary>
        public List<DecodeChipInfo> GetDecodeChipInfo()
        {
            return GetAllDecodeChipInfo();
        }

        /// <summary>
        /// Every decode chip of the table.
        /// </summary>
        public List<DecodeChipInfo> GetAllDecodeChipInfo()
        {
            return Enum.GetValues(typeof(ModuleDecodeType)).Cast<int>()
                .Select(code => new DecodeChipInfo { ChipCode = code, IsDecodeTypeCbb = false, DecodeTypePro = 0 })
                .ToList();
        }
    }
}
