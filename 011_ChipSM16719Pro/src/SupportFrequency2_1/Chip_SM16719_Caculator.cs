using System;
using Common.Log;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon.Helper;

namespace Chip_SM16719_Pro.SupportFrequency2_1
{
    /// <summary>
    /// The chip's frame-rate maths. A frame is RefNumPerVs refreshes (the refresh multiple of the
    /// registers, 16 for code 0 down to 2 for code 3); a refresh shows every scan line once, for its
    /// line-operation units (the blank time) and its GCLK units. The GCLK runs at P times the DCLK
    /// (MultiplierDivFactor + 1). Times are in 8 ns ticks, as the DCLK unit cycle.
    /// </summary>
    internal class Chip_SM16719_Caculator : ChipCommon.Interfaces.IUpdateCapability
    {
        // The wait at the end of a frame (ms).
        private const float FieldWaitTime = 0.1f;

        // The ticks a frame starts with (the sync and the start of the first refresh).
        private const int FrameStartTicks = 20;

        // Channels of one chip (one shift unit a channel).
        private const int ChannelsPerIC = 16;

        // The most gray levels a frame shows (16 bits).
        private const int MaxGrayDepth = 16;

        private int _littleRefNumPerVs;

        /// <summary>
        /// The refreshes of a frame less one (the register LittleRef).
        /// </summary>
        public int LittleRefNumPerVs
        {
            get { return _littleRefNumPerVs; }
        }

