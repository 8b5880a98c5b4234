using System;
using ChipCommon.Interfaces;
using Common.Log;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;

namespace Chip_ICND2169_ND_Pro.SupportFrequency2_1
{
    /// <summary>
    /// ICND2169_ND 参数计算器: the sibling ICND2167's calculation over this chip's registers
    /// (GCLK PLL: P in register 3 bits 4..0, M in register 2 bits 4..0, N in register 4 bits 1..0;
    /// GCLK count of a part in register 5 bits 7..0; least refreshes per field - 1 in register 1
    /// blue bits 6..0).
    /// </summary>
    internal class Chip_ICND2169_ND_Calculator : IUpdateCapability, ICommonCaculator
    {
        private ReceiverCard _receiverCard;

        private byte _dclkUnitCycle;

        private int _scanCount;

        /// <summary>
        /// 场周期,ms
        /// </summary>
        private float _fieldPeriod;

        private int _refNumPerVs;

        private int _shiftNumPerSubField;

        private float _gclkNumPerScan;

        private int _gclkUnitNumPerScan;

        /// <summary>
        /// 场等待时间,ms
        /// </summary>
        private float _fieldWaitTime;

        /// <summary>
        /// 消隐场预置时间,ms
        /// </summary>
        private float _blankOptPreSet;

        /// <summary>
        /// GCLK to DCLK ratio (P / (M * N))
        /// </summary>
        private float _R;

        private int _lineOpUnitNumPerScan;

        private int _littleRefNumPerVs;

        /// <summary>
        /// 每场最小Ref次数
        /// </summary>
        public int LittleRefNumPerVs => _littleRefNumPerVs;

        /// <summary>
        /// vsFreq is a field rate in Hz; a card without modules is left alone.
        /// </summary>
        public void SetPreNumer(ReceiverCard card, float vsFreq)
        {
            if (card?.ConstData.CabinetConstructionInfo.ModuleInfos == null || card.ConstData.CabinetConstructionInfo.ModuleInfos.Length == 0)
            {
                return;
            }
            _receiverCard = card;
            _fieldWaitTime = 0.1f;
            _shiftNumPerSubField = (int)card.ConstData.CapabilityParam.ShiftUnitCount;
            _fieldPeriod = 1000.0f / vsFreq;
            _scanCount = (int)card.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            _dclkUnitCycle = (byte)card.ConstData.CapabilityParam.DclkUnitCycle;
            _refNumPerVs = (int)card.ConstData.CapabilityParam.RefNumPerVs;
            _blankOptPreSet = card.ConstData.CapabilityParam.BlankOptPreSet / 1000f;
            _lineOpUnitNumPerScan = GetLineOpUnitNumPerScan(card);
        }

        /// <summary>
        /// GCLK ratio of the PLL: P / (M * N), each at least 1 (N code 3 means 4).
        /// </summary>
        public static float GetPMN(ReceiverCard card)
        {
            var groups = card.ConstData.ChipRegisterGroups;
            uint p = Math.Max(UIntOperation.GetBitsValue(groups[3].Red, 4, 0), 1u);
            uint m = Math.Max(UIntOperation.GetBitsValue(groups[2].Red, 4, 0), 1u);
            uint n = Math.Max((uint)ChipHelper.RegValueToGclkFreqN((byte)UIntOperation.GetBitsValue(groups[4].Red, 1, 0)), 1u);
            return (float)p / (m * n);
        }

        /// <summary>
        /// Ratio of lit GCLK time to the field period.
        /// </summary>
        public float GetBrightEfficiency()
        {
            return (float)((_gclkNumPerScan / _R * _scanCount * _refNumPerVs * 8.0f * _dclkUnitCycle) / (_fieldPeriod * Math.Pow(10, 6)));
        }

        public int GetGclkNumPerScan(ReceiverCard card)
        {
            return (int)UIntOperation.GetBitsValue(card.ConstData.ChipRegisterGroups[5].Red, 7, 0) * 4;
        }

        /// <summary>
        /// GCLK units of a scan line: its GCLKs over the PLL ratio, rounded up, plus 4.
        /// </summary>
        public int GetGclkUnitNumPerScan(ReceiverCard card)
        {
            _gclkUnitNumPerScan = (int)Math.Ceiling((GetGclkNumPerScan(card) + 5) / _R + 1 + 3);
            return _gclkUnitNumPerScan;
        }

