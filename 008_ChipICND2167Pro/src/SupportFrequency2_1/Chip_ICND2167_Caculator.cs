/*
 * Derives capability values for the ICND2167 chip from a ReceiverCard's constant data and chip
 * register groups, and writes them back into CapabilityParam. UpdateCapability drives the process:
 * SetPreNumer caches the timing inputs into fields, and then the per-subfield units, PMN ratio
 * (_R), GCLK counts, refresh count, total GCLK units per scan, bright efficiency and gray depth
 * are computed in that order. Each later step reads fields that earlier steps set. Because those
 * fields are shared mutable state, calling a public helper on its own before UpdateCapability
 * leaves it reading zero defaults. Several calculators catch exceptions, log them and return 0.
 */
using System;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using Common.Log;
using Common.Params;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;

namespace Chip_ICND2167_Pro.SupportFrequency2_1
{
    /// <summary>
    /// ICND2167 参数计算器
    /// </summary>
    internal class Chip_ICND2167_Caculator : IUpdateCapability, ICommonCaculator
    {
        #region 变量

        /// <summary>
        /// 显示卡相关对象
        /// </summary>
        private ReceiverCard _receiverCard;

        /// <summary>
        /// DCLK时钟周期
        /// </summary>
        private byte _dclkUnitCycle = 0;

        /// <summary>
        /// 每个场扫描次数
        /// </summary>
        private int _scanCount = 0;

        /// <summary>
        /// 场周期,ms
        /// </summary>
        private float _fieldPeriod = 0f;

        /// <summary>
        /// 每场Ref次数
        /// </summary>
        private int _refNumPerVs = 0;

        /// <summary>
        /// 每级施放时间中移位单元计数值
        /// </summary>
        private int _shiftNumPerSubField = 0;

        /// <summary>
        /// 每行扫描时间中GCLK时钟个数
        /// </summary>
        protected float _gclkNumPerScan;

        /// <summary>
        /// 每行扫描时间中GCLK时钟个数
        /// </summary>
        protected int _gclkNumPerRef = 0;

        /// <summary>
        /// 每行扫描的GCLK单元个数
        /// </summary>
        protected int _gclkUnitNumPerScan = 0;

        /// <summary>
        /// 消隐时间对应的action时钟周期
        /// </summary>
        private int _blackingTime = 0;

        /// <summary>
        /// 场等待时间
        /// </summary>
        private float _fieldWaitTime;

        /// <summary>
        /// 消隐场预置时间
        /// </summary>
        protected float _blankOptPreSet = 0f;

        /// <summary>
        /// 目标时间shift到gclk的时间计数值单位时间
        /// </summary>
        private float _R;

        /// <summary>
        /// 每行的LP码计数值
        /// </summary>
        private int _lineOpUnitNumPerScan = 0;

        /// <summary>
        /// Set by UpdateCapability to the per-subfield total unit count minus 3.
        /// </summary>
        protected int _maxUnitNumPerScan;

        /// <summary>
        /// 每个级施放的总单元数
        /// </summary>
        protected int _totalUnitNumPerSubField = 0;

        /// <summary>
        /// 每场最小Ref次数
        /// </summary>
        private int _littleRefNumPerVs;

        /// <summary>
        /// 每场最小Ref次数
        /// </summary>
        public int LittleRefNumPerVs
        {
            // GetRefNumPerVs fills this with one less than the refresh count, so it stays 0 until
            // that method has run.
            get { return this._littleRefNumPerVs; }
        }
        #endregion

        #region ICommonCaculator 成员