        /// <summary>
        /// params: the card, the frame rate (Hz; a boxed number), and the DCLK-down flag (unused:
        /// this chip has no DCLK-down mode). Writes the card's refreshes a frame, GCLKs and GCLK
        /// units a scan line, shift and total units, brightness efficiency and GCLK unit cycle.
        /// </summary>
        public object UpdateCapability<T>(params object[] param)
        {
            if (param == null || param.Length < 2 || !(param[0] is ReceiverCard card) || card.ConstData?.CabinetConstructionInfo?.ModuleInfos == null || card.ConstData.CabinetConstructionInfo.ModuleInfos.Length == 0)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "SM16719传参错误", Content = "Function = UpdateCapability", ErrLevel = ErrLevel.Warning });
                return null;
            }
            float vsFreq = Convert.ToSingle(param[1]);
            var capability = card.ConstData.CapabilityParam;
            capability.RefNumPerVs = (uint)GetRefMult(card);
            _littleRefNumPerVs = (int)capability.RefNumPerVs - 1;
            capability.TotalGclkUintCountPerScan = (ushort)Math.Max(0, GetTotalGclkUnitNumPerScan(card, vsFreq));
            capability.TotalUnitCount = (uint)(capability.TotalGclkUintCountPerScan + GetLineOpUnitNumPerScan(card));
            // The GCLKs a scan line takes in a refresh for the gray depth shown.
            capability.GclkCountPerScan = (uint)((1 << GrayDepthOf(GetGammaMax(card))) / Math.Max(1, capability.RefNumPerVs));
            capability.BrightEfficiency = GetBrightEfficiency(card, vsFreq);
            capability.GclkUnitCycle = capability.DclkUnitCycle;
            return true;
        }

        /// <summary>
        /// The gray levels a frame shows less one: the GCLKs of a scan line in all the refreshes of
        /// a frame (GCLK units a scan times P times refreshes).
        /// </summary>
        public int GetGammaMax(ReceiverCard receiverCard)
        {
            var capability = receiverCard.ConstData.CapabilityParam;
            return (int)Math.Min(int.MaxValue, Math.Max(0L, (long)capability.TotalGclkUintCountPerScan * GetP(receiverCard) * capability.RefNumPerVs - 1));
        }

        /// <summary>
        /// The gray depth (bits) of the card's maximum gray (MaxGamma), at most 16.
        /// </summary>
        public int GetGrayDepth(ReceiverCard receiverCard)
        {
            return GrayDepthOf(receiverCard.ConstData.CapabilityParam.MaxGamma);
        }

        private static int GrayDepthOf(long maxGray)
        {
            return Math.Min(MaxGrayDepth, (int)Math.Floor(Math.Log(maxGray + 1.0, 2)));
        }

        /// <summary>
        /// The GCLKs of a scan line in a refresh (the chip's row clock count).
        /// </summary>
        public ushort GetRCLK(ReceiverCard receiverCard)
        {
            return (ushort)Math.Min(ushort.MaxValue, receiverCard.ConstData.CapabilityParam.GclkCountPerScan);
        }

        /// <summary>
        /// The chips in a cascade: the shift units over the channels of a chip, rounded up.
        /// </summary>
        public int GetICNum(ReceiverCard receiverCard)
        {
            return (int)Math.Ceiling(receiverCard.ConstData.CapabilityParam.ShiftUnitCount / (double)ChannelsPerIC);
        }

        /// <summary>
        /// The lowest DCLK (MHz) that shifts every scan line's units in once a frame, in the frame
        /// less the blank field; a non-positive rate counts as 60 Hz.
        /// </summary>
        public double GetDclkFreMin(ReceiverCard receiverCard, float filedRate)
        {
            if (filedRate <= 0)
            {
                filedRate = 60;
            }
            double periodNs = Math.Pow(10, 9) / filedRate - receiverCard.ConstData.CapabilityParam.BlankOptPreSet * 1000.0;
            double clocks = (double)GetScanCount(receiverCard) * receiverCard.ConstData.CapabilityParam.ShiftUnitCount;
            return Math.Round(clocks / periodNs * 1000, 2);
        }

        /// <summary>
        /// The DCLK units of the blank between two scan lines, at least 2.
        /// </summary>
        public int GetLineOpUnitNumPerScan(ReceiverCard receiverCard)
        {
            uint dclkUnitCycle = receiverCard.ConstData.CapabilityParam.DclkUnitCycle;
            if (dclkUnitCycle == 0)
            {
                return 2;
            }
            return Math.Max(2, (int)Math.Ceiling((double)receiverCard.ConstData.DecodeParamCBB.BlankTime / dclkUnitCycle));
        }

        /// <summary>
        /// The DCLK units a scan line shows GCLKs for in a refresh: the frame less the blank field,
        /// the wait and the frame start, over the refreshes and scan lines, less the line operation.
        /// </summary>
        private int GetTotalGclkUnitNumPerScan(ReceiverCard receiverCard, float vsFreq)
        {
            var capability = receiverCard.ConstData.CapabilityParam;
            int scanCount = GetScanCount(receiverCard);
            if (vsFreq <= 0 || capability.DclkUnitCycle == 0 || capability.RefNumPerVs == 0 || scanCount == 0)
            {
                return 0;
            }
            float fieldTicks = 125 * (1000 / vsFreq - capability.BlankOptPreSet / 1000f - FieldWaitTime) * 1000 - FrameStartTicks * capability.DclkUnitCycle;
            return (int)(fieldTicks / capability.RefNumPerVs / scanCount / capability.DclkUnitCycle) - GetLineOpUnitNumPerScan(receiverCard);
        }

        /// <summary>
        /// The part of the frame the LEDs are lit: a scan line's GCLKs in all refreshes, for every
        /// scan line, over the frame.
        /// </summary>
        private float GetBrightEfficiency(ReceiverCard receiverCard, float vsFreq)
        {
            var capability = receiverCard.ConstData.CapabilityParam;
            float litTicks = (float)capability.GclkCountPerScan * capability.DclkUnitCycle / GetP(receiverCard) * capability.RefNumPerVs * GetScanCount(receiverCard);
            return vsFreq <= 0 ? 0 : litTicks / (125000000f / vsFreq);
        }

        /// <summary>
        /// Refreshes a frame of the register's refresh multiple (code 0 gives 16, 3 gives 2).
        /// </summary>
        private static int GetRefMult(ReceiverCard receiverCard)
        {
            return 16 >> RegisterAddressHelper.GetReceiveCardValue(receiverCard, RegisterAddressMap.RefershMult);
        }

        private static int GetP(ReceiverCard receiverCard)
        {
            return RegisterAddressHelper.GetReceiveCardValue(receiverCard, RegisterAddressMap.MultiplierDivFactor) + 1;
        }

        private static int GetScanCount(ReceiverCard receiverCard)
        {
            return receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType ?? 0;
        }
    }
}
