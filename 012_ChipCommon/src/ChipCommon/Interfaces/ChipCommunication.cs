/*
 * Interfaces a chip plug-in can offer for card communication: building its chip's packages, with
 * or without a ReceiverCard, and taking chip data back from a card read.
 */
using Nova.DMLayer.Object.Cabinet;
using Nova.DMLayer.Object.ScanBoard;
using System.Collections.Generic;

namespace ChipCommon.Interfaces
{
    public interface IChipBPExtendCommunication
    {
        List<T> GetPackages<T>(ReceiverCard card);

        void AnalysisDataGroupExtendData(CabinetConvertHelper.RecviverCardReadParam p, ReceiverCard card);
    }

    public interface IGetICSpecialPackages
    {
        List<T> GetICSpecialPackages<T>();
    }

    public interface IDecodeChipCommunication
    {
        List<T> GetDecodeParamPackages<T>();
    }

    public interface IConvertChipReadDataFromScanBoard
    {
        /// <summary>
        /// Because card is passed by ref, an implementation may replace the caller's ReceiverCard
        /// as well as change it.
        /// </summary>
        void AnalysisChipRelatedData(CabinetConvertHelper.RecviverCardReadParam p, ref ReceiverCard card);
    }

    /// <summary>
    /// It declares no members, so it only marks a type.
    /// </summary>
    public interface IDecodeChipCommon
    {
    }
}