        /// <summary>
        /// Bits of the gray levels (refreshes of a field times the GCLKs of a scan line), 11 to 18;
        /// the levels go to the card's MaxGamma.
        /// </summary>
        public byte GetGrayDepth(ReceiverCard card)
        {
            var groups = card.ConstData.ChipRegisterGroups;
            int maxGamma = (int)((UIntOperation.GetBitsValue(groups[1].Blue, 6, 0) + 1) * UIntOperation.GetBitsValue(groups[5].Red, 7, 0) * 4);
            maxGamma = Math.Min(maxGamma, 262143);
            byte result = 11;
            while (result < 18 && maxGamma > (1 << result) - 1)
            {
                result++;
            }
            card.ConstData.CapabilityParam.MaxGamma = (uint)maxGamma;
            return result;
        }

        public int GetRefNumPerVs(ReceiverCard card)
        {
            // 一个场周期的DCLK时钟数 less the 26 fixed units, over the units of all scan lines
            float fieldTime = 125.0f * (_fieldPeriod - _blankOptPreSet - _fieldWaitTime) * 1000.0f;
            float fixStageBytes = 26 * _dclkUnitCycle;
            float singleLineBytes = (_gclkUnitNumPerScan + _lineOpUnitNumPerScan) * _dclkUnitCycle;
            _refNumPerVs = (int)((fieldTime - fixStageBytes) / (singleLineBytes * _scanCount));
            _littleRefNumPerVs = _refNumPerVs - 1;
            return _refNumPerVs;
        }

        public int GetTotalGclkUnitNumPerScan()
        {
            if (_refNumPerVs == 0) return 0;
            float fieldTime = 125.0f * (_fieldPeriod - _blankOptPreSet - _fieldWaitTime) * 1000.0f;
            float fixStageBytes = 26 * _dclkUnitCycle;
            return (int)(((fieldTime - fixStageBytes) / _refNumPerVs / _scanCount / _dclkUnitCycle) - _lineOpUnitNumPerScan);
        }

        public int GetTotalUnitNumPerSubfield()
        {
            float fieldTime = 125.0f * (_fieldPeriod - _fieldWaitTime) * 1000.0f;
            float fixStageBytes = (66 + (_shiftNumPerSubField * 5) + 2) * _dclkUnitCycle;
            float oneScanOpBytes = 2 * _dclkUnitCycle;
            return (int)((((fieldTime - fixStageBytes) / _scanCount) - oneScanOpBytes) / (16 * _dclkUnitCycle));
        }

        /// <summary>
        /// DCLK units of the line change: the blank in DCLK units less 3 and 5 over the PLL ratio,
        /// at least 2.
        /// </summary>
        public int GetLineOpUnitNumPerScan(ReceiverCard card)
        {
            try
            {
                int blankUnitNum = (int)Math.Ceiling(card.ConstData.DecodeParamCBB.BlankTime / (double)card.ConstData.CapabilityParam.DclkUnitCycle);
                int result = (int)(blankUnitNum - (3 + Math.Floor(5 / GetPMN(card))));
                return result >= 2 ? result : 2;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo { Caption = "ICND2169_ND公式计算异常", Content = "Function = GetLineOpUnitNumPerScan, ex = " + ex.Message });
                return 0;
            }
        }

        /// <summary>
        /// param[0] the card, param[1] the field rate (Hz, a float); null when fewer are given.
        /// </summary>
        public object UpdateCapability<T>(params object[] param)
        {
            if (param == null || param.Length < 2)
            {
                LogHelper.WriteLog(new MsgInfo { Caption = "ICND2169_ND传参错误", Content = "Function = UpdateCapability" });
                return null;
            }
            _receiverCard = (ReceiverCard)param[0];
            SetPreNumer(_receiverCard, (float)param[1]);
            var capability = _receiverCard.ConstData.CapabilityParam;
            _lineOpUnitNumPerScan = GetLineOpUnitNumPerScan(_receiverCard);
            _shiftNumPerSubField = ChipCommon.Helper.ChipCaculatorHelper.GetShiftUnitCount(_receiverCard);
            capability.TotalUnitCount = (uint)GetTotalUnitNumPerSubfield();
            _R = GetPMN(_receiverCard);
            _gclkNumPerScan = GetGclkNumPerScan(_receiverCard);
            capability.GclkCountPerScan = (uint)GetGclkUnitNumPerScan(_receiverCard);
            capability.RefNumPerVs = (uint)GetRefNumPerVs(_receiverCard);
            capability.TotalGclkUintCountPerScan = (ushort)GetTotalGclkUnitNumPerScan();
            capability.BrightEfficiency = GetBrightEfficiency();
            capability.GrayDepth = GetGrayDepth(_receiverCard);
            capability.GclkUnitCycle = capability.DclkUnitCycle;
            return true;
        }
    }
}
