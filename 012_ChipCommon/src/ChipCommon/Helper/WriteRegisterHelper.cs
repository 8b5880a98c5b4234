using Nova.DMLayer.Object.RegValue;

namespace ChipCommon.Helper
{
    public static class WriteRegisterHelper
    {
        /// <summary>
        /// A deep copy of the register groups; null for null.
        /// </summary>
        public static RegValueGroup[] CopyRegValueGroup(this RegValueGroup[] groups)
        {
            if (groups == null)
            {
                return null;
            }
            var copy = new RegValueGroup[groups.Length];
            for (var i = 0; i < groups.Length; i++)
            {
                copy[i] = groups[i] == null ? null : new RegValueGroup { Red = groups[i].Red, Green = groups[i].Green, Blue = groups[i].Blue, VRed = groups[i].VRed };
            }
            return copy;
        }
    }
}
