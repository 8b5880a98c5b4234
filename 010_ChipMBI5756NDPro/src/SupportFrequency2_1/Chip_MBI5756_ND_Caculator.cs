/*
 * Derives MBI5756_ND driver-chip timing capabilities from a receiver card's register groups and
 * constant data, and writes the results back into the card's CapabilityParam. UpdateCapability is
 * the entry point. It caches the card and frame rate through SetPreNumer, sets one register bit,
 * and then calls the calculators in a fixed order. Several calculators read private fields that
 * earlier steps fill: _totalUnitNumPerSubField, _gclkNumPerScan, _refNumPerVs, _vsDelay and
 * _blackingTime. Calling them out of that order gives results based on stale or default values.
 * Most public getters fall back to the cached card when passed null and return 0 when the card or
 * the needed register group is missing.
 */
using Common.Log;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
using System;

namespace Chip_MBI5756_ND_Pro.SupportFrequency2_1 {
    /// <summary>
    /// Holds per-card state between calls, so one instance should be updated for a single card at a
    /// time; the getters that take an optional card still read cached fields such as _blackingTime.
    /// </summary>
    internal class Chip_MBI5756_ND_Caculator : ChipCommon.Interfaces.IUpdateCapability, ChipCommon.Interfaces.ICommonCaculator {

        #region 字段
        /// <summary>
        /// Fallback card for every getter whose receiverCard argument is null; set by SetPreNumer
        /// and by UpdateCapability.
        /// </summary>
        private ReceiverCard _receiverCard;

        /// <summary>
        /// Either 1 or 2; GetDclkFreMin multiplies its per-unit time by it, so mode 2 halves the
        /// reported minimum DCLK frequency.
        /// </summary>
        protected int dclkMode = 1;

        // DCLK单位时钟周期
        private byte _dclkUnitCycle;

        // 扫描行数
        private int _scanCount;

        // 场周期（单位：ms）
        private float _fieldPeriod;

        // gclk数量
        protected float _gclkNumPerScan;

        // 场等待时间（单位：毫秒）
        private float _fieldWaitTime;

        /// <summary>
        /// Stays 0 until UpdateCapability calls GetVsDelay, so GetTotalGclkUnitNumPerScan called
        /// earlier uses no VS delay in its sfcsp term.
        /// </summary>
        private int _vsDelay = 0;

        // Ref个数
        private int _refNumPerVs;

        // 每场下移单元数
        private int _shiftNumPerSubField;

        // 消影时间
        private int _blackingTime;

        // 行操控单元数
        private int _lineOpUnitNumPerScan;

        // Blanking
        protected float _blankOptPreSet;

        //每场单元数
        protected int _totalUnitNumPerSubField;

        // 最大单元数
        protected int _maxUnitNumPerScan;

        // 每扫 gclk 单元数
        protected int _gclkUnitNumPerScan;

        #endregion

        /// <summary>
        /// 设置计算参数
        /// </summary>
        /// <param name="receiverCard">接收卡数据</param>
        /// <param name="vsFreq">刷新率</param>
        public void SetPreNumer(ReceiverCard receiverCard, float vsFreq) {
            // Without at least one module entry there is no scan type, so all cached fields keep
            // their previous values.
            if (receiverCard?.ConstData?.CabinetConstructionInfo?.ModuleInfos == null || receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.Length == 0) {
                return;
            }
            _receiverCard = receiverCard;
            // DriverDclkMode 1 selects doubled DCLK mode (2); every other value gives 1.
            dclkMode = _receiverCard.Scanboard02Info.DriverDclkMode == 1 ? 2 : 1;
            _fieldWaitTime = 0.1f;
            _shiftNumPerSubField = (int)receiverCard.ConstData.CapabilityParam.ShiftUnitCount;
            // Field period in milliseconds, e.g. 60 Hz gives 1000 / 60 ≈ 16.667.
            _fieldPeriod = 1000 / vsFreq;
            _scanCount = (int)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            _dclkUnitCycle = (byte)receiverCard.ConstData.CapabilityParam.DclkUnitCycle;
            _lineOpUnitNumPerScan = GetLineOpUnitNumPerScan(_receiverCard);
            _refNumPerVs = (int)receiverCard.ConstData.CapabilityParam.RefNumPerVs;
            // Blanking time expressed in DCLK units, rounded up, e.g. BlankTime 100 with unit
            // cycle 4 gives 25; GetVsDelay reads this cached value.
            _blackingTime = (int)Math.Ceiling((double)receiverCard.ConstData.DecodeParamCBB.BlankTime / _dclkUnitCycle);
            // Scaled down by 1000 because GetTotalGclkUnitNumPerScan subtracts it directly from
            // _fieldPeriod.
            _blankOptPreSet = receiverCard.ConstData.CapabilityParam.BlankOptPreSet / 1000f;
        }

