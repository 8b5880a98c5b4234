/*
 * Works out a receiver card's display timing values from its constant data, its register values
 * read through RegisterAddressHelper, and the frame rate. These include refresh passes per frame,
 * clock units per scan row, gray depth and brightness efficiency. UpdateCapability stores the card
 * and runs Init, which caches the field period, clock unit cycle, scan count and blank units in
 * fields. It then writes each computed value back into the card's CapabilityParam. The calculators
 * build on each other: GetRefNumPerVs rounds GetRefNumPerVsPre, which uses GetGclkUnitNumPerScan,
 * and GetMaxGamma reads the RefNumPerVs value already written back.
 */
using ChipCommon.Interfaces;
using Common.Log;
using Chip_CFD656A_Pro.Utils;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using System;

namespace Chip_CFD656A_Pro.SupportFrequency2_1
{
    class Chip_CFD656A_Caculator : ICommonCaculator, IUpdateCapability
    {
        /// <summary>
        /// Card that register reads and write-backs target; most methods use it even when they take
        /// a card argument, so Init must run first.
        /// </summary>
        private ReceiverCard _receiverCard;

        public Chip_CFD656A_Caculator()
        {
        }

        /// <summary>
        /// Frame period in milliseconds, 1000 / frame rate; 60 Hz gives about 16.667.
        /// </summary>
        private float _fieldPeriod = 0.0f;
        /// <summary>
        /// Clock unit cycle from CapabilityParam, narrowed to a byte; every time budget below is
        /// divided by it.
        /// </summary>
        private byte _dclkUnitCycle = 0;
        /// <summary>
        /// Scan rows per refresh, taken from the first module's ScanType only.
        /// </summary>
        private int _scanCount = 0;
        /// <summary>
        /// Blank time in whole clock units, rounded up: BlankTime 100 with cycle 8 gives ceil(12.5)
        /// = 13.
        /// </summary>
        private int _blankUnitNumPerScan = 0;
        /// <summary>
        /// Init zeroes the card's BlankOptPreSet before reading it, so this is always 0 after Init.
        /// </summary>
        private float _blankOptPreSet = 0;
        /// <summary>
        /// Set to 0.1 ms by Init and subtracted from the frame period in the subfield and refresh
        /// budgets.
        /// </summary>
        private float _fieldWaitTime;
        private void LogError(string functionName, string content)
        {
            // The stack trace is passed in as content, so the log shows the calling function and
            // where the division failed.
            LogHelper.WriteLog(new MsgInfo() { Caption = "CFD656A芯片计算参数", Content = "Function = " + functionName + ", Exception = " + content, ErrLevel = ErrLevel.Error });
        }

        public void Init(ReceiverCard scanBdProperty, float vsFreq)
        {
            _receiverCard = scanBdProperty;
            _fieldWaitTime = 0.1f;

            _fieldPeriod = (1000/vsFreq);// ms

            _dclkUnitCycle = (byte)scanBdProperty.ConstData.CapabilityParam.DclkUnitCycle;

            _scanCount = (int)scanBdProperty.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;

            _blankUnitNumPerScan = (int)Math.Ceiling(scanBdProperty.ConstData.DecodeParamCBB.BlankTime / (double)_dclkUnitCycle);

            // Zeroing the card value also means GetDclkFreMin later reads 0 from the card.
            scanBdProperty.ConstData.CapabilityParam.BlankOptPreSet = 0;
            _blankOptPreSet = scanBdProperty.ConstData.CapabilityParam.BlankOptPreSet / 1000.0f;//ms
        }

