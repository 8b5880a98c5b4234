using Nova.DMLayer.Object.ScanBoard;

namespace ChipCommon.Helper
{
    public static class ChipCaculatorHelper
    {
        /// <summary>
        /// The shift units (DCLKs) of a sub-field: the count the smart settings gave the card.
        /// </summary>
        public static int GetShiftUnitCount(ReceiverCard card)
        {
            return (int)(card?.ConstData?.CapabilityParam?.ShiftUnitCount ?? 0);
        }
    }
}
