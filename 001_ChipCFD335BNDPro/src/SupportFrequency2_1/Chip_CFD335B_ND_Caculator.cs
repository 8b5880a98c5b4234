/*
 * Derives timing and capability values for a receiver card from its chip registers, constant data
 * and a field rate, and writes them back into the card's CapabilityParam. UpdateCapability is the
 * entry point: it calls SetPreNumer to cache inputs in fields, then runs the Get methods in a
 * fixed order, because each reads fields that earlier steps set. For example, _gclkUnitNumPerScan
 * must exist before GetRefNumPerVs, and _refNumPerVs before the total-units, brightness and
 * gray-depth steps. Register bits are read with UIntOperation, and GetGrayDepth also writes a
 * register field and MaxGamma. Caught DivideByZeroException cases are logged as critical errors
 * and give 0.
 */
using System;
using System.Linq;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
using ChipCommon.Interfaces;
using ChipCaculatorHelper = ChipCommon.Helper.ChipCaculatorHelper;
using Common.Log;

namespace Chip_CFD335B_ND_Pro.SupportFrequency2_1
{
    internal class Chip_CFD335B_ND_Caculator : IUpdateCapability, ICommonCaculator
    {
        #region Private member
        private ReceiverCard _receiverCard;

        /// <summary>
        /// Copied from CapabilityParam; it multiplies or divides most timing terms below.
        /// </summary>
        private byte _dclkUnitCycle = 0;

        private int _scanCount = 0;

        /// <summary>
        /// Field period in milliseconds, 1000 / vsFreq; 60 Hz gives about 16.667.
        /// </summary>
        private float _fieldPeriod = 0f;

        /// <summary>
        /// Seeded from CapabilityParam, then replaced by GetRefNumPerVs and read by the steps after
        /// it.
        /// </summary>
        private int _refNumPerVs = 0;

        /// <summary>
        /// Ratio n / m from register group 4, set by UpdateCapability before any per-scan count is
        /// scaled by it.
        /// </summary>
        private float _valueNDivideM = 0f;

        private int _shiftNumPerSubField = 0;

        protected int _gclkNumPerRef = 0;

        /// <summary>
        /// Blank time in dclk units, rounded up: BlankTime 100 with a cycle of 8 gives ceil(12.5) =
        /// 13.
        /// </summary>
        private int _blackingTime = 0;

        /// <summary>
        /// BlankOptPreSet divided by 1000, so it can be subtracted from _fieldPeriod.
        /// </summary>
        protected float _blankOptPreSet = 0f;

        protected int _totalUnitNumPerSubField = 0;

        protected int _gclkUnitNumPerScan = 0;
        #endregion    
        #region ICommonCaculator 成员