        /// <summary>
        /// Caches the inputs that the other calculators read. If the card is null or has no module
        /// infos, it returns before any field changes. For example, vsFreq 60 gives _fieldPeriod ≈
        /// 16.667 ms.
        /// </summary>
        public void SetPreNumer(ReceiverCard scanBdProperty, float vsFreq)
        {
            // 配置记录项
            if (scanBdProperty == null || scanBdProperty.ConstData.CabinetConstructionInfo.ModuleInfos == null
                || scanBdProperty.ConstData.CabinetConstructionInfo.ModuleInfos.Length == 0)
            {
                return;
            }

            this._receiverCard = scanBdProperty;
            // This fixed 0.1 is subtracted from the field period in every time budget below.
            this._fieldWaitTime = 0.1f;
            _shiftNumPerSubField = (int)scanBdProperty.ConstData.CapabilityParam.ShiftUnitCount;
            _fieldPeriod = 1000.0f / vsFreq;
            // Only the first module's ScanType is used as the scan count.
            _scanCount = (int)scanBdProperty.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            _dclkUnitCycle = (byte)scanBdProperty.ConstData.CapabilityParam.DclkUnitCycle;
            _refNumPerVs = (int)scanBdProperty.ConstData.CapabilityParam.RefNumPerVs;
            // Blank time is rounded up to whole DCLK units. For example, BlankTime 50 with a cycle
            // of 8 gives ceil(6.25) = 7.
            _blackingTime = (int)Math.Ceiling(scanBdProperty.ConstData.DecodeParamCBB.BlankTime / (double)_dclkUnitCycle);
            // Divided by 1000 before GetRefNumPerVs and GetTotalGclkUnitNumPerScan subtract it
            // from _fieldPeriod.
            _blankOptPreSet = scanBdProperty.ConstData.CapabilityParam.BlankOptPreSet / 1000f;
            // UpdateCapability recomputes this value again immediately after calling SetPreNumer.
            _lineOpUnitNumPerScan = this.GetLineOpUnitNumPerScan(_receiverCard);
        }

        /// <summary>
        /// Reads _gclkNumPerScan and the _refNumPerVs that GetRefNumPerVs overwrote, so it must run
        /// after both. For example, 256 GCLKs, M/P = 1, 32 scans, 4 refreshes and a cycle of 8 give
        /// 2,097,152 / 16.667e6 ≈ 0.126.
        /// </summary>
        public float GetBrightEfficiency()
        {
            // 分频数
            int p = (int)_receiverCard.ConstData.CapabilityParam.GclkFreqP;
            int m = (int)_receiverCard.ConstData.CapabilityParam.GclkFreqM;

            // 计算
            return (float)((_gclkNumPerScan * (float)m / p * _scanCount * _refNumPerVs * 8.0f * _dclkUnitCycle) / (_fieldPeriod * Math.Pow(10, 6)));
        }

        /// <summary>
        /// The low byte of group 4 red is multiplied by 4, so a register value of 64 gives 256.
        /// </summary>
        public int GetGclkNumPerScan(ReceiverCard receiverCard)
        {
            // = GCLK_NUM[7:0]*4（PMN）
            return (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[4].Red, 7, 0) * 4;
        }

        /// <summary>
        /// Gives the same value as GetGclkNumPerScan, but as a float. UpdateCapability uses this
        /// version to fill _gclkNumPerScan.
        /// </summary>
        public float GetGclkNumPerScanfloat(ReceiverCard receiverCard)
        {
            // = GCLK_NUM[7:0]*4（PMN）
            return (float)(UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[4].Red, 7, 0) * 4);
        }

        /// <summary>
        /// Takes the largest of the three channels' low bytes, times 4. For example, r=60, g=64,
        /// b=50 gives 256.
        /// </summary>
        public int GetGclkNumPerRef(ReceiverCard receiverCard)
        {
            // = Max（GCLK_NUM[7:0]，GCLK_NUM_G[7:0]，GCLK_NUM_B[7:0]）*4（PMN）
            int r = (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[4].Red, 7, 0);
            int g = (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[4].Green, 7, 0);
            int b = (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[4].Blue, 7, 0);
            return Math.Max(Math.Max(r, g), b) * 4;
        }

