using System;
using System.Linq;
using ChipCommon.Interfaces;
using Common.Log;
using Nova.DMLayer.Object.ArrayOfDPChipsSetting;
using Nova.DMLayer.Object.ScanBoard;

namespace Nova.PDLayer.Plugins.ChipCommon.Abstracts
{
    /// <summary>
    /// The capability calculator of the DP chips: from the card's registers, modules and DP
    /// coefficients it computes the GCLK pulses and units of a scan line, the refreshes per frame,
    /// the maximum gray, the gray depth and the brightness efficiency into the card's capability.
    /// A DP chip overrides the steps its registers lay out differently.
    /// </summary>
    public class Chip_DP_CaculatorBase : IUpdateCapability
    {
        /// <summary>
        /// DCLK cycles of a frame that carry no data: mode switch, VSYNC and the configuration
        /// before the shift (16 each), as the DP chips count them.
        /// </summary>
        private const int FrameHeadDcyc = 48;

        protected ReceiverCard _receiverCard;

        protected DPChipsSetting _chipSetting = new DPChipsSetting();

        protected int _gclkNumPerScan;

        protected int _gclkUnitNumPerScan;

        protected int _blackingTime;

        protected int _scanCount;

        protected int _refNumPerVs;

        protected int _dclkUnitCycle;

        /// <summary>
        /// The frame period in ms.
        /// </summary>
        protected float _fieldPeriod;

        protected int _shiftNumPerSubField;

        /// <summary>
        /// param: the receiver card, the frame rate (Hz), a flag no DP step reads, and the chip's
        /// DP coefficients. Fills the card's capability; null when the card or the rate is missing.
        /// </summary>
        public virtual object UpdateCapability<T>(params object[] param)
        {
            if (param == null || param.Length < 2 || !(param[0] is ReceiverCard card) || card.ConstData?.CabinetConstructionInfo?.ModuleInfos?.Length > 0 != true)
            {
                LogHelper.WriteLog(new MsgInfo { Caption = "DP类芯片传参错误", Content = "Function = UpdateCapability", ErrLevel = ErrLevel.Error });
                return null;
            }
            _receiverCard = card;
            _chipSetting = param.OfType<DPChipsSetting>().FirstOrDefault() ?? _chipSetting;
            var rate = Convert.ToSingle(param[1]);
            var capability = card.ConstData.CapabilityParam;
            _fieldPeriod = 1000f / (rate > 0 ? rate : 60);
            _scanCount = card.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType ?? 0;
            _shiftNumPerSubField = (int)capability.ShiftUnitCount;
            _dclkUnitCycle = (int)capability.DclkUnitCycle;
            _blackingTime = GetBlankUnitNum(card);

            // The GCLK pulses first: the units, the refreshes, the brightness and the maximum
            // gray all build on them.
            capability.GclkCountPerScan = (uint)GetGclkNumPerScan(card);
            capability.TotalGclkUintCountPerScan = (uint)GetGclkUnitNumPerScan(card);
            capability.RefNumPerVs = (uint)GetRefNumPerVs(card);
            capability.BrightEfficiency = GetBrightEfficiency();
            capability.MaxGamma = GetMaxGamma();
            capability.GrayDepth = GetGrayDepth(card);
            if (capability.GclkUnitCycle > 0)
            {
                capability.TargetGclk = 125f / capability.GclkUnitCycle;
            }
            return true;
        }

        /// <summary>
        /// GCLK pulses of a scan line: the PWM count (register 2 bits 6..0, plus one) times the
        /// chip's pulses per count.
        /// </summary>
        public virtual int GetGclkNumPerScan(ReceiverCard receiverCard)
        {
            int GPWCTRL = (int)receiverCard.ConstData.ChipRegisterGroups[2].Red.GetBitsValue(6, 0);
            _gclkNumPerScan = _chipSetting.K_PWMWIDTH * (GPWCTRL + 1);
            return _gclkNumPerScan;
        }

        /// <summary>
        /// GCLK units of a scan line: the shadow-elimination steps (register 3: A bits 7..4, B bits
        /// 3..0, each plus one) and the PWM count, in the chip's units, shared over the PWM
        /// frames (register 4 bits 2..0, plus one); the slowest colour sets it, and the blanking
        /// follows.
        /// </summary>
        public virtual int GetGclkUnitNumPerScan(ReceiverCard receiverCard)
        {
            var groups = receiverCard.ConstData.ChipRegisterGroups;
            int GPWCTRL = (int)groups[2].Red.GetBitsValue(6, 0);
            int PFNUM = (int)groups[4].Red.GetBitsValue(2, 0) + 1;
            _gclkUnitNumPerScan = new[] { groups[3].Red, groups[3].Green, groups[3].Blue }
                .Max(steps => (int)Math.Ceiling(((steps.GetBitsValue(7, 4) + 1 + steps.GetBitsValue(3, 0) + 1) * _chipSetting.K_DISSHD_STEP + (GPWCTRL + 1) * _chipSetting.K_PWM_STEP) / (double)PFNUM))
                + _blackingTime;
            return _gclkUnitNumPerScan;
        }