        public void SetPreNumer(ReceiverCard scanBdProperty, float vsFreq)
        {
            #region 检查输入参数合法性
            // Returns without setting any field when the card or its module list is missing or
            // empty, so later steps see whatever the fields held before.
            if (null == scanBdProperty
                || null == scanBdProperty.ConstData.CabinetConstructionInfo.ModuleInfos
                || scanBdProperty.ConstData.CabinetConstructionInfo.ModuleInfos.Length == 0)
            {
                return;
            }
            #endregion

            //变量赋值
            _receiverCard = scanBdProperty;

            _fieldWaitTime = 0.1f;
            _fieldPeriod = 1000f / vsFreq;

            // The scan count comes from the first module only.
            _scanCount = (int)_receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            _dclkUnitCycle = (byte)_receiverCard.ConstData.CapabilityParam.DclkUnitCycle;
            _refNumPerVs = (int)_receiverCard.ConstData.CapabilityParam.RefNumPerVs;
            _blackingTime = (int)Math.Ceiling((double)_receiverCard.ConstData.DecodeParamCBB.BlankTime / _dclkUnitCycle);
            _blankOptPreSet = _receiverCard.ConstData.CapabilityParam.BlankOptPreSet / 1000f;

            // m is bits 5..0 plus 1 (1 to 64) and n is bits 7..6 plus 1 (1 to 4), so neither is
            // ever zero.
            _m = UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[4].Red, (byte)5, (byte)0) + 1;
            _n = UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[4].Red, (byte)7, (byte)6) + 1;
            // 2 raised to the value of bits 13..12 gives 1, 2, 4 or 8.
            _partNumPerRef = (int)Math.Pow(2, UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[0].Red, (byte)13, (byte)12));//分段数目，1代表1段，2代表2段，4代表4段，8代表8段
            _grayEnhance = UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[5].Red, (byte)2, (byte)2) == 1;
            _lowGrayOptime = UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[0].VRed, (byte)9, (byte)9) == 1;//low gray optimization.
        }

        protected int _gclkNumPerScan;

        private float _fieldWaitTime;

        /// <summary>
        /// Set by UpdateCapability to the total units per subfield minus 3.
        /// </summary>
        protected int _maxUnitNumPerScan;

        private float _n;


        private float _m;

        private int _partNumPerRef;

        private int _gclkSelection;

        private bool _grayEnhance;

        private bool _lowGrayOptime;

        public float GetBrightEfficiency()
        {
            // The integer product is formed first, then divided: 512 × 16 scans × 29 refs × 8 ×
            // cycle 8 / (16.667 × 10^6) gives about 0.912.
            float briEffi = (float)(_gclkNumPerRef * _scanCount * _refNumPerVs * 8 * _dclkUnitCycle / (_fieldPeriod * Math.Pow(10, 6)));
            return briEffi;
        }

        public int GetGclkNumPerScan(ReceiverCard receiverCard)
        {
            // The base count halves as segments double, then is scaled by n/m and rounded up: 512
            // with n=2, m=3 gives ceil(341.33) = 342.
            switch (_partNumPerRef)
            {
                case 1:
                     _gclkNumPerScan = 1024;
                    break;
                case 2:
                    _gclkNumPerScan = 512;
                    break;
                case 4:
                    _gclkNumPerScan = 256;
                    break;
                case 8:
                    _gclkNumPerScan = 128;
                    break;
                default:
                    _gclkNumPerScan = 512;
                    break;
            }
            _gclkNumPerScan = (int)Math.Ceiling(_gclkNumPerScan * (_valueNDivideM));
            return _gclkNumPerScan;
        }

        public int GetGclkUnitNumPerScan(ReceiverCard receiverCard)
        {
            // Same table as GetGclkNumPerScan plus 10 per entry; the result stays in
            // _gclkUnitNumPerScan, which GetRefNumPerVs reads.
            switch (_partNumPerRef)
            {
                case 1:
                    _gclkUnitNumPerScan = 1034;//1024+10
                    break;
                case 2:
                    _gclkUnitNumPerScan = 522;//512+10
                    break;
                case 4:
                    _gclkUnitNumPerScan = 266;//256+10
                    break;
                case 8:
                    _gclkUnitNumPerScan = 138;//128+10
                    break;
                default:
                    _gclkUnitNumPerScan = 522;//512+10
                    break;
            }
            _gclkUnitNumPerScan = (int)Math.Ceiling(_gclkUnitNumPerScan * (_valueNDivideM));
            return _gclkUnitNumPerScan;
        }

        public byte GetGrayDepth(ReceiverCard receiverCard)
        {
            int gclkCountPerScan;
            // Unlike the other two tables, the default here is 128, and n/m is not applied.
            switch (_partNumPerRef)
            {
                case 1:
                    gclkCountPerScan = 1024;
                    break;
                case 2:
                    gclkCountPerScan = 512;
                    break;
                case 4:
                    gclkCountPerScan = 256;
                    break;
                case 8:
                    gclkCountPerScan = 128;
                    break;
                default:
                    gclkCountPerScan = 128;
                    break;
            }
            int ratiodivide60 = _refNumPerVs;
            // The product picks the depth: 256 gclk × 64 refs = 16384, which falls in (8192,
            // 16384] and gives 14.
            int gclkcountMultifiedByFramerate = gclkCountPerScan * ratiodivide60;
            byte grayDepth;
            if (gclkcountMultifiedByFramerate > 65536)
            {
                grayDepth = 16;
            }
            else if (gclkcountMultifiedByFramerate <= 65536 && gclkcountMultifiedByFramerate > 32768)
            {
                grayDepth = 16;
            }
            else if (gclkcountMultifiedByFramerate <= 32768 && gclkcountMultifiedByFramerate > 16384)
            {
                grayDepth = 15;
            }
            else if (gclkcountMultifiedByFramerate <= 16384 && gclkcountMultifiedByFramerate > 8192)
            {
                grayDepth = 14;
            }
            else
            {
                grayDepth = 13;
            }


            grayDepth = (byte)(grayDepth <= 16 ? grayDepth : 16);

            byte grayDepthRB = (byte)(grayDepth >= 13 ? grayDepth : 13);

            // Register bits 4..0 get the depth before the low-gray and enhance adjustments.
            _receiverCard.ConstData.ChipRegisterGroups[1].VRed = UIntOperation.SetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[1].VRed, 4, 0, grayDepthRB);

            // The two flags cancel when both are set; the result is clamped again to 13..16.
            if (_lowGrayOptime)
            {
                grayDepth--;
            }

            if (_grayEnhance)
            {
                grayDepth++;
            }

            grayDepth = (byte)(grayDepth <= 16 ? grayDepth : 16);
            grayDepth = (byte)(grayDepth >= 13 ? grayDepth : 13);

            // 2^depth − 1, which runs from 8191 at 13 to 65535 at 16.
            _receiverCard.ConstData.CapabilityParam.MaxGamma = (uint)(Math.Pow(2, grayDepth) - 1 > ushort.MaxValue ? ushort.MaxValue : (int)(Math.Pow(2, grayDepth) - 1));

            return grayDepth;
        }

        public int GetM1TranCntNum()
        {
            throw new NotSupportedException();
        }

        public int GetM2TranCntNum()
        {
            throw new NotSupportedException();
        }

        public int GetRefNumPerVs(ReceiverCard receiverCard)
        {
            try
            {
                // At 60 Hz, with a 0.5 preset, cycle 8, n/m 1, 522 units, blanking 13 and 16
                // scans: (2008333 − 448) / (535 × 16 × 8 + 16) = 2007885 / 68496 ≈ 29.3, giving
                // 29.
                float tmp1 = 125 * (_fieldPeriod - _blankOptPreSet - _fieldWaitTime) * 1000;
                float tmp2 = 16 * _dclkUnitCycle + (float)Math.Ceiling(_valueNDivideM * 40f) * _dclkUnitCycle;
                float tmp3 = 2 * _dclkUnitCycle;

                _refNumPerVs = (int)((tmp1 - tmp2) / ((_gclkUnitNumPerScan + _blackingTime) * _scanCount * _dclkUnitCycle + tmp3));
                // The count is capped at 256.
                if (_refNumPerVs > 256)
                {
                    _refNumPerVs = 256;
                }
                return _refNumPerVs;
            }
            catch (DivideByZeroException ex)
            {
                // Logs a critical error with the stack trace and falls back to 0.
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "CFD335B_ND芯片计算参数错误",
                    Content = "Function = GetRefNumPerVs, Exception=" + ex.StackTrace,
                    ErrLevel = ErrLevel.CriticalError
                });
                return 0;
            }
        }

        public int GetTotalGclkUnitNumPerScan()
        {
            try
            {
                float tmp1 = 125 * (_fieldPeriod - _blankOptPreSet - _fieldWaitTime) * 1000;
                float tmp2 = 16 * _dclkUnitCycle + (float)Math.Ceiling(_valueNDivideM * 40f) * _dclkUnitCycle;
                float tmp3 = 2 * _dclkUnitCycle;
                // A zero ref count is routed through the catch below, which logs it and returns 0.
                if (_refNumPerVs == 0)
                {
                    throw new DivideByZeroException();
                }

                // Solves the GetRefNumPerVs formula for units per scan: with the same numbers and
                // 29 refs, ((2007885 / 29 − 16) / 16 / 8) − 13 ≈ 527.8, giving 527.
                return (int)(((tmp1 - tmp2) / _refNumPerVs - tmp3) / _scanCount / _dclkUnitCycle - _blackingTime);
            }
            catch (DivideByZeroException ex)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "CFD335B_ND芯片计算参数错误",
                    Content = "Function = GetTotalGclkUnitNumPerScan, Exception=" + ex.StackTrace,
                    ErrLevel = ErrLevel.CriticalError
                });
                return 0;
            }
        }

        public int GetTotalUnitNumPerSubfield()
        {
            try
            {
                // No blank preset here. At 60 Hz, cycle 8, shift 4, 16 scans: ((2070833 − 1824) /
                // 16 − 16) / 128 ≈ 1010.
                float tmp1 = 125 * (_fieldPeriod - _fieldWaitTime) * 1000;
                float tmp2 = (16 + (31 + _shiftNumPerSubField) * 6 + 2) * _dclkUnitCycle;
                float tmp3 = 2 * _dclkUnitCycle;
                _totalUnitNumPerSubField = (int)(((tmp1 - tmp2) / _scanCount - tmp3) / (16 * _dclkUnitCycle));

                return _totalUnitNumPerSubField;
            }
            catch (DivideByZeroException ex)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "CFD335B_ND芯片计算参数错误",
                    Content = "Function = GetTotalUnitNumPerSubField, Exception=" + ex.StackTrace,
                    ErrLevel = ErrLevel.CriticalError
                });
                return 0;
            }
        }

        public float GetGclkFreq(float dclkFreq)
        {
            // Reads m and n from the register directly, not from the cached fields, so only
            // _receiverCard must already be set.
            float m = UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[4].Red, (5), 0) + 1;
            float n = UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[4].Red, (7), 6) + 1;
            float gclkFreq = 0f;
            gclkFreq = dclkFreq * m / n;
            // 125 / gclk truncated to a byte: dclk 25, m=2, n=1 gives 50 and a cycle of 2.
            // UpdateCapability writes this same field with DclkUnitCycle.
            _receiverCard.ConstData.CapabilityParam.GclkUnitCycle = (byte)(125f / gclkFreq);
            // Rounds to two decimals through a formatted string, parsed back with the same current
            // culture.
            return float.Parse(gclkFreq.ToString("f2"));
        }

        public float GetNDivideM()
        {
            // Bits 7..6 = 1 and bits 5..0 = 2 give (1+1)/(2+1) ≈ 0.667.
            float value = (UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[4].Red, (7), 6) + 1f) / (UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[4].Red, (5), 0) + 1f);
            return value;
        }
        public double GetDclkFreMin(float filedRate)
        {
            // A non-positive rate falls back to 60.
            if (filedRate <= 0)
            {
                filedRate = 60;
            }
            uint blankOptPreSet = _receiverCard.ConstData.CapabilityParam.BlankOptPreSet * 1000;
            int preData = 16;
            int preClock = 31;
            int preClockMorPart = 2;
            int oneRef = 2;
            int eachScanInOneGCLK = 8;
            // Uses the shift and scan counts from the last update. At 60 Hz, preset 500, shift 4,
            // 16 scans: (16666667 − 500000) / 1284 / 8 ≈ 1573.9, and 1000 / (1573.9 × 8) rounds to
            // 0.08.
            double gclkDomainClock = ((Math.Pow(10, 9) / filedRate - blankOptPreSet) / (preData + 6 * (preClock + _shiftNumPerSubField) + 16 * _scanCount * _shiftNumPerSubField + _scanCount * preClockMorPart + oneRef) / eachScanInOneGCLK);
            double dclkfreq_result = (1 / (gclkDomainClock * 8) * 1000);
            return Math.Round(dclkfreq_result, 2);
        }

        #region ICaculNumber 成员

        public object UpdateCapability<T>(params object[] param)
        {

            // param[1] must be a boxed float; the unboxing cast fails for a double or an int.
            _receiverCard = (ReceiverCard)param[0];
            float vsFreq = (float)param[1];
            SetPreNumer(_receiverCard, vsFreq);
            // n/m must be set before the per-scan counts and the ref formulas scale by it.
            _valueNDivideM = GetNDivideM();
            _shiftNumPerSubField = ChipCaculatorHelper.GetShiftUnitCount(_receiverCard);

            _receiverCard.ConstData.CapabilityParam.ShiftUnitCount = (uint)_shiftNumPerSubField;
            // Also sets _totalUnitNumPerSubField, which the next line reads.
            _receiverCard.ConstData.CapabilityParam.TotalUnitCount = (uint)GetTotalUnitNumPerSubfield();
            _maxUnitNumPerScan = _totalUnitNumPerSubField - 3;
            _gclkNumPerRef = GetGclkNumPerScan(_receiverCard);
            // Also fills _gclkUnitNumPerScan for GetRefNumPerVs on the next line.
            _receiverCard.ConstData.CapabilityParam.GclkCountPerScan = (uint)GetGclkUnitNumPerScan(_receiverCard);
            _receiverCard.ConstData.CapabilityParam.RefNumPerVs = (uint)GetRefNumPerVs(_receiverCard);
            _receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan = (ushort)GetTotalGclkUnitNumPerScan();
            _receiverCard.ConstData.CapabilityParam.BrightEfficiency = GetBrightEfficiency();
            _receiverCard.ConstData.CapabilityParam.GrayDepth = GetGrayDepth(_receiverCard);
            // Overwrites any GclkUnitCycle that GetGclkFreq stored.
            _receiverCard.ConstData.CapabilityParam.GclkUnitCycle = _receiverCard.ConstData.CapabilityParam.DclkUnitCycle;

            return true;
        }

        #endregion
        #endregion

        #region 辅助函数

        /// <summary>
        /// Largest of the three channels' bits 15..14 in register group 3, so 0 to 3; it returns 0
        /// when the card or its register groups are missing.
        /// </summary>
        private int GetLowGrayCompsentionTime(ReceiverCard receiverCard)
        {
            if (null == receiverCard
                || null == receiverCard.ConstData.ChipRegisterGroups
                || receiverCard.ConstData.ChipRegisterGroups.Length == 0)
            {
                return 0;
            }

            uint redChannelLGC = UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[3].Red, (15), (14)); //红
            uint greenChannelLGC = UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[3].Green, (15), (14)); //绿
            uint blueChannelLGC = UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[3].Blue, (15), (14));  //蓝
            return (int)Math.Max(redChannelLGC, Math.Max(greenChannelLGC, blueChannelLGC));
        }
        #endregion
    }
}