        /// <summary>
        /// For each channel, four register fields are summed, divided by _R and increased by 4,
        /// then rounded up. The largest channel wins and is cached for GetRefNumPerVs. _R must be
        /// set first. For example, 10 + 64·4 + 3·2 + 4 + 5 = 281, and with _R = 2 that gives
        /// ceil(144.5) = 145.
        /// </summary>
        public int GetGclkUnitNumPerScan(ReceiverCard receiverCard)
        {
            var countRgclk = (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[19].Red, 5, 0);
            var countDgclk = (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[4].Red, 7, 0);
            var countRust = (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[8].Red, 4, 0);
            var countDst = (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[6].Red, 5, 0);

            var countGgclk = (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[19].Green, 5, 0);
            var countDgclkG = (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[4].Green, 7, 0);
            var countGust = (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[8].Green, 4, 0);
            var countGst = (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[6].Green, 5, 0);

            var countBgclk = (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[19].Blue, 5, 0);
            var countDgclkB = (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[4].Blue, 7, 0);
            var countBust = (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[8].Blue, 4, 0);
            var countBst = (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[6].Blue, 5, 0);

            // The ceiling is taken after 4 is added, so only the fraction left by the division
            // rounds up.
            var numR = (int)Math.Ceiling((countRgclk + (countDgclk * 4) + (countRust * 2) + countDst + 5) / _R + 1 + 3);
            var numG = (int)Math.Ceiling((countGgclk + (countDgclkG * 4) + (countGust * 2) + countGst + 5) / _R + 1 + 3);
            var numB = (int)Math.Ceiling((countBgclk + (countDgclkB * 4) + (countBust * 2) + countBst + 5) / _R + 1 + 3);

            _gclkUnitNumPerScan = Math.Max(Math.Max(numR, numG), numB);
            return _gclkUnitNumPerScan;
        }

