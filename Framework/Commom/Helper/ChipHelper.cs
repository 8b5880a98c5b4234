using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ChipManager;

namespace Commom.Helper
{
    public static class ChipHelper
    {
        /// <summary>
        /// Whether the chip database marks the driver chip as one with XM frequency handling.
        /// </summary>
        public static bool IsXMDriverChip(ModuleChipType chipType)
        {
            return ChipManager.Instance.GetChipBaseProp(chipType)?.IsXMChipFrequency == true;
        }
    }
}