        /// <summary>
        /// Refreshes per frame: the frame time less the card's preset blanking (BlankOptPreSet,
        /// in µs) and the frame head and data shift, over the GCLK units of all scan lines and the
        /// two closing DCLK; at most 256 (the register holds the count less one in 8 bits).
        /// </summary>
        public virtual int GetRefNumPerVs(ReceiverCard receiverCard)
        {
            double frameTicks = (_fieldPeriod * 1000.0 - receiverCard.ConstData.CapabilityParam.BlankOptPreSet) * 125 - (FrameHeadDcyc + _shiftNumPerSubField) * _dclkUnitCycle;
            double refreshTicks = (double)_gclkUnitNumPerScan * _scanCount * GetGclkUnitCycle(receiverCard) + 2 * _dclkUnitCycle;
            if (refreshTicks <= 0)
            {
                LogHelper.WriteLog(new MsgInfo { Caption = "DP类芯片计算参数错误", Content = "Function = GetRefNumPerVs, no GCLK units", ErrLevel = ErrLevel.Error });
                return 0;
            }
            _refNumPerVs = (int)Math.Max(0, Math.Min(256, frameTicks / refreshTicks));
            return _refNumPerVs;
        }

        /// <summary>
        /// The share of the frame the LEDs are lit: the lit GCLK pulses of all refreshes and scan
        /// lines, in DCLK time (8 ns units), over the frame period.
        /// </summary>
        public virtual float GetBrightEfficiency()
        {
            int PFNUM = (int)_receiverCard.ConstData.ChipRegisterGroups[4].Red.GetBitsValue(2, 0) + 1;
            return (_gclkNumPerScan / (float)PFNUM) * _scanCount * _refNumPerVs * 8.0f * _dclkUnitCycle / (_fieldPeriod * (float)Math.Pow(10, 6));
        }

        /// <summary>
        /// The maximum gray: the GCLK pulses of a scan line times the refreshes the registers set
        /// (register 13 bit 7 and register 1 bits 6..0, plus one), less one; at most 65535.
        /// </summary>
        public virtual uint GetMaxGamma()
        {
            var groups = _receiverCard.ConstData.ChipRegisterGroups;
            int shift_a = (int)groups[13].Red.GetBitsValue(7, 7) * 128 + (int)groups[1].Red.GetBitsValue(6, 0) + 1;
            double maxGamma = (double)_gclkNumPerScan * shift_a - 1;
            return (uint)Math.Max(0, Math.Min(65535, maxGamma));
        }

        /// <summary>
        /// The bits the card's maximum gray needs: 13 up to 0x1FFF, then 14, 15 and 16.
        /// </summary>
        public byte GetGrayDepth(ReceiverCard receiverCard)
        {
            var maxGamma = receiverCard.ConstData.CapabilityParam.MaxGamma;
            return (byte)(maxGamma <= 0x1FFF ? 13 : maxGamma <= 0x3FFF ? 14 : maxGamma <= 0x7FFF ? 15 : 16);
        }

        /// <summary>
        /// DCLK units of the line operation of a scan line: its blanking, at least 2.
        /// </summary>
        public int GetLineOpUnitNumPerScan(ReceiverCard receiverCard)
        {
            return Math.Max(2, GetBlankUnitNum(receiverCard));
        }

        /// <summary>
        /// The card's blanking (8 ns units) in DCLK units, rounded up; 0 without a DCLK.
        /// </summary>
        private static int GetBlankUnitNum(ReceiverCard receiverCard)
        {
            var dclkUnitCycle = receiverCard.ConstData.CapabilityParam.DclkUnitCycle;
            return dclkUnitCycle == 0 ? 0 : (int)Math.Ceiling(receiverCard.ConstData.DecodeParamCBB.BlankTime / (double)dclkUnitCycle);
        }

        /// <summary>
        /// The GCLK unit cycle (8 ns units) the capability set, else the DCLK's.
        /// </summary>
        private int GetGclkUnitCycle(ReceiverCard receiverCard)
        {
            var gclkUnitCycle = (int)receiverCard.ConstData.CapabilityParam.GclkUnitCycle;
            return gclkUnitCycle > 0 ? gclkUnitCycle : _dclkUnitCycle;
        }
    }
}