        /// <summary>
        /// Builds the maximum gamma count from registers, caps it at 262143 (2^18−1) and stores it
        /// in MaxGamma. It returns the smallest bit depth from 11 to 18 whose maximum value, 2^n−1,
        /// covers that count. For example, (255+1)·64·4·2·1 = 131072 exceeds 131071, which gives
        /// 18.
        /// </summary>
        public byte GetGrayDepth(ReceiverCard receiverCard)
        {
            // Bits 3–2 select a multiplier of 1, 2, 4 or 8.
            double exp = Math.Pow(2, (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[5].Red, 3, 2));
            int ustherMode = 1;
            // The mode doubles the count when either group 8 red bit 7 or group 47 red bit 0 is
            // set.
            if (UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[8].Red, 7, 7) == 0 &&
                UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[47].Red, 0, 0) == 0)
            {
                ustherMode = 1;
            }
            else
            {
                ustherMode = 2;
            }

            int maxGamma = (int)((UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[1].Red, 7, 0) + 1) * UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[4].Red, 7, 0) * 4 * exp * ustherMode);
            // The product is cast to int before the cap is applied.
            maxGamma = maxGamma > 262143 ? 262143 : maxGamma;
            int result;

            if (maxGamma <= 2047)
            {
                result = 11;
            }
            else if (maxGamma <= 4095)
            {
                result = 12;
            }
            else if (maxGamma <= 8191)
            {
                result = 13;
            }
            else if (maxGamma <= 16383)
            {
                result = 14;
            }
            else if (maxGamma <= 32767)
            {
                result = 15;
            } 
            else if (maxGamma <= 65535)
            {
                result = 16;
            }
            else if (maxGamma <= 131071)
            {
                result = 17;
            }
            else if (maxGamma <= 262142)
            {
                result = 18;
            }
            else
            {
                result = 18;
            }

            // This is a side effect on the card: the capped count is stored even though only the
            // depth is returned.
            receiverCard.ConstData.CapabilityParam.MaxGamma = (uint)maxGamma;
            return (byte)result;
        }

        /// <summary>
        /// Splits the field budget, minus 26 fixed cycles, into whole refreshes of (GCLK units +
        /// line-op units) cycles per scanned line. For example, 16.567·125000 = 2,070,833;
        /// subtracting 208 leaves 2,070,625, and dividing by (149·8·32 = 38144) gives 54. It needs
        /// _gclkUnitNumPerScan and _lineOpUnitNumPerScan to be set already.
        /// </summary>
        public int GetRefNumPerVs(ReceiverCard receiverCard)
        {
            try
            {
                // 一个场周期微秒数
                float fieldTime = (float)125.0 * (_fieldPeriod - _blankOptPreSet - _fieldWaitTime) * 1000.0f;

                // 每次施放的固定阶段字节数,在计算时为了调试确保安全，建议多预留2个优化时钟。并舍去小数部分，输入值向下取整
                float fixStageBytes = (26) * _dclkUnitCycle;

                // 施放一行的总字节数
                float singleLineBytes = (_gclkUnitNumPerScan + _lineOpUnitNumPerScan) * _dclkUnitCycle;

                // This overwrites the shared _refNumPerVs, which GetTotalGclkUnitNumPerScan,
                // GetBrightEfficiency and GetT1 read later.
                _refNumPerVs = (int)((fieldTime - fixStageBytes) / (singleLineBytes * _scanCount));

                // 是否行倍频
                if (UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[6].Red, 6, 6) == 1 &&
                    _refNumPerVs % 2 != 0)
                {
                    _refNumPerVs--;
                }

                _littleRefNumPerVs = _refNumPerVs - 1;
                return _refNumPerVs;
            }
            catch (DivideByZeroException ex)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "ICND2167芯片计算参数错误",
                    Content = "Function = GetRefNumPerVs, Exception=" + ex.StackTrace
                });
                return 0;
            }
        }

        /// <summary>
        /// Reverses the refresh budget to find the GCLK units that fit per scan at the chosen
        /// refresh count. For example, 2,070,625 / 54 / 32 / 8 ≈ 149.78, and subtracting 4 line-op
        /// units leaves 145.
        /// </summary>
        public int GetTotalGclkUnitNumPerScan()
        {
            try
            {
                // 一个场周期微秒数
                float fieldTime = (float)125.0 * (_fieldPeriod - _blankOptPreSet - _fieldWaitTime) * 1000.0f;

                // 每次施放的固定阶段字节数
                // 计划使用26个优化字节数
                float fixStageBytes = (26) * _dclkUnitCycle;

                // The throw sends a zero refresh count to the logged return of 0 instead of a
                // float infinity.
                if (_refNumPerVs == 0)
                {
                    throw new DivideByZeroException();
                }

                float result = ((fieldTime - fixStageBytes) / _refNumPerVs / _scanCount / _dclkUnitCycle) - _lineOpUnitNumPerScan;

                return (int)result;
            }
            catch (DivideByZeroException ex)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "ICND2167芯片计算参数错误",
                    Content = "Function = GetTotalGclkUnitNumPerScan, Exception=" + ex.StackTrace
                });
                return 0;
            }
        }

        /// <summary>
        /// Unlike the refresh budget, this one does not subtract BlankOptPreSet. The fixed stage is
        /// (68 + 5·shift) cycles. With shift 16 and a cycle of 8: (2,070,833 − 1184) / 32 − 16 ≈
        /// 64,660.5, and dividing by 128 gives 505. The result is cached in
        /// _totalUnitNumPerSubField.
        /// </summary>
        public int GetTotalUnitNumPerSubfield()
        {
            try
            {
                // 一个场周期微秒数
                float fieldTime = (float)125.0 * (_fieldPeriod - _fieldWaitTime) * 1000.0f;

                // 每次施放的固定阶段字节数
                float fixStageBytes = (66 + (_shiftNumPerSubField * 5) + 2) * _dclkUnitCycle;

                // 单次施放中每行扫描所有优化字节总数
                float oneScanOpBytes = 2 * _dclkUnitCycle;

                _totalUnitNumPerSubField = (int)((((fieldTime - fixStageBytes) / _scanCount) - oneScanOpBytes) / (16 * _dclkUnitCycle));

                return _totalUnitNumPerSubField;
            }
            catch (DivideByZeroException ex)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "ICND2167芯片计算参数错误",
                    Content = "Function = GetTotalUnitNumPerSubField, Exception=" + ex.StackTrace
                });
                return 0;
            }
        }
        #endregion

        #region ICND2167 芯片--特有

        /// <summary>
        /// 获取PMN-描述目标时间与DCLK时钟计时计数值单位时间之倍数（工具界面显示的参数）
        /// </summary>
        /// <returns></returns>
        public static float GetPMN(ReceiverCard receiverCard)
        {
            // 上升沿区间
            int p = (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[2].Red, 6, 2);

            // 下降沿区间
            int m = (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[2].Red, 1, 0) - 1;
            // Bits 6–2 give p (0–31), and bits 1–0 minus one give m, which is floored at 0. n is
            // twice m.
            if (m < 0)
            {
                m = 0;
            }

            int n = (int)m * 2;

            // Both p and n are clamped to at least 1, so the division cannot be by zero. For
            // example, p=8 with bits 1–0 = 3 gives 8/4 = 2.0, and bits 1–0 of 0 or 1 make the
            // ratio simply p.
            if (p < 1)
            {
                p = 1;
            }

            if (n < 1)
            {
                n = 1;
            }

            return (float)p / (float)n;
        }

        /// <summary>
        /// DCLK和GCLK频率
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <param name="dclkFreq"></param>
        /// <returns></returns>
        public string GetGclkFreq(ReceiverCard receiverCard, float dclkFreq)
        {
            // Multiplies the DCLK frequency by PMN and by 2 raised to group 5 bits 3–2. For
            // example, 25 · 2 · 2 = 100, which is formatted with the current culture as
            // "100.00MHz".
            int pwmDivied = (int)Math.Pow(2, (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[5].Red, 3, 2));
            float pmn = dclkFreq * GetPMN(receiverCard) * pwmDivied;
            return pmn.ToString("f2") + "MHz";
        }

        /// <summary>
        /// DCLK和GCLK的频率数值--MHz
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <param name="dclkFreq"></param>
        /// <returns></returns>
        public float GetGclkFreqNum(ReceiverCard receiverCard, float dclkFreq)
        {
            // Gives the same value as GetGclkFreq, without formatting.
            int pwmDivied = (int)Math.Pow(2, (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[5].Red, 3, 2));
            float pmn = (float)(dclkFreq * GetPMN(receiverCard) * pwmDivied);
            return pmn;
        }

        /// <summary>
        /// A non-positive rate defaults to 60. The period is divided by a cycle count per field
        /// that depends on the cached shift and scan counts. For example, rate 60, preset 0, shift
        /// 16 and scan 32 give a count of 8468; 16,666,667 / 8468 ≈ 1968.2, and 1000/1968.2 rounds
        /// to 0.51.
        /// </summary>
        public double GetDclkFreMin(ReceiverCard receiverCard, float filedRate)
        {
            if (filedRate <= 0)
            {
                filedRate = 60;
            }

            // Here BlankOptPreSet is multiplied by 1000, while SetPreNumer divides the same value
            // by 1000.
            uint blankOpPreSet = receiverCard.ConstData.CapabilityParam.BlankOptPreSet * 1000;
            double dclk = (Math.Pow(10, 9) / filedRate - blankOpPreSet) / (114 + (6 * _shiftNumPerSubField) + (16 * _scanCount * _shiftNumPerSubField) + (_scanCount * 2) + 2);
            return Math.Round((1 / dclk) * 1000, 2);
        }

        /// <summary>
        /// 设置OE_SCAN_EXTERN时间
        /// </summary>
        /// <param name="vsFreq">场频率</param>
        /// <returns>OE_SCAN_EXTERN</returns>
        public ushort GetOeScanExternTime(float vsFreq)
        {
            // 2。设置OE_SCAN_EXTERN--2167比较特殊，需要设置
            // OE_SCAN_EXTERN有两个作用
            // 1.作为级扫描完成中断，到时间就触发中断，实现级平滑切换
            // 2.设置每个级余BRAM后部保护窗，防止RAM值读取切换问题
            // OE_SCAN_EXTERN = TRUNC(T1);（PMN单位）
            // T1为一级扫描内LP上升沿到下一个LP上升沿的OE_CLK的个数，限制范围48=＜T1=＜262143
            // 公式按照0方式计算
            // {获取T1的值}
            float t1 = GetT1(vsFreq);

            // { t1取整数部分,保证下一个LP一定要来}
            int iTemT1 = (int)Math.Floor(t1);

            // Only the whole part of T1 is kept, scaled by the DCLK cycle. For example, T1 12.7
            // with a cycle of 8 gives 96.
            return (ushort)(iTemT1 * _dclkUnitCycle);
        }

        /// <summary>
        /// 设置OE_REF_EXTERN时间
        /// </summary>
        /// <param name="vsFreq">场频率</param>
        /// <returns>OE_REF_EXTERN</returns>
        public ushort GetOeRefExternTime(float vsFreq)
        {
            // OE_REF_EXTERN有两个作用
            // 1.做为ref讯号提前的中断，防止RAM值读取切换问题
            // 2. Ref中断提前的时间不做要求，但是要根据OE_SCAN_EXTERN计算规则来，这个值不能比需要提前的值小
            // 为什么不能比需要提前的值小？解释：如果这个值比Ref提前的值还大，那会Ref中断提前的时间靠不住，有可能会出现视频切换时花屏现象
            // OE_REF_EXTERN =FRAC((T1-TRUNC(T1))* 4)；这里的4表示模式是4:1
            float t1 = GetT1(vsFreq);

            // Only the fractional part of T1 is used here, so this pairs with GetOeScanExternTime,
            // which uses the whole part.
            int iTemT1 = (int)Math.Floor(t1);

            // {小数部分}
            float dfTemT1 = t1 - iTemT1;

            // 此处的4代表scantype 4:1
            float dfTem = dfTemT1 * _scanCount;

            // For example, T1 12.7 with scan 32 gives 0.7·32 = 22.4, which floors to 22, and times
            // 8 gives 176.
            int iTem = (int)Math.Floor(dfTem);

            return (ushort)(iTem * _dclkUnitCycle);
        }

        /// <summary>
        /// 获取T1值 用于得到OE_END_SCAN参数
        /// </summary>
        /// <param name="vsFreq">场频率</param>
        /// <returns>T1的值</returns>
        public float GetT1(float vsFreq)
        {
            // 一个场周期微秒数
            float fieldTime = (float)125.0 * (vsFreq - _fieldWaitTime) * 1000.0f;

            // 每级固定字节 = 1 +  1 + 16+ 2 + 1 + gclk个数 + 1 + 2个优化字节
            float fixStageBytes = (21) * _dclkUnitCycle;

            // The per-line time is the blanking units plus the TotalGclkUintCountPerScan stored on
            // the card, so UpdateCapability must write that count before calling this.
            float time = (_blackingTime + _receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan) * _dclkUnitCycle;

            // 单次施放中每行扫描所有优化字节总数
            float oneScanOpBytes = 2 * _dclkUnitCycle;

            try
            {
                // Float division never throws, so a zero refresh count is thrown here to reach
                // the logged fallback.
                if (_refNumPerVs == 0)
                {
                    throw new DivideByZeroException();
                }
                // The budget, after removing the fixed stage and every refresh's scanned-line
                // cycles, is shared across scan·ref slots in DCLK units. The input fills the
                // field-time slot, and UpdateCapability passes _fieldPeriod as that input.
                float t1 = ((fieldTime - fixStageBytes - (((time * _scanCount) + oneScanOpBytes) * _refNumPerVs))) / (_scanCount * _refNumPerVs * _dclkUnitCycle);
                return t1;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "ICND2167 公式计算异常",
                    Content = "Function = GetT1, ex = $" + ex.StackTrace
                });
                return 0;
            }
        }

        /// <summary>
        /// Reads the card directly instead of the cached fields, which lets SetPreNumer call it
        /// while still caching. The result is the blank units minus (3 + floor(5/PMN)), with a
        /// floor of 2. For example, 12 units with PMN 1 give 4, and 7 units with PMN 2 give 2.
        /// </summary>
        public int GetLineOpUnitNumPerScan(ReceiverCard receiverCard)
        {
            try
            {
                int blankUnitNum = (int)Math.Ceiling(receiverCard.ConstData.DecodeParamCBB.BlankTime / (double)receiverCard.ConstData.CapabilityParam.DclkUnitCycle);
                int result = (int)(blankUnitNum - (3 + Math.Floor(5 / GetPMN(receiverCard))));

                result = result >= 2 ? result : 2;
                return result;
            }
            catch (Exception ec)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "公式计算异常",
                    Content = "Function = GetLineOpUnitNumPerScan, ex = $" + ec.StackTrace
                });
                // The exception path returns 0, which skips the floor of 2.
                return 0;
            }
        }
        #endregion

        /// <summary>
        /// param[0] must be a ReceiverCard and param[1] a boxed float. A boxed double or int fails
        /// the unboxing cast. The method returns null if fewer than two arguments are given, and
        /// true after all capability fields are written.
        /// </summary>
        public object UpdateCapability<T>(params object[] param)
        {
            if (param == null || param.Length < 2)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "ICND2167传参错误", Content = "Function = UpdateCapability"});
                return null;
            }

            this._receiverCard = (ReceiverCard)param[0];
            var value = (float)param[1];
            // If SetPreNumer returns early, the steps below run on whatever values the fields
            // already hold.
            this.SetPreNumer(this._receiverCard, value);

            // 计算GCLK等内部时钟使用的dclk个数计数值
            _lineOpUnitNumPerScan = this.GetLineOpUnitNumPerScan(_receiverCard);

            // 每级施放行时钟个数计算
            _shiftNumPerSubField = ChipCommon.Helper.ChipCaculatorHelper.GetShiftUnitCount(this._receiverCard);
            // The helper's shift count replaces the one cached by SetPreNumer, and it must be set
            // before GetTotalUnitNumPerSubfield reads it.
            this._receiverCard.ConstData.CapabilityParam.ShiftUnitCount = (uint)_shiftNumPerSubField;
            this._receiverCard.ConstData.CapabilityParam.TotalUnitCount = (uint)this.GetTotalUnitNumPerSubfield();
            // Must come after GetTotalUnitNumPerSubfield, which sets _totalUnitNumPerSubField.
            _maxUnitNumPerScan = _totalUnitNumPerSubField - 3;

            // 刷新PMN
            _R = GetPMN(this._receiverCard);

            // 刷新GCLK时钟个数
            _gclkNumPerScan = GetGclkNumPerScanfloat(this._receiverCard);

            // This order is required. GetGclkUnitNumPerScan needs _R and caches its result for
            // GetRefNumPerVs. The _refNumPerVs that GetRefNumPerVs then sets feeds
            // GetTotalGclkUnitNumPerScan and GetBrightEfficiency.
            this._receiverCard.ConstData.CapabilityParam.GclkCountPerScan = (uint)this.GetGclkUnitNumPerScan(this._receiverCard);
            this._receiverCard.ConstData.CapabilityParam.RefNumPerVs = (uint)this.GetRefNumPerVs(this._receiverCard);
            this._receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan = (ushort)this.GetTotalGclkUnitNumPerScan();

            // 计算亮度效率
            this._receiverCard.ConstData.CapabilityParam.BrightEfficiency = this.GetBrightEfficiency();
            // GetGrayDepth also writes MaxGamma on the card.
            this._receiverCard.ConstData.CapabilityParam.GrayDepth = this.GetGrayDepth(this._receiverCard);
            // GCLK units are counted in DCLK cycles, so the DCLK unit cycle is copied across.
            this._receiverCard.ConstData.CapabilityParam.GclkUnitCycle = this._receiverCard.ConstData.CapabilityParam.DclkUnitCycle;

            // 如果支持SCAN-EXTERN参数
            if (ConstFunctionList.Instance.IsSupportScanP615)
            {
                // GetT1 reads the TotalGclkUintCountPerScan written above, so these two calls must
                // stay after it.
                this._receiverCard.ConstData.CapabilityParam.OeScanExternTime = this.GetOeScanExternTime(this._fieldPeriod);
                this._receiverCard.ConstData.CapabilityParam.OeRefExternTime = this.GetOeRefExternTime(this._fieldPeriod);
            }

            return true;
        }
    }
}