        /// <summary>
        /// 获取亮度效率
        /// </summary>
        /// <returns>亮度效率值</returns>
        public float GetBrightEfficiency() {
            // Reciprocal of the field period scaled by 10^6, e.g. 16.667 ms gives 1 / 16,666,667.
            float clk = Convert.ToSingle(1f / (_fieldPeriod * 1000000));
            int m = _refNumPerVs;
            // Needs _gclkNumPerScan and _refNumPerVs from UpdateCapability. Example: 256 × 2 / 16
            // = 32, then 32 × 32 scans × 64 refs × 4 × 8 = 2,097,152, which multiplied by clk
            // gives about 0.1258.
            float bright = (_gclkNumPerScan * GetGValue(_receiverCard) / GetMValue(_receiverCard)) * _scanCount * m * _dclkUnitCycle * 8;
            float brightEfficiency = clk * bright;
            return brightEfficiency;
        }

        /// <summary>
        /// 获取每扫描周期的Gclk个数
        /// </summary>
        /// <param name="receiverCard">接收卡数据</param>
        /// <returns>Gclk个数</returns>
        public int GetGclkNumPerScan(ReceiverCard receiverCard) {
            byte grayDepth = GetGrayDepth(receiverCard);
            // The flag is the inverse of the double-refresh bit, so the larger count applies when
            // that bit is 0, e.g. depth 14 with the bit clear gives 512.
            bool dobleRefresh = !GetDoubleRefresh(receiverCard);
            int gclkNum;
            switch (grayDepth) {
                case 13:
                    gclkNum = dobleRefresh ? 256 : 128;
                    break;
                case 14:
                    gclkNum = dobleRefresh ? 512 : 256;
                    break;
                case 15:
                case 16:
                    gclkNum = dobleRefresh ? 1024 : 512;
                    break;
                default:
                    gclkNum = 128;  // 默认值
                    break;
            }

            return gclkNum;
        }

        /// <summary>
        /// 获取每扫描周期的Gclk最小单元个数
        /// </summary>
        /// <param name="receiverCard">接收卡数据</param>
        /// <returns>Gclk最小单元个数</returns>
        public int GetGclkUnitNumPerScan(ReceiverCard receiverCard) {
            int shadowTime = GetShadowEliminationTime(receiverCard);
            int gradientTime = GetGradientTransTime(receiverCard);
            int gclkNumPerScan = GetGclkNumPerScan(receiverCard);
            int wTime = GetNwaitTime(receiverCard);
            // Bits 4..0 of group 7 red are added as an extra unit count alongside the timing
            // terms.
            uint red4 = UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[7].Red, 4, 0);
            int M = GetMValue(receiverCard);
            int G = GetGValue(receiverCard);
            // The summed units are scaled by G / M and rounded up, e.g. (3 + 3 + 0 + 256 + 0) × 2
            // / 16 = 32.75 gives 33.
            double gclkUnitNumPerScan = (double)(shadowTime + gradientTime + red4 + gclkNumPerScan + wTime) * G / M;
            return (int)Math.Ceiling(gclkUnitNumPerScan);
        }