        #region ICommonCaculator
        /// <summary>
        /// Counts subfield units per frame: time budget minus the data phase, split across scan
        /// rows, minus each row's end time, then divided by one unit's length.
        /// </summary>
        public int GetTotalUnitNumPerSubfield()
        {
            try
            {
                int mode= RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.DriverDclkMode, RGBType.BLUE);
                if (mode==0)
                {
                float totalTime = 125 * (_fieldPeriod - _fieldWaitTime) * 1000;// us
                float dataTime = (498 * _dclkUnitCycle);//us
                float endTime = 98 * (_dclkUnitCycle);
                
                    // Example with period 16.667 ms and cycle 8: total 2,070,833, data 3,984, per
                    // row over 32 rows 64,589, minus end 784 gives 63,805, and dividing by 384
                    // gives 166.
                    return (int)((((totalTime - dataTime) / _scanCount) - endTime) / (48 * (_dclkUnitCycle)));

                }
                else
                {
                    float totalTime = 125 * (_fieldPeriod - _fieldWaitTime) * 1000;// us
                // In the non-zero mode part of the timing uses half cycles, and _dclkUnitCycle / 2
                // is integer division, so a cycle of 5 counts as 2.
                float dataTime = (114 * (_dclkUnitCycle / 2) + 384 * (_dclkUnitCycle));//us
                    float endTime = 98 * (_dclkUnitCycle / 2);

                    return (int)((((totalTime - dataTime) / _scanCount) - endTime) / (48 * (_dclkUnitCycle / 2)));

                }
            }
            catch (DivideByZeroException ex)
            {
                // Only DivideByZeroException is caught; it is logged and turned into 0, while any
                // other exception reaches the caller.
                LogError("GetTotalUnitNumPerSubfield", ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// The argument is only checked for null; register reads and the rough count come from the
        /// stored _receiverCard.
        /// </summary>
        public int GetRefNumPerVs(ReceiverCard receiverCard)
        {
            if (receiverCard == null) return 0;
            try
            {
                //Ensure at least 1
                int nVt = RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.LowGrayRefreshOpt, RGBType.BLUE) + 1;

                int refNum = GetRefNumPerVsPre();

                //特别注意refNum是nVt的整数倍！
                int refNumPerVs = refNum - refNum % nVt;
                // Example: a rough count of 37 with nVt 4 gives 36 after rounding down, and the
                // cap is 512, so the result stays 36.
                int maxRefNum = 128 * nVt;
                refNumPerVs = Math.Min(refNumPerVs, maxRefNum);
                return refNumPerVs;
            }
            catch (DivideByZeroException ex)
            {
                LogError("GetRefNumPerVs", ex.StackTrace);
                return 0;
            }
        }
        public int GetRefNumPerVsPre()
        {
            try
            {
                int CSC = RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.SyncDelay, RGBType.BLUE);
                int N = RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.N, RGBType.BLUE) + 1;
                int M = RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.M, RGBType.BLUE) + 1;
                float totalTime = 125 * (_fieldPeriod- _blankOptPreSet - _fieldWaitTime) * 1000;// us
                // Data phase in clock cycles is 114 + (CSC - 14) + ceil(44N / M); with CSC 20 and
                // N = M = 1 this is 164 cycles, or 1,312 at cycle 8.
                double dataTime = (114 * (_dclkUnitCycle) + (CSC - 14) * (_dclkUnitCycle) + Math.Ceiling((double)(44 * N) / M) * (_dclkUnitCycle));//us
                {
                    int everyScanUnitNum = GetGclkUnitNumPerScan(_receiverCard) + _blankUnitNumPerScan;
                    // The remaining time is divided by the length of one full refresh pass: units
                    // per row times rows times cycle.
                    return (int)((totalTime - dataTime) / (everyScanUnitNum * _scanCount * _dclkUnitCycle));
                }
            }
            catch (DivideByZeroException ex)
            {
                LogError("GetRefNumPerVs", ex.StackTrace);
                return 0;
            }
        }

        public int GetGclkNumPerScan(ReceiverCard receiverCard)
        {
           
                if (receiverCard == null) return 0;

                int gclkCount = RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.RowDisplayPeriod, RGBType.BLUE) + 1;
            // A register value of 63 gives 64 * 4 = 256.
            return gclkCount * 4;
 
        }
        public int GetGclkUnitNumPerScan(ReceiverCard receiverCard)
        {
            try
            {
                int CSP = GetCSP();
                int N = RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.N, RGBType.BLUE) + 1;
                int M = RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.M, RGBType.BLUE) + 1;
                double distribution = 1.0 * M / N;

                int gclkNumPerRow = GetGclkNumPerScan(receiverCard);
                // The M/N ratio scales the row's clock count down: CSP 8 plus 256 clocks gives 264
                // at M = N = 1, or 132 at M = 2, N = 1.
                return (int)Math.Ceiling((CSP + gclkNumPerRow) / distribution);
            }
            catch (DivideByZeroException ex)
            {
                LogError("GetGclkUnitNumPerScan", ex.StackTrace);
                return 0;
            }
        }

        private int GetCSP()
        {
            int val = RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.ColorDeviationCompensationTime, RGBType.BLUE);
            // Register values 0 to 7 select a table entry; any other value falls back to 8, the
            // same as 0.
            switch (val)
            {
                case 0: return 8;
                case 1: return 12;
                case 2: return 16;
                case 3: return 18;
                case 4: return 20;
                case 5: return 24;
                case 6: return 28;
                case 7: return 32;
                default:
                    return 8;
            }
        }

        public uint GetChangeRowWaitTime(ReceiverCard receiverCard)
        {
            if (receiverCard == null) return 0;

            // Blank units come from the passed card, but N and M are read from the stored
            // _receiverCard.
            int blankTimeUnitValue = (int)Math.Ceiling(receiverCard.ConstData.DecodeParamCBB.BlankTime / (double)receiverCard.ConstData.CapabilityParam.DclkUnitCycle);
            int N = RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.N, RGBType.BLUE) + 1;
            int M = RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.M, RGBType.BLUE) + 1;
            double distribution = 1.0 * M / N;

            // The result is scaled blank units minus 2, capped at 255: 13 units at ratio 1 give
            // 11.
            return (uint)((blankTimeUnitValue * distribution - 2) > 255 ? 255 : (blankTimeUnitValue * distribution - 2));
        }

        public int GetTotalGclkUnitNumPerScan()
        {
            try
            {

                int CSC = RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.SyncDelay, RGBType.BLUE);
                int N = RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.N, RGBType.BLUE) + 1;
                int M = RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.M, RGBType.BLUE) + 1;

                int refNum = GetRefNumPerVs(_receiverCard);
                // A zero refresh count returns 0 before it would be used as a divisor.
                if (refNum == 0) return 0;
                float totalTime = 125 * (_fieldPeriod - _blankOptPreSet - _fieldWaitTime) * 1000;// us
                double dataTime = (114 * (_dclkUnitCycle) + (CSC - 14) * (_dclkUnitCycle) + Math.Ceiling((double)(44 * N) / M) * (_dclkUnitCycle));//us
                {
                    // Example: 2,069,521 remaining over 36 passes, 32 rows and cycle 8 is 224.56,
                    // and subtracting 13 blank units and 2 leaves 209.
                    return (int)((totalTime - dataTime) / refNum / _scanCount / _dclkUnitCycle - _blankUnitNumPerScan - 2);
                }
            }
            catch (DivideByZeroException ex)
            {
                LogError("GetTotalGclkUnitNumPerScan", ex.StackTrace);
                return 0;
            }
        }

        public float GetBrightEfficiency()
        {
            try
            {
                int N = RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.N, RGBType.BLUE) + 1;
                int M = RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.M, RGBType.BLUE) + 1;

                double distribution = 1.0 * M / N;
                int gclkNumPerScan = GetGclkNumPerScan(this._receiverCard);
                int refNumPerVs = GetRefNumPerVs(this._receiverCard);

                // This gives the share of the frame spent on clocks: 256 clocks, 32 rows, 36
                // passes and cycle 8 give 18,874,368 over 16,666,667, about 1.13.
                return (float)(((gclkNumPerScan / distribution) * _scanCount * refNumPerVs * 8 * _dclkUnitCycle) / (_fieldPeriod * Math.Pow(10, 6)));
            }
            catch (DivideByZeroException ex)
            {
                LogError("GetBrightEfficiency", ex.StackTrace);
                return 0;
            }

        }

        public uint GetShiftUnitPerScan(ReceiverCard receiverCard)
        {
            if (receiverCard == null) return 0;

            int sumOfScanPointInGroup = receiverCard.ConstData.CabinetConstructionInfo.GetMaxSumOfScanPointInGroup();
            // The integer division happens before the multiply, so 100 points give 16 * 48 = 768
            // and any remainder is lost.
            return (uint)sumOfScanPointInGroup / 6 * 16 * 3;
        }

        public double GetDclkFreMin(ReceiverCard receiverCard, float filedRate)
        {
            // A frame rate of zero or below falls back to 60.
            if (filedRate <= 0) filedRate = 60;
            uint blankOptPreSet = receiverCard.ConstData.CapabilityParam.BlankOptPreSet * 1000u;


            uint everyTimeTransformValueInUnit = GetShiftUnitPerScan(receiverCard);
            int mode = RegisterAddressHelper.GetReceiveCardValue(receiverCard, RegisterMapper.DriverDclkMode, RGBType.BLUE);
            double result = 0;
            if (mode == 0)
            {
                // This is the frame time in nanoseconds, less the preset, spread over every unit
                // of one frame. It uses the cached _scanCount rather than the argument card's scan
                // type.
                result = (Math.Pow(10, 9) / filedRate - blankOptPreSet) / (496 + _scanCount * everyTimeTransformValueInUnit * 6 + _scanCount * 98 + 2);

            }
            else
            {
                result = (Math.Pow(10, 9) / filedRate - blankOptPreSet) / (112 + _scanCount * everyTimeTransformValueInUnit * 6 + _scanCount * 98 / 2 + 384);

            }
            // Example in mode 0 at 60 Hz, shift 768 and 32 rows: the divisor is 151,090, giving
            // 110.31 per unit, and 1000 / 110.31 rounds to 9.07.
            return Math.Round(1000 / result, 2);//MHZ;
        }

        /// <summary>
        /// The argument is not read; the depth depends only on GetMaxGamma over the stored card.
        /// </summary>
        public byte GetGrayDepth(ReceiverCard receiverCard)
        {
            byte grayDepth;
            uint maxGamma = GetMaxGamma();

            // The bounds are 2^n - 1, so a maximum gamma of 2,303 needs 12 bits.
            if (maxGamma <= 2047) grayDepth = 11;
            else if (maxGamma <= 4095) grayDepth = 12;
            else if (maxGamma <= 8191) grayDepth = 13;
            else if (maxGamma <= 16383) grayDepth = 14;
            else if (maxGamma <= 32767) grayDepth = 15;
            else grayDepth = 16;

            return grayDepth;
        }

        public uint GetMaxGamma()
        {
            int nVt = RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.LowGrayRefreshOpt, RGBType.BLUE) + 1;
            // Reads the RefNumPerVs already stored on the card, so UpdateCapability writes that
            // value before calling this.
            long refNumPerGraySegment = _receiverCard.ConstData.CapabilityParam.RefNumPerVs / nVt; 
            refNumPerGraySegment = refNumPerGraySegment > 128 ? 128 : refNumPerGraySegment;

            int rowGclkCount = RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.RowDisplayPeriod, RGBType.BLUE) + 1;
            // Example: RefNumPerVs 36 with nVt 4 gives 9 passes per segment; with 64 clocks per
            // row the result is 64 * 9 * 4 - 1 = 2,303.
            return (uint)(rowGclkCount * refNumPerGraySegment * 4 - 1);
        }
        public float GetBlankTime()
        {
            try
            {
                int CSC = RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.SyncDelay, RGBType.BLUE);
                int N = RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.N, RGBType.BLUE) + 1;
                int M = RegisterAddressHelper.GetReceiveCardValue(_receiverCard, RegisterMapper.M, RGBType.BLUE) + 1;
                // Unlike the other budgets, this uses the whole frame period without subtracting
                // the wait time or preset.
                float totalTime = 125 * (_fieldPeriod ) * 1000;// us

   
                    int GCLK = GetGclkUnitNumPerScan(_receiverCard);
                    int TotalGCLK = GetTotalGclkUnitNumPerScan();
                    int refNum = GetRefNumPerVs(_receiverCard);
                    // The larger of the two per-row unit counts is used, so the blank time
                    // reflects the longer row.
                    int TK = Math.Max(GCLK, TotalGCLK);

                    double dataTime = (114 * (_dclkUnitCycle) + (CSC - 14) * (_dclkUnitCycle) + Math.Ceiling((double)(44 * N) / M) * (_dclkUnitCycle));//us
                    // Frame time minus all refresh passes and the data phase is scaled by 8 / 1000
                    // and rounded to two decimals.
                    return (float)Math.Round((totalTime - ((TK + _blankUnitNumPerScan + 2) * _dclkUnitCycle * _scanCount * refNum + dataTime)) * 8 / 1000, 2);

                
            }
            catch (DivideByZeroException ex)
            {
                LogError("GetRefNumPerVs", ex.StackTrace);
                return 0;
            }
        }
        #endregion ICommonCaculator

        #region IUpdateCapability
        public object UpdateCapability<T>(params object[] param)
        {
            // At least two arguments are needed, the card followed by the frame rate; otherwise an
            // error is logged and null is returned.
            if (param == null || param.Length < 2)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "CFD656A传参错误", Content = "Function = UpdateCapability", ErrLevel = ErrLevel.Error });
                return null;
            }

            _receiverCard = (ReceiverCard)param[0];
            // Unboxing needs a boxed float exactly; a boxed double or int throws
            // InvalidCastException.
            float vsFreq = (float)param[1];
            this.Init(_receiverCard, vsFreq);

            this._receiverCard.ConstData.CapabilityParam.GclkUnitCycle = this._receiverCard.ConstData.CapabilityParam.DclkUnitCycle;
            this._receiverCard.ConstData.CapabilityParam.ShiftUnitCount = GetShiftUnitPerScan(this._receiverCard);
            this._receiverCard.ConstData.CapabilityParam.TotalUnitCount = (uint)GetTotalUnitNumPerSubfield();
            this._receiverCard.ConstData.CapabilityParam.GclkCountPerScan = (uint)GetGclkUnitNumPerScan(this._receiverCard);
            // RefNumPerVs is written here before GrayDepth and MaxGamma, because GetMaxGamma reads
            // the stored value.
            this._receiverCard.ConstData.CapabilityParam.RefNumPerVs = (uint)GetRefNumPerVs(this._receiverCard);
            // Narrowed to ushort, so counts above 65,535 wrap.
            this._receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan = (ushort)GetTotalGclkUnitNumPerScan();
            this._receiverCard.ConstData.CapabilityParam.BrightEfficiency = GetBrightEfficiency();
            this._receiverCard.ConstData.CapabilityParam.GrayDepth = GetGrayDepth(this._receiverCard);
            this._receiverCard.ConstData.CapabilityParam.MaxGamma = GetMaxGamma();

            return true;
        }
        #endregion IUpdateCapability



        int ICommonCaculator.GetM1TranCntNum()
        {
            // This chip offers no M1 or M2 transfer counts, so calls through the interface throw.
            throw new NotSupportedException();
        }

        int ICommonCaculator.GetM2TranCntNum()
        {
            throw new NotSupportedException();
        }
    }
}
