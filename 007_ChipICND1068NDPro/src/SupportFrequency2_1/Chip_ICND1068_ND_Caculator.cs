/*
 * Derives a receiver card's timing capability for this chip from its register groups, cabinet scan
 * type and field rate, and stores the results back into the card's CapabilityParam.
 * UpdateCapability runs a fixed sequence. SetPreNumer first loads the field period, scan count,
 * unit cycles and blank settings into fields. Then the shift count, units per subfield, the PMN
 * ratio _R, GCLK units per scan, refreshes per field, total GCLK units per scan, brightness
 * efficiency and gray depth are computed in turn. Many steps read fields written by earlier ones
 * (_R, _gclkUnitNumPerScan, _refNumPerVs, _littleRefNumPerVs), so the order must be kept.
 */
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using Common.Log;
using Common.Params;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
using System;
using System.Linq;

namespace Chip_ICND1068_ND_Pro.SupportFrequency2_1
{
    /// <summary>
    /// Keeps per-card state in fields between calls, so most results depend on the last SetPreNumer
    /// or UpdateCapability call; only GetPMN and GetGclkFreq read no fields.
    /// </summary>
    class Chip_ICND1068_ND_Caculator : IUpdateCapability, ICommonCaculator
    {
        /// <summary>
        /// Set by SetPreNumer and UpdateCapability; GetBrightEfficiency and GetT1 dereference it,
        /// so one of those calls must come first.
        /// </summary>
        private ReceiverCard _receiverCard = null;
        /// <summary>
        /// GCLK/DCLK
        /// </summary>
        private byte _dclkUnitCycle = 0;
        /// <summary>
        /// Only assigned from _dclkUnitCycle in SetPreNumer, so the GCLK-based formulas use the
        /// DCLK cycle.
        /// </summary>
        private byte _gclkUnitCycle = 0;
        private int _scanCount = 0;
        /// <summary>
        /// Field period in milliseconds, 1000 / vsFreq; 60 Hz gives about 16.667.
        /// </summary>
        private float _fieldPeriod = 0;
        protected float _gclkNumPerScan = 0;
        private float _fieldWaitTime = 0;
        /// <summary>
        /// PMN ratio from GetPMN, set in UpdateCapability before GetGclkUnitNumPerScan divides by
        /// it.
        /// </summary>
        private float _R = 0;
        private int _refNumPerVs = 0;
        private int _shiftNumPerSubField = 0;
        private int _blackingTime = 0;
        private int _lineOpUnitNumPerScan = 0;
        protected float _blankOptPreSet = 0;
        protected int _totalUnitNumPerSubField = 0;
        protected int _maxUnitNumPerScan = 0;
        protected int _gclkUnitNumPerScan = 0;
        /// <summary>
        /// The refresh count written to the chip: _refNumPerVs - 1, minus one more when bit 1 of
        /// register 0x19 Blue is set; GetGrayDepth builds its PWM maximum from it.
        /// </summary>
        private int _littleRefNumPerVs = 0;

        public int LittleRefNumPerVs
        {
            get { return _littleRefNumPerVs; }
        }

        /// <summary>
        /// 2 when bit 0 of register 0x17 VRed is set, otherwise 1; GetDclkFreMin and
        /// GetTotalUnitNumPerSubfield scale by it.
        /// </summary>
        protected int dclkMode = 1;

