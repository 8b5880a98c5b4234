/*
 * Computes timing and gray-depth capabilities for a CFD635_ND driver chip from a receiver card's
 * constant data and a field frequency, and writes them back into the card's CapabilityParam.
 * UpdateCapability is the entry point: it stores the card, derives shared state (field period,
 * scan count, DCLK unit cycle, blanking and preset times) through SetPreNumer, replaces the shift
 * count, then runs the calculators and stores each result. The subfield, reference-count and
 * per-scan calculators split a field budget of 125 units per microsecond into command load,
 * preamble and per-scan-line slices. N and M register fields scale GCLK counts against DCLK.
 * Methods without a card parameter read the stored card and fields, so SetPreNumer or
 * UpdateCapability must run first.
 */
using System;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using Common.Log;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
namespace Chip_CFD635_ND_Pro.SupportFrequency2_1
{
    internal class Chip_CFD635_ND_Caculator : IUpdateCapability,ICommonCaculator
    {
         
        /// <summary>
        /// Card last passed to SetPreNumer or UpdateCapability; the parameterless calculators read
        /// registers from it, and GetGclkFreq and GetMaxGamma write results back into it.
        /// </summary>
        private ReceiverCard _receiverCard;
         
        /// <summary>
        /// DCLK unit cycle truncated to a byte; it multiplies unit counts throughout and divides
        /// the blanking time in SetPreNumer.
        /// </summary>
        private Byte _dclkUnitCycle = 0;
        /// <summary>
        /// Scan type of the first module only, used as the number of scan lines sharing each
        /// subfield.
        /// </summary>
        private int _scanCount = 0;
        /// <summary>
        /// Field period in milliseconds, e.g. 1000 / 60 Hz ≈ 16.667.
        /// </summary>
        private float _fieldPeriod = 0;
        private float _fieldWaitTime;
        private int _shiftNumPerSubField = 0;
        /// <summary>
        /// Rounded up from DCLK units, e.g. a blank time of 100 with unit cycle 8 gives ceil(12.5)
        /// = 13.
        /// </summary>
        private int _blackingTime = 0;//消隐时间，GCLK个数
        /// <summary>
        /// Holds BlankOptPreSet divided by 1000 and is subtracted directly from the millisecond
        /// field period, e.g. 300 becomes 0.3.
        /// </summary>
        protected float _blankOptPreSet = 0;//消隐选项，us
        /// <summary>
        /// Written by GetTotalUnitNumPerSubfield with its last result.
        /// </summary>
        protected int _totalUnitNumPerSubField = 0;//子场的unit总数
        /// <summary>
        /// 设置用于计算的先决值
        /// </summary>
        /// <param name="scanBdProperty"></param>
        /// <param name="vsFreq">场频</param>
         
        public void SetPreNumer(ReceiverCard scanBdProperty, float vsFreq)
        {
            // The parameterless calculators depend on this stored card.
            _receiverCard = scanBdProperty;
            //2 计算用到的中间数
            _fieldWaitTime = 0.1f; //X_MS
            _fieldPeriod = (1000 / vsFreq); //场间隔时间 unit 毫秒(ms)   表示刷新频率的倒数  (Bit_MS)
            // UpdateCapability overwrites this right after the call with the helper's shift count.
            _shiftNumPerSubField =(int)scanBdProperty.ConstData.CapabilityParam.ShiftUnitCount;
            _scanCount = (int) _receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            _dclkUnitCycle = (byte)_receiverCard.ConstData.CapabilityParam.DclkUnitCycle;
            //消隐计算。消隐时间单位是DCLK，此处需要换算成GCLK
            _blackingTime = (int)Math.Ceiling((double)_receiverCard.ConstData.DecodeParamCBB.BlankTime / _dclkUnitCycle);
            _blankOptPreSet = _receiverCard.ConstData.CapabilityParam.BlankOptPreSet / 1000f; //默认值Delta_AlignGclkPoint_Init
        }
        /// <summary>
        /// 子场内UNIT数量
        /// </summary>
         
