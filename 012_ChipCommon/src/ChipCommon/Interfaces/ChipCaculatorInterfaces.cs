using Nova.DMLayer.Object.ScanBoard;

namespace ChipCommon.Interfaces
{
    /// <summary>
    /// A chip calculator: fills the card's capability parameters from its registers for a frame
    /// rate; param is [ReceiverCard, frame rate, ...] as the chip's capability passes it.
    /// </summary>
    public interface IUpdateCapability
    {
        object UpdateCapability<T>(params object[] param);
    }

    /// <summary>
    /// What every chip calculator gives once UpdateCapability has run.
    /// </summary>
    public interface ICommonCaculator
    {
        int GetTotalUnitNumPerSubfield();

        int GetTotalGclkUnitNumPerScan();

        int GetRefNumPerVs(ReceiverCard card);

        byte GetGrayDepth(ReceiverCard card);

        int GetGclkUnitNumPerScan(ReceiverCard card);

        float GetBrightEfficiency();

        /// <summary>
        /// DCLK transfers of the M1 stage of a scan line; only chips with M stages count them.
        /// </summary>
        int GetM1TranCntNum() => throw new System.NotSupportedException();

        /// <summary>
        /// DCLK transfers of the M2 stage of a scan line; only chips with M stages count them.
        /// </summary>
        int GetM2TranCntNum() => throw new System.NotSupportedException();
    }
}