        /// <summary>
        /// Returns with no field changed when the card or its first module info is missing;
        /// otherwise it loads every timing input the other formulas read.
        /// </summary>
        public void SetPreNumer(ReceiverCard receiverCard, float vsFreq)
        {
            if (receiverCard == null
                || receiverCard.ConstData == null
                || receiverCard.ConstData.CabinetConstructionInfo == null
                || receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos == null
                || receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.Length == 0)
            {
                return;
            }

            _receiverCard = receiverCard;
            dclkMode = UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[0x17].VRed, (byte)0, (byte)0) == 1 ? 2 : 1;
            _fieldWaitTime = 0.1F;
            _shiftNumPerSubField = (int)receiverCard.ConstData.CapabilityParam.ShiftUnitCount;
            _fieldPeriod = 1000.0f / vsFreq;
            _scanCount = (int)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            _dclkUnitCycle = (byte)receiverCard.ConstData.CapabilityParam.DclkUnitCycle;
            _gclkUnitCycle = _dclkUnitCycle;
            // Needs the card's PMN registers, since GetLineOpUnitNumPerScan divides 6 by GetPMN.
            _lineOpUnitNumPerScan = GetLineOpUnitNumPerScan(_receiverCard);
            _refNumPerVs = (int)receiverCard.ConstData.CapabilityParam.RefNumPerVs;
            // For example, BlankTime 100 with an 8 cycle gives ceil(12.5) = 13 DCLK units.
            _blackingTime = (int)Math.Ceiling((double)receiverCard.ConstData.DecodeParamCBB.BlankTime / (double)_dclkUnitCycle);                                                //消隐时间
            // Divided by 1000 so it can be subtracted from the millisecond field period.
            _blankOptPreSet = receiverCard.ConstData.CapabilityParam.BlankOptPreSet / 1000.0f;
        }