        public int GetTotalUnitNumPerSubfield()
        {
            try
            {
                // Without a card the unit count is 0.
                if (_receiverCard == null)
                    return 0;
                //3.1.3  每子场内的unit总数，单位gclk1.3
                // 每子场内总个数(16个unit)
                int UnitCntPreamble = 20;
                Single fClockCycle = this._dclkUnitCycle;
                
                // Driver DCLK mode 3 uses a 60-unit preamble and halves the clock cycle, so each
                // unit slice is half as long.
                if (_receiverCard.Scanboard02Info.DriverDclkMode == 3)
                {
                    UnitCntPreamble = 60;
                    fClockCycle = this._dclkUnitCycle / 2f;
                }
                
                // Field budget at 125 units per microsecond after the fixed wait: at 60 Hz,
                // (16.667 − 0.1) × 1000 × 125 ≈ 2,070,833.
                Single W4_field_AllUnit_Cnt =  125* ((this._fieldPeriod - this._fieldWaitTime)*1000);
                Single W4_field_loadCmd_Unit_Cnt = (46 + UnitCntPreamble + this._shiftNumPerSubField + 2) * fClockCycle;//扫描板配置指令数据
                Single W4_field_Preamble_Unit_Cnt =  2 * fClockCycle;//需要两个GCLK的空白  
                // Example with unit cycle 8, shift count 16 and 32 scans outside mode 3: load =
                // (46+20+16+2)×8 = 672, preamble 16, so ((2,070,833 − 672)/32 − 16)/128 ≈ 505.29,
                // truncated to 505.
                _totalUnitNumPerSubField = (int)(((W4_field_AllUnit_Cnt - W4_field_loadCmd_Unit_Cnt) / _scanCount - W4_field_Preamble_Unit_Cnt) / (16 * fClockCycle));
                return _totalUnitNumPerSubField;
            }
            catch (DivideByZeroException ex)
            {
                // Logs the stack trace and reports 0, which UpdateCapability then stores as the
                // unit count.
                LogHelper.WriteLog(new MsgInfo() { Caption = "CFD635_ND芯片计算参数错误", Content = "Function = GetTotalUnitNumPerSubField, Exception=" + ex.StackTrace, ErrLevel = ErrLevel.Error });
                return 0;
            }
        }
        /// <summary>
        /// 每个子场内的行参考点个数
        /// </summary>
         