        /// <summary>
        /// 获取灰度等级
        /// </summary>
        /// <param name="receiverCard">接收卡数据</param>
        /// <returns>灰度等级值</returns>
        public byte GetGrayDepth(ReceiverCard receiverCard) {
            byte bit15 = (byte)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[1].Red, 14, 14);
            byte bit8 = (byte)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0].Green, 7, 7);
            // Because & binds tighter than |, this is (bit15 << 1) | (bit8 & 1), giving 0..3; e.g.
            // bit15 = 1 and bit8 = 0 gives 2, so the depth is 14.
            int grayDepth1 = (bit15 << 1) | bit8 & 0x01;
            // Subtracting from 16 maps codes 0..3 to depths 16..13; the clamps below keep the
            // result inside 13..16.
            byte grayDepth = (byte)(16 - grayDepth1);
            if (grayDepth < 13) {
                grayDepth = 13;
            }
            if (grayDepth > 16) {
                grayDepth = 16;
            }
            return grayDepth;
        }

        /// <summary>
        /// 获取M1 tran cnt 的数字
        /// </summary>
        public int GetM1TranCntNum() {
            // Fixed transfer counts for this chip: M1 is always 0 and M2 is always 3.
            return 0;
        }

        /// <summary>
        /// 获取M2 tran cnt 的数字
        /// </summary>
        public int GetM2TranCntNum() {
            return 3;
        }

        /// <summary>
        /// 获取每场所需的 Ref 个数
        /// </summary>
        /// <param name="receiverCard">接收卡数据</param>
        /// <returns>Ref的个数</returns>
        public int GetRefNumPerVs(ReceiverCard receiverCard) {
            // Result is also stored in _refNumPerVs, which GetTotalGclkUnitNumPerScan and
            // GetBrightEfficiency read afterwards.
            try {
                byte grayDepth = GetGrayDepth(receiverCard);
                bool doubleRefresh = GetDoubleRefresh(receiverCard);

                int VSref;
                switch (grayDepth) {
                    case 13:
                    case 14:
                    case 15:
                        // Here the double-refresh bit is used directly, so setting it doubles the
                        // base Ref count, e.g. depth 16 gives 128 instead of 64.
                        VSref = doubleRefresh ? 64 : 32;
                        break;
                    case 16:
                        VSref = doubleRefresh ? 128 : 64;
                        break;
                    default:
                        VSref = 32;  // 默认值
                        break;
                }

                int NaddScan = GetAdaptiveRefreshNum(receiverCard);
                // The mode depends on group 8 bit 11, which UpdateRefMode writes, so the result
                // changes once UpdateRefMode has run.
                if (IsDisplayFrameDataMode1nd2(out uint mode, receiverCard)) {
                    int K = GetKValue(receiverCard);
                    // In frame-data modes the adaptive count joins the base before multiplying by
                    // K. Example: (64 + 3) × 2 = 134; mode 1 then also adds NaddScr.
                    VSref = (VSref + NaddScan) * K;
                    if (mode == 1) {
                        int NaddScr = GetNaddScrValue(receiverCard);
                        VSref = VSref + NaddScr;
                    }
                } else {
                    VSref = VSref + NaddScan;
                }
                _refNumPerVs = VSref;
                return _refNumPerVs;
            } catch (DivideByZeroException ex) {
                LogHelper.WriteLog(new MsgInfo() {
                    Caption = "MBI5756_ND芯片计算参数错误",
                    Content = "Function = GetRefNumPerVs, Exception=" + ex.StackTrace,
                    ErrLevel = ErrLevel.Warning
                });
                return 0;
            }
        }

        /// <summary>
        /// 获取一场中的行最小单元数
        /// </summary>
        /// <returns>行最小单元数</returns>
        public int GetTotalGclkUnitNumPerScan() {
            try {
                // Usable field time, after blanking and wait time, scaled by 125,000. Example:
                // (16.667 − 0.1 − 0.1) × 125,000 ≈ 2,058,333.
                float minPeriod = 125 * (_fieldPeriod - _blankOptPreSet - _fieldWaitTime) * 1000;
                float sfcsp = (16 + _vsDelay + 4) * _dclkUnitCycle;
                float tMinNonGclk = 2 * _dclkUnitCycle;
                // Example with dclk 4, vsDelay 0, 64 refs, 32 scans and 2 line units: ((2,058,333
                // − 80) / 64 − 8) / 32 / 4 − 2 ≈ 249.19, truncated to 249.
                float totalGclkUnitNumPerScan = ((minPeriod - sfcsp) / _refNumPerVs - tMinNonGclk) / _scanCount / _dclkUnitCycle - _lineOpUnitNumPerScan;
                return (int)totalGclkUnitNumPerScan;
            } catch (DivideByZeroException ex) {
                LogHelper.WriteLog(new MsgInfo() {
                    Caption = "MBI5756_ND芯片计算参数错误",
                    Content = "Function = GetTotalGclkUnitNumPerScan, Exception=" + ex.StackTrace,
                    ErrLevel = ErrLevel.Warning
                });
                return 0;
            }
        }

        /// <summary>
        /// 计算DCLK最小频率(MHz)
        /// </summary>
        /// <param name="receiverCard">接收卡数据</param>
        /// <param name="filedRate">场频率</param>
        /// <returns>DCLK最小频率</returns>
        public double GetDclkFreMin(ReceiverCard receiverCard, float filedRate) {
            // A zero or negative rate falls back to 60 Hz instead of dividing by it.
            if (filedRate <= 0) {
                filedRate = 60;
            }
            uint tMinChange = receiverCard.ConstData.CapabilityParam.BlankOptPreSet * 1000;
            int tShadow = 8;
            // Uses the cached shift and scan counts, so SetPreNumer must have run. Example at 60
            // Hz with shift 4, scan 32 and blank 0: 16,666,667 / (114 + 24 + 2048 + 64 + 2 = 2252)
            // / 8 ≈ 925.1.
            double tMinNonGclk = (Math.Pow(10, 9) / filedRate - tMinChange) / (114 + 6 * _shiftNumPerSubField + 16 * _scanCount * _shiftNumPerSubField + _scanCount * 2 + 2) * dclkMode / tShadow;
            // Converts the unit time to MHz, rounded to two decimals, e.g. 1 / (925.1 × 8) × 1000
            // ≈ 0.14.
            return Math.Round(1 / (tMinNonGclk * 8) * 1000, 2);
        }

        /// <summary>
        /// 每场下移单元数
        /// </summary>
        /// <returns>获取每场下移的单元数</returns>
        public int GetTotalUnitNumPerSubfield() {
            try {
                // Unlike GetTotalGclkUnitNumPerScan, only the wait time is removed here, not the
                // blanking preset.
                float minPeriod = 125 * (_fieldPeriod - _fieldWaitTime) * 1000;
                float sfcsp = (34 + _shiftNumPerSubField) * _dclkUnitCycle;
                float tMinNonGclk = 2 * _dclkUnitCycle;
                // Example: field 16.667, dclk 4, shift 4, 32 scans gives ((2,070,833 − 152) / 32 −
                // 8) / 16 − 4 ≈ 4039. The value is cached for _maxUnitNumPerScan.
                float totalUnitNumPerScan = ((minPeriod - sfcsp) / _scanCount - tMinNonGclk) / 16 - _dclkUnitCycle;
                _totalUnitNumPerSubField = (int)totalUnitNumPerScan;
                return _totalUnitNumPerSubField;
            } catch (DivideByZeroException ex) {
                LogHelper.WriteLog(new MsgInfo() {
                    Caption = "MBI5756_ND芯片计算参数错误",
                    Content = "Function = GetTotalUnitNumPerSubField, Exception=" + ex.StackTrace,
                    ErrLevel = ErrLevel.Warning
                });
                return 0;
            }
        }

        /// <summary>
        /// 计算gclk频率
        /// </summary>
        /// <param name="dclkFreq">DCLK频率</param>
        /// <param name="receiverCard">接收卡数据,为空则按照当前芯片参数进行计算</param>
        /// <returns>gclk频率,单位MHz,字符串格式</returns>
        public string GetGclkFreq(float dclkFreq, ReceiverCard receiverCard = null) {
            ReceiverCard tempCard = receiverCard ?? this._receiverCard;
            // GCLK frequency is DCLK × M / G, e.g. 25 × 12 / 2 gives "150.00MHz".
            return (dclkFreq * GetMValue(tempCard) / GetGValue(tempCard)).ToString("f2") + "MHz";
        }

        /// <summary>
        /// 获取行操作单元数
        /// </summary>
        /// <param name="receiverCard">接收卡数据</param>
        /// <returns>行操作单元数</returns>
        public int GetLineOpUnitNumPerScan(ReceiverCard receiverCard) {
            try {
                int M = GetMValue(receiverCard);
                if (M == 0) {
                    return 0;
                }

                int G = GetGValue(receiverCard);
                // Group 10 red bits 9..0 converted into DCLK units by integer G / M division, e.g.
                // 60 × 2 / 12 = 10.
                long dGclkNum = ((long)(UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[10].Red, 9, 0)
                    + 0) * G) / M;
                // Computed from the card directly rather than from _blackingTime, because
                // SetPreNumer calls this before that field is set.
                int D = (int)Math.Ceiling((double)receiverCard.ConstData.DecodeParamCBB.BlankTime / receiverCard.ConstData.CapabilityParam.DclkUnitCycle);
                int lineOpUnitNumPerScan = (int)(D - dGclkNum);
                // Never below 2 on success, e.g. 25 − 10 = 15 stays, while 25 − 30 becomes 2.
                lineOpUnitNumPerScan = lineOpUnitNumPerScan >= 2 ? lineOpUnitNumPerScan : 2;
                return lineOpUnitNumPerScan;
            } catch (Exception ex) {
                LogHelper.WriteLog(new MsgInfo() {
                    Caption = "公式计算异常",
                    Content = "Function = GetLineOpUnitNumPerScan, ex = $" + ex.StackTrace,
                    ErrLevel = ErrLevel.Warning
                });
                // Any failure, such as a missing register group, yields 0, which is below the
                // minimum of 2 returned on success.
                return 0;
            }
        }

        /// <summary>
        /// 获取M值
        /// </summary>
        /// <param name="receiverCard">接收卡数据,为空则按照当前芯片参数进行计算</param>
        /// <returns>M值</returns>
        public int GetMValue(ReceiverCard receiverCard = null) {
            ReceiverCard tempCard = receiverCard ?? this._receiverCard;
            if (tempCard == null || (tempCard.ConstData?.ChipRegisterGroups?.Length ?? 0) <= 13) {
                return 0;
            }
            // Bits 3..1 of group 13 red select M through RegToUIvalueForM.
            uint mBits = UIntOperation.GetBitsValue(tempCard.ConstData.ChipRegisterGroups[13].Red, 3, 1);
            return RegToUIvalueForM(mBits);
        }

        /// <summary>
        /// 获取G值
        /// </summary>
        /// <param name="receiverCard">接收卡数据,为空则按照当前芯片参数进行计算</param>
        /// <returns>G值</returns>
        public int GetGValue(ReceiverCard receiverCard = null) {
            ReceiverCard tempCard = receiverCard ?? this._receiverCard;
            if (tempCard == null || (tempCard.ConstData?.ChipRegisterGroups?.Length ?? 0) <= 7) {
                return 0;
            }
            // The +1 makes G range over 1..8, so G itself is never zero when the register is
            // present.
            int gBits = (int)UIntOperation.GetBitsValue(tempCard.ConstData.ChipRegisterGroups[7].Red, 10, 8) + 1;
            return gBits;
        }

        private bool GetDoubleRefresh(ReceiverCard receiverCard = null) {
            return this.GetDoubleRefreshNum(receiverCard) == 1;
        }

        /// <summary>
        /// 获取双刷模式
        /// </summary>
        public int GetDoubleRefreshNum(ReceiverCard receiverCard = null) {
            ReceiverCard tempCard = receiverCard ?? this._receiverCard;
            if (tempCard == null || (tempCard.ConstData?.ChipRegisterGroups?.Length ?? 0) <= 1) {
                return 0;
            }
            // Bit 10 of group 1 red is the double-refresh flag; GetDoubleRefresh treats only 1 as
            // on.
            int doubleRefreshNum = (int)UIntOperation.GetBitsValue(tempCard.ConstData.ChipRegisterGroups[1].Red, 10, 10);
            return doubleRefreshNum;
        }

        /// <summary>
        /// 判断是否为高级功能
        /// </summary>
        /// <param name="receiverCard">接收卡数据</param>
        /// <returns>是否为高级功能</returns>
        public bool IsAdvanceFunction(ReceiverCard receiverCard = null) {
            ReceiverCard tempCard = receiverCard ?? _receiverCard;
            if (tempCard == null || (tempCard.ConstData?.ChipRegisterGroups?.Length ?? 0) <= 1) {
                return false;
            }
            // True when group 1 bits 12..11 are zero or when group 8 bits 10..9 are zero, the
            // latter meaning K = 1.
            return UIntOperation.GetBitsValue(tempCard.ConstData.ChipRegisterGroups[1].Red, 12, 11) == 0 || (UIntOperation.GetBitsValue(tempCard.ConstData.ChipRegisterGroups[8].Red, 10, 9) == 0);
        }

        /// <summary>
        /// 判断是否帧数据显示模式1或者模式2
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="receiverCard"></param>
        /// <returns>是否帧数据显示模式1或者模式2</returns>
        public bool IsDisplayFrameDataMode1nd2(out uint mode, ReceiverCard receiverCard = null) {
            ReceiverCard tempCard = receiverCard ?? this._receiverCard;
            if (tempCard == null || (tempCard.ConstData?.ChipRegisterGroups?.Length ?? 0) <= 8) {
                mode = 1;
                return false;
            }
            uint bit11 = UIntOperation.GetBitsValue(tempCard.ConstData.ChipRegisterGroups[8].Red, 11, 11);
            uint bit7 = UIntOperation.GetBitsValue(tempCard.ConstData.ChipRegisterGroups[7].Red, 7, 7);
            // Group 8 bit 11 is the high bit and group 7 bit 7 the low bit; e.g. 1 and 0 give mode
            // 2, which counts as a frame-data mode.
            mode = (bit11 << 1) | (bit7 & 0x01);

            return mode == 1 || mode == 2;
        }

        /// <summary>
        /// 获取帧数据显示 moden<K\>
        /// </summary>
        public int GetKValue(ReceiverCard receiverCard = null) {
            ReceiverCard tempCard = receiverCard ?? this._receiverCard;
            if (tempCard == null || (tempCard.ConstData?.ChipRegisterGroups?.Length ?? 0) <= 8) {
                return 0;
            }
            // K ranges over 1..4 from the two-bit field plus one.
            int KValue = (int)UIntOperation.GetBitsValue(tempCard.ConstData.ChipRegisterGroups[8].Red, 10, 9) + 1;
            return KValue;
        }

        /// <summary>
        /// 获取每场插入纠错的计数值 NaddScr
        /// </summary>
        public int GetNaddScrValue(ReceiverCard receiverCard = null) {
            ReceiverCard tempCard = receiverCard ?? this._receiverCard;
            if (tempCard == null || (tempCard.ConstData?.ChipRegisterGroups?.Length ?? 0) <= 2) {
                return 0;
            }
            int NaddScrValue = (int)UIntOperation.GetBitsValue(tempCard.ConstData.ChipRegisterGroups[2].VRed, 9, 0);
            return NaddScrValue;
        }

        /// <summary>
        /// 获取自动刷新数量
        /// </summary>
        /// <param name="receiverCard">接收卡数据</param>
        /// <returns>自动刷新数量</returns>
        public int GetAdaptiveRefreshNum(ReceiverCard receiverCard = null) {
            ReceiverCard tempCard = receiverCard ?? this._receiverCard;
            if (tempCard == null || (tempCard.ConstData?.ChipRegisterGroups?.Length ?? 0) <= 8) {
                return 0;
            }
            RegValueGroup[] regGroups = tempCard.ConstData.ChipRegisterGroups;
            // Packs scattered bits into one count: group 8 bit 5 is worth 64, group 8 bits 1..0
            // are worth 16/32, group 5 bit 0 is worth 8, group 5 bit 11 is worth 4, and group 1
            // bits 12..11 give 0..3. For example, 64 + 32 + 1 = 97.
            int adaptiveRefresh = (int)(
                ((int)UIntOperation.GetBitsValue(regGroups[8].Red, 5, 5) << 6) +
                ((int)UIntOperation.GetBitsValue(regGroups[8].Red, 1, 0) << 4) +
                ((int)UIntOperation.GetBitsValue(regGroups[5].Red, 0, 0) << 3) +
                ((int)UIntOperation.GetBitsValue(regGroups[5].Red, 11, 11) << 2) +
                (int)UIntOperation.GetBitsValue(regGroups[1].Red, 12, 11)
            );
            return adaptiveRefresh;
        }

        /// <summary>
        /// 获取消影时间
        /// </summary>
        /// <param name="receiverCard">接收卡数据,为空则按照当前芯片参数进行计算</param>
        /// <returns>消影时间的单元数</returns>
        public int GetShadowEliminationTime(ReceiverCard receiverCard = null) {
            ReceiverCard tempCard = receiverCard ?? _receiverCard;
            if (tempCard == null || (tempCard.ConstData?.ChipRegisterGroups?.Length ?? 0) <= 10) {
                return 0;
            }
            // A raw value of 0 maps to 3; any other raw value r maps to r + 1, e.g. 5 gives 6.
            int shadowEliminationTime = (int)(UIntOperation.GetBitsValue(tempCard.ConstData.ChipRegisterGroups[10].Red, 9, 0) == 0 ? 3 + 0 : UIntOperation.GetBitsValue(tempCard.ConstData.ChipRegisterGroups[10].Red, 9, 0) + 1);
            return shadowEliminationTime;
        }

        /// <summary>
        /// 获取灰度转化时间
        /// </summary>
        /// <param name="receiverCard">接收卡数据,为空则按照当前芯片参数进行计算</param>
        /// <returns>灰度转换时间的单元数</returns>
        public int GetGradientTransTime(ReceiverCard receiverCard = null) {
            ReceiverCard tempCard = receiverCard ?? _receiverCard;
            if (tempCard == null || (tempCard.ConstData?.ChipRegisterGroups?.Length ?? 0) <= 11) {
                return 0;
            }
            // A raw value of 3 stays 3; any other raw value r maps to r + 1, e.g. 7 gives 8.
            int gradientTransTime = (int)(UIntOperation.GetBitsValue(tempCard.ConstData.ChipRegisterGroups[11].Red, 9, 0) == 3 ? 3 + 0 : UIntOperation.GetBitsValue(tempCard.ConstData.ChipRegisterGroups[11].Red, 9, 0) + 1);
            return gradientTransTime;
        }

        /// <summary>
        /// 获取Nwait时间
        /// </summary>
        /// <param name="receiverCard">接收卡数据,为空则按照当前芯片参数进行计算</param>
        /// <returns>Nwait时间的单元数</returns>
        public int GetNwaitTime(ReceiverCard receiverCard = null) {
            ReceiverCard tempCard = receiverCard ?? _receiverCard;
            if (tempCard == null || (tempCard.ConstData?.ChipRegisterGroups?.Length ?? 0) <= 3) {
                return 0;
            }
            // Taken from VRed rather than Red, unchanged.
            int nWaitTime = (int)(UIntOperation.GetBitsValue(tempCard.ConstData.ChipRegisterGroups[3].VRed, 9, 0));
            return nWaitTime;
        }

        /// <summary>
        /// Returns 0 for a null card; unlike GetGclkNumPerScan, a set double-refresh bit gives the
        /// smaller count, e.g. depth 16 gives 64 instead of 128.
        /// </summary>
        private int GetGclkNum(ReceiverCard receiverCard) {
            if (receiverCard == null) {
                return 0;
            }
            int gclkNum;
            byte grayDepth = GetGrayDepth(receiverCard);
            bool dobleRefresh = GetDoubleRefresh(receiverCard);
            switch (grayDepth) {
                case 13:
                case 14:
                case 15:
                    gclkNum = dobleRefresh ? 32 : 64;
                    break;
                case 16:
                    gclkNum = dobleRefresh ? 64 : 128;
                    break;
                default:
                    gclkNum = 128;
                    break;
            }
            return gclkNum;
        }

        /// <summary>
        /// 获取VS延时
        /// </summary>
        /// <param name="receiverCard">接收卡数据,为空则按照当前芯片参数进行计算</param>
        /// <returns>VS延时的单元数</returns>
        public int GetVsDelay(ReceiverCard receiverCard = null) {
            ReceiverCard tempCard = receiverCard ?? _receiverCard;
            if (tempCard == null || (tempCard.ConstData?.ChipRegisterGroups?.Length ?? 0) <= 10) {
                return 0;
            }
            // Uses the cached blanking units from SetPreNumer, not the passed card.
            int shadow = _blackingTime;
            int M = GetMValue(tempCard);
            if (M == 0) {
                return 0;
            }

            int G = GetGValue(tempCard);
            long dGclkNum = ((long)(UIntOperation.GetBitsValue(tempCard.ConstData.ChipRegisterGroups[10].Red, 9, 0) + 0) * G) / M;
            // Example: (25 + 10) × 4 = 140; UpdateCapability stores this in _vsDelay for the sfcsp
            // term.
            int vsDelay = (int)(shadow + dGclkNum) * 4;
            return vsDelay;
        }

        /// <summary>
        /// 寄存器值转换为行驱动时间<M\>
        /// </summary>
        /// <param name="uiValue"></param>
        /// <returns></returns>
        public int RegToUIvalueForM(uint uiValue) {
            // Codes 0..4 map to 12 + 2 × code; larger codes pass through unchanged.
            switch (uiValue) {
                case 0:
                    return 12;
                case 1:
                    return 14;
                case 2:
                    return 16;
                case 3:
                    return 18;
                case 4:
                    return 20;
                default:
                    return (int)uiValue;
            }
        }

        private void UpdateRefMode(ReceiverCard receiverCard) {
            // 确定bit 11
            bool cond1 = GetAdaptiveRefreshNum(receiverCard) == 0;
            // Bit 11 becomes 0 only when there is no adaptive refresh and K is 1; otherwise it
            // becomes 1. The register group is changed in place on the card.
            bool cond2 = UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[8].Red, 10, 9) == 0;
            byte value = (byte)((cond1 && cond2) ? 0 : 1);
            // 设置R9的bit 11
            receiverCard.ConstData.ChipRegisterGroups[8].Red =
            UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[8].Red, 11, 11, value);
        }
        #region 实现ICommonCaculator 接口

        /// <summary>
        /// 实现更新芯片能力值
        /// </summary>
        /// <param name="param">参数集合</param>
        /// <typeparam name="T">泛型传入类,和实现接口类一致</typeparam>
        /// <returns>成功或者失败</returns>
        public object UpdateCapability<T>(params object[] param) {
            // Expects a ReceiverCard and a frame rate; returns null without changing anything when
            // they are absent.
            if (param == null || param.Length < 2) {
                LogHelper.WriteLog(new MsgInfo() {
                    Caption = "MBI5756_ND传参错误",
                    Content = "Function = UpdateCapability",
                    ErrLevel = ErrLevel.Warning
                });
                return null;
            }
            _receiverCard = (ReceiverCard)param[0];
            // Unboxing requires a boxed float; a boxed double or int throws InvalidCastException.
            float vsFreq = (float)param[1];
            SetPreNumer(_receiverCard, vsFreq);
            // Must run before GetRefNumPerVs, whose frame-data mode reads the bit written here.
            UpdateRefMode(_receiverCard);
            _shiftNumPerSubField = ChipCommon.Helper.ChipCaculatorHelper.GetShiftUnitCount(_receiverCard);
            _receiverCard.ConstData.CapabilityParam.ShiftUnitCount = (uint)_shiftNumPerSubField;
            // Uses the shift count just recomputed on the previous line, and fills
            // _totalUnitNumPerSubField for the next line.
            _receiverCard.ConstData.CapabilityParam.TotalUnitCount = (uint)GetTotalUnitNumPerSubfield();
            _maxUnitNumPerScan = _totalUnitNumPerSubField - 3;
            _gclkNumPerScan = GetGclkNumPerScan(_receiverCard);
            _receiverCard.ConstData.CapabilityParam.GclkCountPerScan = (uint)GetGclkUnitNumPerScan(_receiverCard);
            // Also refreshes _refNumPerVs, which the calls to GetTotalGclkUnitNumPerScan and
            // GetBrightEfficiency below depend on.
            _receiverCard.ConstData.CapabilityParam.RefNumPerVs = (uint)GetRefNumPerVs(_receiverCard);
            _vsDelay = GetVsDelay(_receiverCard);
            // Needs _vsDelay from the previous line. The int result is cast to ushort to fit the
            // capability field.
            _receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan = (ushort)GetTotalGclkUnitNumPerScan();
            _receiverCard.ConstData.CapabilityParam.BrightEfficiency = GetBrightEfficiency();
            // The GCLK unit cycle is set equal to the DCLK unit cycle.
            _receiverCard.ConstData.CapabilityParam.GclkUnitCycle = _receiverCard.ConstData.CapabilityParam.DclkUnitCycle;
            return true;
        }
        #endregion
    }
}