        /// <summary>
        /// Multiplies GCLKs per scan by H*B/G, which is the inverse of the GetPMN ratio read from
        /// the same registers. It then multiplies by the scan count, refreshes, 8 and the DCLK
        /// cycle, and divides by the field period times 10^6. Since _gclkNumPerScan is a float, the
        /// arithmetic is float, so G = 0 yields infinity rather than an exception.
        /// </summary>
        public float GetBrightEfficiency()
        {
            // 亮度效能 = GCLK数量 * gclk占比 * 消影占比 * SCAN * REF * ((周期 / 128) * 8) / T(1/峰值速度)
            int G = (int)(UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[3].Red, 4, 0));
            int H = (int)(UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[2].Red, 4, 0));
            int B = (int)(UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[4].Red, 1, 0));
            // A field value of 3 counts as 4, as in GetPMN.
            B = (B == 3) ? 4 : B;
            float calc_count = (float)(_gclkNumPerScan * B * H / (G) * _scanCount * _refNumPerVs * (8f) * _dclkUnitCycle
                        / ((_fieldPeriod) * Math.Pow(10, 6)));
            return calc_count;
        }

        public float GetGclkNumPerScanfloat(ReceiverCard receiverCard)
        {
            // Bits 7..0 of register 0x05 Red times 4; a field of 64 gives 256.
            return (float)(UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0x5].Red, 7, 0) * 4);
        }

        /// <summary>
        /// Computes the unit count from the Red, Green and Blue copies of registers 0x08, 0x05,
        /// 0x09 and 0x07, keeps the largest, and caches it in _gclkUnitNumPerScan for
        /// GetRefNumPerVs.
        /// </summary>
        public int GetGclkUnitNumPerScan(ReceiverCard receiverCard)
        {
            RegValueGroup[] registerGroups = receiverCard.ConstData.ChipRegisterGroups;
            int A_R0C = (int)UIntOperation.GetBitsValue(registerGroups[0x8].Red, 4, 0);
            int A_R05 = (int)UIntOperation.GetBitsValue(registerGroups[0x5].Red, 6, 0);
            int A_R0D = (int)UIntOperation.GetBitsValue(registerGroups[0x9].Red, 3, 0);
            int A_R0B = (int)UIntOperation.GetBitsValue(registerGroups[0x7].Red, 4, 0);
            int A_CalcGclkUnitNum = this.CalculateGclkUnitNum(A_R0C, A_R05, A_R0D, A_R0B);

            int B_R0C = (int)UIntOperation.GetBitsValue(registerGroups[0x8].Green, 4, 0);
            int B_R05 = (int)UIntOperation.GetBitsValue(registerGroups[0x5].Green, 6, 0);
            int B_R0D = (int)UIntOperation.GetBitsValue(registerGroups[0x9].Green, 3, 0);
            int B_R0B = (int)UIntOperation.GetBitsValue(registerGroups[0x7].Green, 4, 0);
            int B_CalcGclkUnitNum = this.CalculateGclkUnitNum(B_R0C, B_R05, B_R0D, B_R0B);

            int C_R0C = (int)UIntOperation.GetBitsValue(registerGroups[0x8].Blue, 4, 0);
            int C_R05 = (int)UIntOperation.GetBitsValue(registerGroups[0x5].Blue, 6, 0);
            int C_R0D = (int)UIntOperation.GetBitsValue(registerGroups[0x9].Blue, 3, 0);
            int C_R0B = (int)UIntOperation.GetBitsValue(registerGroups[0x7].Blue, 4, 0);
            int C_CalcGclkUnitNum = this.CalculateGclkUnitNum(C_R0C, C_R05, C_R0D, C_R0B);

            _gclkUnitNumPerScan = Math.Max(Math.Max(A_CalcGclkUnitNum, B_CalcGclkUnitNum), C_CalcGclkUnitNum);
            return _gclkUnitNumPerScan;
        }

        private int CalculateGclkUnitNum(int reg0C, int reg05, int reg0D, int reg0B)
        {
            // The register sum is weighted (0x05 field x4, 0x09 field x2), divided by _R, plus
            // one, then rounded up. For example, 2 + 10*4 + 1*2 + 3 = 47 with _R 0.5 gives 95.
            return (int)(Math.Ceiling((reg0C + reg05 * 4 + reg0D * 2 + reg0B) / _R + 1));
        }

        /// <summary>
        /// Builds the PWM maximum as (little refresh count + 1) x register 0x05[6:0] x 4 x mode - 1
        /// and caps it at 65535. It then picks the smallest depth from 13 to 16 bits that holds it;
        /// values up to 0x1fff, negatives included, give 13. GetRefNumPerVs must have set
        /// _littleRefNumPerVs first.
        /// </summary>
        public byte GetGrayDepth(ReceiverCard receiverCard)
        {
            // This local mode comes from bit 5 of register 0x17 Red and hides the field that
            // SetPreNumer took from VRed bit 0.
            int dclkMode = UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0x17].Red, 5, 5) == 1 ? 2 : 1;
            int pwmMaxValue = (((_littleRefNumPerVs + 1) * (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0x05].Red, 6, 0)) * 4 * dclkMode) - 1; //(0x01 * 0x05[6:0]  *  4 *dclkMode -1)
            // With little count 31, field 64 and mode 1, 32*64*4-1 = 8191 gives depth 13; mode 2
            // gives 16383 and depth 14.
            pwmMaxValue = Math.Min(pwmMaxValue, 65535);
            int grayDepth = 0;
            if (pwmMaxValue <= 0x1fff)
            {
                grayDepth = 13;
            }
            else if (pwmMaxValue <= 0x3fff)
            {
                grayDepth = 14;
            }
            else if (pwmMaxValue <= 0x7fff)
            {
                grayDepth = 15;
            }
            else if (pwmMaxValue <= 0xffff)
            {
                grayDepth = 16;
            }
            else
            {
                grayDepth = 16;
            }
            // As a side effect, the capped PWM maximum becomes the card's MaxGamma.
            receiverCard.ConstData.CapabilityParam.MaxGamma = (uint)pwmMaxValue;
            return (byte)grayDepth;
        }

        /// <summary>
        /// Fits as many refreshes as possible into the field: usable ticks A - C divided by one
        /// refresh, D x scans + E, truncated and capped at 128. At 60 Hz with preset 0, A =
        /// 2,070,833 and C = 704. With D = 97*8 = 776 and 32 scans, 2,070,129 / 24,848 gives 83.
        /// </summary>
        public int GetRefNumPerVs(ReceiverCard receiverCard)
        {
            try
            {
                var registerGroups = receiverCard.ConstData.ChipRegisterGroups;

                // Scales the remaining milliseconds by 125000, the same scale used by the other
                // timing formulas here.
                float A = (float)((1000.0f * (_fieldPeriod - _blankOptPreSet - _fieldWaitTime)) * 125);
                float C = 88 * (_gclkUnitCycle);
                float D = ((_gclkUnitNumPerScan + _lineOpUnitNumPerScan) * _gclkUnitCycle);
                float E = 2 * (_dclkUnitCycle);
                _refNumPerVs = (int)((A - C) / ((D * _scanCount) + E));
                _refNumPerVs = _refNumPerVs > 128 ? (int)128 : _refNumPerVs;
                int R19H_5 = (int)UIntOperation.GetBitsValue(registerGroups[0x19].Blue, 1, 1);
                // 83 refreshes with the bit clear gives 82.
                _littleRefNumPerVs = (_refNumPerVs - 1) - (int)(R19H_5);
                if (_receiverCard != null)
                {
                    // Writes the reduced count into bits 6..0 of register 0x01 Blue, only when a
                    // card is stored.
                    WriteRegisterHelper.WriteReceiverRegister(_receiverCard, RGBType.Blue, 0x01, 6, 0, (uint)(_littleRefNumPerVs));
                }
                return _refNumPerVs;
            }
            catch (DivideByZeroException ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "ICND1068_ND芯片计算参数错误",Content="Function = GetRefNumPerVs, Exception=" + ex.StackTrace, ErrLevel = ErrLevel.Error });
                return 0;
            }
        }

        /// <summary>
        /// Inverts GetRefNumPerVs: with the integer refresh count fixed, it spreads the usable
        /// ticks back over the scans and subtracts the line-op units. For example, 2,070,129 / 83 -
        /// 16 = 24,925.3, then / 32 / 8 - 2 = 95.4, which gives 95.
        /// </summary>
        public int GetTotalGclkUnitNumPerScan()
        {
            try
            {
                float A = (float)((1000.0f * (_fieldPeriod - _blankOptPreSet - _fieldWaitTime)) * 125);
                float C = 88 * (_gclkUnitCycle);
                float E = 2 * (_gclkUnitCycle);
                // A zero refresh count is routed to the catch, which logs and returns 0.
                if (_refNumPerVs == 0)
                {
                    throw new DivideByZeroException();
                }
                return (int)(((A - C) / _refNumPerVs - E) / _scanCount / (_gclkUnitCycle) - _lineOpUnitNumPerScan);

            }
            catch (DivideByZeroException ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "ICND1068_ND芯片计算参数错误", Content = "Function = GetTotalGclkUnitNumPerScan, Exception=" + ex.StackTrace, ErrLevel = ErrLevel.Error });
                return 0;
            }
        }

        /// <summary>
        /// Uses a fixed cycle of 8 and the fields _shiftNumPerSubField, _scanCount and dclkMode,
        /// not the card's cycle. The final x8 cancels the /8, so the result is 1000 over (per-unit
        /// period x mode), rounded to 2 places. At 60 Hz, preset 0, 16 shifts and 32 scans,
        /// 16,666,666.7 / 8452 = 1971.9, which gives 0.51.
        /// </summary>
        public double GetDclkFreMin(ReceiverCard receiverCard, float filedRate)
        {
            if (filedRate <= 0)
            {
                filedRate = 60;
            }

            // Scaled up by 1000 here, unlike in SetPreNumer, to match the 10^9 / rate term.
            uint preOutTime = receiverCard.ConstData.CapabilityParam.BlankOptPreSet * 1000;
            int dclkUnitCycle = 8;
            double dclkFreMin = (Math.Pow(10, 9) / filedRate - preOutTime) / (114 + 5 * _shiftNumPerSubField + 16 * _scanCount * _shiftNumPerSubField + _scanCount * 2 + 2) * dclkMode / dclkUnitCycle;

            return Math.Round((1 / (dclkFreMin * 8) * 1000), 2);
        }

        /// <summary>
        /// Takes the field ticks without the blank preset and subtracts (116 + 6 x shifts) DCLKs.
        /// It then divides by the scan count, subtracts 2 DCLKs and divides by 16 DCLKs per unit;
        /// the divisions by dclkMode are integer. With cycle 8, 16 shifts and 32 scans, (2,070,833
        /// - 1696)/32 - 16 = 64,644.5, and / 128 gives 505.
        /// </summary>
        public int GetTotalUnitNumPerSubfield()
        {
            try
            {
                float A = (float)((1000.0f * (_fieldPeriod - _fieldWaitTime)) * 125);
                float C = ((116 + _shiftNumPerSubField * 6) * (_dclkUnitCycle / dclkMode));
                float E = 2 * (_dclkUnitCycle / dclkMode);
                _totalUnitNumPerSubField = (int)(((A - C) / _scanCount - E) / ((16 * _dclkUnitCycle) / (dclkMode)));
                return _totalUnitNumPerSubField;
            }
            catch (DivideByZeroException ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "ICND1068_ND芯片计算参数错误", Content = "Function = GetTotalUnitNumPerSubField, Exception=" + ex.StackTrace, ErrLevel = ErrLevel.Error });
                return 0;
            }
        }
        /// <summary>
        /// Ratio m / (n x v) from register 0x03 and 0x02 Red bits 4..0 and register 0x04 Red bits
        /// 1..0 (3 counts as 4). A zero product is replaced by 1, so the division never fails. For
        /// example, m 8, n 4, v 1 gives 2, and m 4, n 4, v 2 gives 0.5.
        /// </summary>
        public static float GetPMN(ReceiverCard receiverCard)
        {
            RegValueGroup[] registerGroups = receiverCard.ConstData.ChipRegisterGroups;
            int m = (int)UIntOperation.GetBitsValue(registerGroups[0x3].Red, 4, 0);
            int n = (int)UIntOperation.GetBitsValue(registerGroups[0x2].Red, 4, 0);
            int v = (int)UIntOperation.GetBitsValue(registerGroups[0x4].Red, 1, 0);
            v = v == 3 ? 4 : v;
            int nxv = n * v == 0 ? 1 : n * v;
            return (float)m / (float)nxv * 1.0f;
        }

        public string GetGclkFreq(ReceiverCard receiverCard, float dclkFreq)
        {
            // 25 with a ratio of 2 gives "50.00MHz"; "f2" follows the current culture.
            return (dclkFreq * GetPMN(receiverCard)).ToString("f2") + "MHz";
        }

        /// <summary>
        /// Whole part of T1 in DCLK cycles; T1 3.4 with cycle 8 gives 24.
        /// </summary>
        public ushort GetOeScanExternTime(float vsFreq)
        {
            float t1 = GetT1(vsFreq);
            int ts = (int)Math.Floor(t1);
            return (ushort)(ts * _dclkUnitCycle);
        }

        /// <summary>
        /// Fraction of T1 times the scan count, floored, in DCLK cycles; T1 3.4 with 32 scans gives
        /// 12.8, so 12 x 8 = 96.
        /// </summary>
        public ushort GetOeRefExternTime(float vsFreq)
        {
            float t1 = GetT1(vsFreq);
            int ts = (int)Math.Floor(t1);
            float td = t1 - ts;
            float r = td * this._scanCount;
            int s = (int)Math.Floor(r);
            return (ushort)(s * _dclkUnitCycle);
        }

        /// <summary>
        /// The argument is used as a field period in milliseconds, and UpdateCapability passes
        /// _fieldPeriod. T1 is the ticks left after C and _refNumPerVs refreshes of (D x scans +
        /// E), shared over scans x refreshes in DCLK units. D reads TotalGclkUintCountPerScan,
        /// which UpdateCapability writes just before. For example, 7,745 leftover ticks over 32 x
        /// 83 x 8 gives about 0.36.
        /// </summary>
        public float GetT1(float vsFreq)
        {
            float A = 1000.0f * (vsFreq - this._blankOptPreSet - this._fieldWaitTime) * 125;
            /* 设置场净空时间- 场预输出前90个DCLK时间 ，88 + 2(DCLK 做 GLK用) = 90*/
            float C = 88 * this._dclkUnitCycle;
            /* 2代表格数，dclkServers指一个dclk相当于几个dclk的意思，如当P等于0.5的时候，0.5个DCLK可以描绘1个GCLK, 我们以1个DCLK可以描绘2个GCLK,*/
            float D = ((this._lineOpUnitNumPerScan + (long)_receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan) * this._dclkUnitCycle);
            /* 指当前的1扫，前后2个DCLK模拟人眼视觉扫描按键上的描绘,即等画面真正扫描之前，先用设置的内部时钟速度，模拟于人眼视觉的扫描，*/
            float E = 2 * this._dclkUnitCycle;
            try
            {
                // A zero refresh count goes to the catch, which logs any exception and returns 0.
                if (this._refNumPerVs == 0)
                {
                    throw new DivideByZeroException();
                }
                float T1 = (A - C - (D * this._scanCount + E) * this._refNumPerVs) / (this._scanCount * this._refNumPerVs * this._dclkUnitCycle);
                return T1;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "ICND1068_ND 公式计算异常", Content = "Function = GetT1, ex = $" + ex.StackTrace, ErrLevel = ErrLevel.Error });
                return 0;
            }
        }

        /// <summary>
        /// BlankTime in DCLK units minus (2 + floor(6 / PMN)), raised to at least 2, or 0 on any
        /// exception. With 13 units, PMN 2 gives 13 - 5 = 8; PMN 0.5 gives -1, which is raised to
        /// 2.
        /// </summary>
        public int GetLineOpUnitNumPerScan(ReceiverCard receiverCard)
        {
            try
            {
                var blackNumPerScan = (int)Math.Ceiling(receiverCard.ConstData.DecodeParamCBB.BlankTime / (double)receiverCard.ConstData.CapabilityParam.DclkUnitCycle);

                int lineOpUnitNumPerScan = (int)(blackNumPerScan - (2 + Math.Floor(6 / GetPMN(receiverCard))));
                lineOpUnitNumPerScan = lineOpUnitNumPerScan >= 2 ? lineOpUnitNumPerScan : 2;
                return lineOpUnitNumPerScan;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "公式计算异常", Content = "Function = GetLineOpUnitNumPerScan, ex = $" + ex.StackTrace, ErrLevel = ErrLevel.Error });
                return 0;
            }
        }

        /// <summary>
        /// Needs param[0] to be a ReceiverCard and param[1] a boxed float; a boxed double fails the
        /// unboxing cast. With fewer than two entries it logs and returns null, otherwise it
        /// returns true.
        /// </summary>
        public object UpdateCapability<T>(params object[] param)
        {
            if (param == null || param.Length < 2)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "ICND1068_ND传参错误", Content = "Function = UpdateCapability", ErrLevel = ErrLevel.Error });
                return null;
            }
            // Assigned here as well, so the field holds the card even when SetPreNumer returns
            // early.
            _receiverCard = (ReceiverCard)param[0];
            float vsFreq = (float)param[1];
            SetPreNumer(_receiverCard, vsFreq);


            // Replaces the shift count read by SetPreNumer before GetTotalUnitNumPerSubfield uses
            // it.
            _shiftNumPerSubField = ChipCaculatorHelper.GetShiftUnitCount(_receiverCard);
            _receiverCard.ConstData.CapabilityParam.ShiftUnitCount = (uint)_shiftNumPerSubField;

            _receiverCard.ConstData.CapabilityParam.TotalUnitCount = (uint)GetTotalUnitNumPerSubfield();
            // 505 units gives 502.
            _maxUnitNumPerScan = _totalUnitNumPerSubField - 3;

            // Must come before GetGclkUnitNumPerScan, which divides by _R.
            _R = Chip_ICND1068_ND_Caculator.GetPMN(_receiverCard);
            _gclkNumPerScan = GetGclkNumPerScanfloat(_receiverCard);
            _receiverCard.ConstData.CapabilityParam.GclkCountPerScan = (uint)GetGclkUnitNumPerScan(_receiverCard);


            // Uses _gclkUnitNumPerScan from the line above and also sets _littleRefNumPerVs for
            // GetGrayDepth.
            _receiverCard.ConstData.CapabilityParam.RefNumPerVs = (uint)GetRefNumPerVs(_receiverCard);
            // The ushort cast keeps only the low 16 bits; GetT1 later reads this stored value.
            _receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan = (uint)(ushort)GetTotalGclkUnitNumPerScan();
            _receiverCard.ConstData.CapabilityParam.BrightEfficiency = GetBrightEfficiency();
            _receiverCard.ConstData.CapabilityParam.GrayDepth = (uint)GetGrayDepth(_receiverCard);
            _receiverCard.ConstData.CapabilityParam.GclkUnitCycle = _receiverCard.ConstData.CapabilityParam.DclkUnitCycle;
            // The OE extension times are computed only when this flag is on, both from GetT1 with
            // the field period.
            if (ConstFunctionList.Instance.IsSupportScanP615)
            {
                _receiverCard.ConstData.CapabilityParam.OeScanExternTime = GetOeScanExternTime(_fieldPeriod);
                _receiverCard.ConstData.CapabilityParam.OeRefExternTime = GetOeRefExternTime(_fieldPeriod);
            }

            return true;
        }
    }

}