        public int GetRefNumPerVs(ReceiverCard receiverCard)
        {
            //若全做为子场调节依据
            try
            {
                // The frame-switch wait, in GCLKs, enlarges the command load subtracted from the
                // budget.
                int regWaitingTime = GetFrameSwitchingWaitingTime(receiverCard);
                int fScanUnitCnt = GetGclkUnitNumPerScan(receiverCard);
                // Unlike the subfield budget this also removes the blank preset: (16.667 − 0.3 −
                // 0.1) × 1000 × 125 ≈ 2,033,333 at 60 Hz with preset 300.
                Single W4_field_AllUnit_Cnt = 125 * ((this._fieldPeriod -this._blankOptPreSet- this._fieldWaitTime)*1000);//场所有单元总数
                Single W4_field_loadCmd_Unit_Cnt = (16 + regWaitingTime + 2) * this._dclkUnitCycle;
                Single W4_field_Preamble_Unit_Cnt = 2 * this._dclkUnitCycle;
                // Example: a zero wait field gives 1, so load = 19×8 = 152; 260 scan units plus 13
                // blanking = 273, each reference costs 273×32×8 + 16 = 69,904, and (2,033,333 −
                // 152)/69,904 ≈ 29.08 returns 29.
                int W4_field_ScanUnit_Cnt = fScanUnitCnt + this._blackingTime; //每扫描行所有单元总数 
                //返回                                                   
                return (int)((W4_field_AllUnit_Cnt - W4_field_loadCmd_Unit_Cnt) / (W4_field_ScanUnit_Cnt * _scanCount * this._dclkUnitCycle + W4_field_Preamble_Unit_Cnt));
            }
            catch (DivideByZeroException ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "CFD635_ND芯片计算参数错误", Content = "Function = GetRefNumPerVs, Exception=" + ex.StackTrace, ErrLevel = ErrLevel.Error });
                return 0;
            }
        }
        /// <summary>
        /// GCLK每个扫描行单元个数
        /// </summary>
         
        public int GetGclkNumPerScan(ReceiverCard receiverCard)
        {
            // Missing or empty register groups yield 0.
            if (receiverCard == null || receiverCard.ConstData.ChipRegisterGroups == null || receiverCard.ConstData.ChipRegisterGroups.Length == 0)
            {
                return 0;
            }
            // Bits 14–8 of group 1's red word plus one, times four: a field value of 63 gives 256
            // GCLKs per scan line.
            int iGclkUintIdxThrPower = ((int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[1].Red,14,8) +1) * 4;//fGclkUnitIdxThr+1) *4 行周期内 gclk做slph调制 单位:gclk
            return iGclkUintIdxThrPower;
        }
        /// <summary>
        /// GCLK 每个SCAN的UNIT数
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <returns></returns>
         
        public int GetGclkUnitNumPerScan(ReceiverCard receiverCard)
        {
            int iLowGrayCompenTime = this.GetLowGrayCompsentionTime(receiverCard);
            int GclkNumPerScan= this.GetGclkNumPerScan(receiverCard);
            int n = this.GetN(receiverCard);
            int m = this.GetM(receiverCard);
            // Low-gray compensation is added before scaling by N/M and rounding up; 256 + 20 with
            // N=2, M=3 gives ceil(552/3) = 184.
            int uniCount = (int)Math.Ceiling((GclkNumPerScan + iLowGrayCompenTime) * n / (double)m);
            return uniCount;
        }
        /// <summary>
        /// 获取额外等待的GCLK数
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <returns></returns>
         
        public int GetFrameSwitchingWaitingTime(ReceiverCard receiverCard)
        {
            // Missing register data yields no extra wait.
            if (receiverCard == null || receiverCard.ConstData.ChipRegisterGroups == null || receiverCard.ConstData.ChipRegisterGroups.Length == 0)
            {
                return 0;
            }
            int regWaitingTime = (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[11].Red, 3, 0);//并不是此寄存器的值，而是X*18+20GCLK
            // A zero field yields 1 instead of the 18x+20 formula.
            if (regWaitingTime == 0) return 1;
            // Field 2 with N = M = 1 gives ceil((2×18 + 20)×1/1) = 56.
            int waitingTime = (int)Math.Ceiling((regWaitingTime * 18d + 20d) * GetN(receiverCard) / GetM(receiverCard));
            return waitingTime;
        }
        /// <summary>
        /// 每扫描行单元个数 gclkCountUnitCount
        /// </summary>
        /// <returns></returns>
         
        public int GetTotalGclkUnitNumPerScan()
        {
            try
            {
                int regWaitingTime = this.GetFrameSwitchingWaitingTime(_receiverCard);

                int fref_numMax = this.GetRefNumPerVs(_receiverCard);
                // A zero reference count is turned into a DivideByZeroException so it takes the
                // same log-and-return-0 path.
                if (fref_numMax == 0)
                {
                    throw new DivideByZeroException();
                }
                Single W4_field_AllUnit_Cnt = 125 * ((this._fieldPeriod -this._blankOptPreSet- _fieldWaitTime)*1000);//场所有单元总数
                Single W4_field_loadCmd_Unit_Cnt = (16 + regWaitingTime + 2) * this._dclkUnitCycle;
                // Inverts GetRefNumPerVs: with 29 references from its example, ((2,033,181/29) −
                // 16)/32/8 − 13 ≈ 260.8 returns 260.
                Single W4_field_Preamble_Unit_Cnt = 2 * this._dclkUnitCycle;
                //返回
                return (int)(((W4_field_AllUnit_Cnt - W4_field_loadCmd_Unit_Cnt) / fref_numMax - W4_field_Preamble_Unit_Cnt) / _scanCount / this._dclkUnitCycle - this._blackingTime);
            }
            catch (DivideByZeroException ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "CFD635_ND芯片计算参数错误", Content = "Function = GetTotalGclkUnitNumPerScan, Exception=" + ex.StackTrace, ErrLevel = ErrLevel.Error });
                return 0;
            }
        }
        /// <summary>
        /// 亮度效率
        /// </summary>
         
        public float GetBrightEfficiency()
        {
            int iGclkNumPerScan = GetGclkNumPerScan(_receiverCard);
            int n = this.GetN(_receiverCard);
            int m = this.GetM(_receiverCard);
            int fref_numMax = this.GetRefNumPerVs(_receiverCard);
            // Reads the DCLK unit cycle again from the card rather than using the byte field.
            Byte dclkCycle = (Byte)_receiverCard.ConstData.CapabilityParam.DclkUnitCycle;
            // GCLKs per scan scaled by N/M, times scans, references, 8 and the DCLK cycle, over
            // the field period in ms times 10^6; e.g. 256×32×29×8×8 / 16,666,667 ≈ 0.912 with N =
            // M = 1.
            Double ret = (float) iGclkNumPerScan*(float) n/m*_scanCount*fref_numMax*8f*dclkCycle/(_fieldPeriod*Math.Pow(10,6)); //1000000
            return (float)ret;
        }
        /// <summary>
        /// 根据DclkFre、N、M计算出GclkFre
        /// </summary>
        /// <param name="dclkFreq">DCLK频率值(MHz)</param>
        /// <returns></returns>
         
        public float GetGclkFreq(float dclkFreq)
        {
            int m = GetM(_receiverCard);
            int n = GetN(_receiverCard);
            // GCLK = DCLK × M / N, e.g. 20 MHz with M=3, N=2 gives 30 MHz.
            float gclkFreq = dclkFreq * m / n;
            // Writes 125/GCLK truncated to a byte as the GCLK unit cycle: 125/30 ≈ 4.17 becomes 4;
            // UpdateCapability later sets this field to the DCLK unit cycle instead.
            _receiverCard.ConstData.CapabilityParam.GclkUnitCycle = (uint)(byte)(125/gclkFreq);
            // Rounds to two decimals by formatting and parsing back.
            return float.Parse(gclkFreq.ToString("f2"));
            
        }

        /// <summary>
        /// 获取动态刷新最低DCLK频率（芯片手册列出的公式）。
        /// 返回单位：MHz
        /// </summary>
        /// <returns></returns>
         
        public Double GetDclkFreMin(float filedRate)
        {
            //芯片规格书中的最小DCLK频率理论值为 [(FrmTime-300?s)/(125x16x16xx)], FrameTime单位为μs; 125代表GCLK频率的最大值为125M;
            //因为不能直接除以DCLK频率，所以这里假设为8(平均值)。
            //160 代表160us。如果芯片是76/38行，16需修改为8；1/FrameRate 需改为实际的 进场周期
            //X4_Cycle=4/8 表示任意翻工状态下，行所占时间占比
            if (filedRate <= 0)
                filedRate = 60;
            // At 60 Hz this is 16,666,666 ns.
            UInt32 T_FrameTime = (uint)(Math.Pow(10, 9) * 1 / filedRate); //ns,计算工频最慢频率时，以60Hz，计算
            // BlankOptPreSet is taken as microseconds and scaled to nanoseconds.
            UInt32 T_PreFrameTime = _receiverCard.ConstData.CapabilityParam.BlankOptPreSet*1000; //ns,Breaktime 在此表示消隐时间，chip规格书手写错误
            int preambleLth = 16;
            int dclkCycle = 8;
            // Mode 3 uses the 60-unit preamble and a DCLK cycle of 4.
            if (_receiverCard.Scanboard02Info.DriverDclkMode == 3)
            {
                preambleLth = 60;
                dclkCycle = 4;
            }
            // Denominator counts units per field; with shift 16, 32 scans and preamble 16 it is
            // 46+16+16+8192+64+2 = 8336, so with preset 300 the step is (16,666,666 −
            // 300,000)/8336/8 ≈ 245.4 ns.
            double T_BufferPerUnitStepmax = (double)(T_FrameTime - T_PreFrameTime) / (46 + preambleLth + this._shiftNumPerSubField + 16 * _scanCount * this._shiftNumPerSubField + _scanCount * 2 + 2) / dclkCycle;
            // 1/(245.4×8)×1000 ≈ 0.51 MHz.
            return Math.Round(1 / (T_BufferPerUnitStepmax * 8) * 1000, 2); //MHz
        }

        /// <summary>
        /// 获取当前配置下的灰度位宽
        /// </summary>
        /// <returns></returns>
         
        public Byte GetGrayDepth(ReceiverCard receiverCard)
        {
            // GetMaxGamma also stores MaxGamma on the stored card, so calling this has that side
            // effect.
            int maxGamma = GetMaxGamma();
            Byte depth;
            // Lower bounds are exclusive: 4096 gives 12 and 4097 gives 13; anything at or below
            // 2048 gives 11.
            if (maxGamma > 32768)
            {
                depth = 16;
            }
            else if (32768 >= maxGamma && maxGamma > 16384)
            {
                depth = 15;
            }
            else if (16384 >= maxGamma && maxGamma > 8192)
            {
                depth = 14;
            }
            else if (8192 >= maxGamma && maxGamma > 4096)
            {
                depth = 13;
            }
            else if (4096 >= maxGamma && maxGamma > 2048)
            {
                depth = 12;
            }
            else
            {
                depth = 11;
            }
            return depth;
        }

        /// <summary>
        /// 获取最大灰度值
        /// </summary>
        /// <returns></returns>
         
        public int GetMaxGamma()
        {
            // Gamma scale from bits 7–0 of group 1 red plus one, so 1 to 256.
            int iGammaScale =(int)UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[1].Red, 7, 0)+1;
            int iLedScale = GetGclkNumPerScan(_receiverCard);
            // Threshold from bits 6–5 of group 11 plus one (1 to 4), applied only when bit 4 is
            // set.
            int iScaleShreshold =(int)UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[11].Red, 6, 5) + 1;
            bool brightSwitch = UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[11].Red, 4, 4) == 1;
            int gClkCntPerLine = iGammaScale * iLedScale;
            if (brightSwitch)
            {
                // Example: scale 16 × 256 GCLKs = 4096; with the switch on and threshold field 1,
                // 4096 × 2^2 = 16,384, which GetGrayDepth maps to 14.
                gClkCntPerLine = (int)(gClkCntPerLine * Math.Pow(2, iScaleShreshold));
            }
            // Clamped to 16 bits before being stored as MaxGamma.
            if (gClkCntPerLine > 65535) gClkCntPerLine = 65535;
            _receiverCard.ConstData.CapabilityParam.MaxGamma =(uint)gClkCntPerLine;
            return gClkCntPerLine;
        }

         
        /// <summary>
        /// N comes from bits 7–6 of group 2 red plus one (1 to 4); it is 1 when the card or
        /// register groups are missing.
        /// </summary>
        public int GetN(ReceiverCard receiverCard)
        {
            if (receiverCard == null || receiverCard.ConstData.ChipRegisterGroups == null || receiverCard.ConstData.ChipRegisterGroups.Length == 0)
            {
                return 1;
            }
            else
            {
                return (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[2].Red, 7, 6)+1;
            }
        }
         
        /// <summary>
        /// M comes from bits 5–0 of group 2 red plus one (1 to 64); it is 1 under the same
        /// missing-data check as GetN, so N/M then stays 1.
        /// </summary>
        public int GetM(ReceiverCard receiverCard)
        {
            if (receiverCard == null || receiverCard.ConstData.ChipRegisterGroups == null || receiverCard.ConstData.ChipRegisterGroups.Length == 0)
            {
                return 1;
            }
            else
            {
                return (int)UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[2].Red, 5, 0)+1;
            }
        }
        /// <summary>
        /// 低灰补偿时间:max{Rrsh+Rosh+2,Grsh+Gosh+2,Brsh+Bosh+2}
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <returns></returns>
         
        int GetLowGrayCompsentionTime(ReceiverCard receiverCard)
        {
            if (receiverCard == null || receiverCard.ConstData.ChipRegisterGroups == null || receiverCard.ConstData.ChipRegisterGroups.Length == 0)
            {
                return 0;
            }
            // Per channel: (bits 11–7 of group 9 + 1) × 2 + 6, so fields 0 to 31 give 8 to 70 and
            // a field of 5 gives 18; the largest of red, green and blue is returned.
            UInt32 riseTimeR = (UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[9].Red, 11, 7) + 1) * 2 + 6;
            UInt32 riseTimeG = (UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[9].Green, 11, 7) + 1) * 2 + 6;
            UInt32 riseTimeB = (UIntOperation.GetBitsValue(receiverCard.ConstData.ChipRegisterGroups[9].Blue, 11, 7) + 1) * 2 + 6;
            return (int)Math.Max(riseTimeR, Math.Max(riseTimeG, riseTimeB));
        }
        /// <summary>
        /// 获取M1存储位宽
        /// </summary>
        /// <returns></returns>
         
        public int GetM1TranCntNum()
        {
            throw new NotSupportedException();

        }
        /// <summary>
        /// 获取M2存储位宽 
        /// </summary>
        /// <returns></returns>
         
        public int GetM2TranCntNum()
        {
            throw new NotSupportedException();
        }

         
        public object UpdateCapability<T>(params object[] param)
        {
            // param[0] must be the ReceiverCard and param[1] a boxed float; a boxed double fails
            // the unboxing cast with InvalidCastException.
            this._receiverCard = (ReceiverCard) param[0];
            float vsFrq = (float)param[1];

            SetPreNumer(this._receiverCard, vsFrq);

            // Replaces the shift count SetPreNumer read, so every later calculation uses the
            // helper's value, which is then written back.
            _shiftNumPerSubField = ChipCaculatorHelper.GetShiftUnitCount(_receiverCard);

            this._receiverCard.ConstData.CapabilityParam.ShiftUnitCount = (uint)this._shiftNumPerSubField;
            this._receiverCard.ConstData.CapabilityParam.TotalUnitCount = (uint)this.GetTotalUnitNumPerSubfield();
            this._receiverCard.ConstData.CapabilityParam.GclkCountPerScan = (uint)this.GetGclkUnitNumPerScan(_receiverCard);
            this._receiverCard.ConstData.CapabilityParam.RefNumPerVs = (uint)this.GetRefNumPerVs(_receiverCard);
            // The cast to UInt16 keeps only the low 16 bits of the result.
            this._receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan = (UInt16)this.GetTotalGclkUnitNumPerScan();
            this._receiverCard.ConstData.CapabilityParam.BrightEfficiency = this.GetBrightEfficiency();
            // Through GetMaxGamma this also writes MaxGamma.
            this._receiverCard.ConstData.CapabilityParam.GrayDepth = this.GetGrayDepth(_receiverCard);
            // Replaces any GCLK unit cycle set by GetGclkFreq with the DCLK unit cycle.
            this._receiverCard.ConstData.CapabilityParam.GclkUnitCycle = this._receiverCard.ConstData.CapabilityParam.DclkUnitCycle;

            // Returns boxed true once all writes complete; zeros from caught divide errors are
            // stored, not reported here.
            return true;
        }
       
    }
}
