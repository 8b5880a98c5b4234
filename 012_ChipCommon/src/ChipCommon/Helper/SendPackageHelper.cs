namespace ChipCommon.Helper
{
    public static class SendPackageHelper
    {
        /// <summary>
        /// How far a driver chip's gray depth lies from the card's in the V3 image-engine data.
        /// No chip of the tree shifts it.
        /// </summary>
        public static int GetV3GrayDepthOffset(int driverChipType)
        {
            return 0;
        }
    }
}
