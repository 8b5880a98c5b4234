/*
 * Holds one card's DP6369S frequency settings and turns them into display figures. Init stores the
 * owning chip and the frequency model. UpdateCapability picks a refresh rate, runs
 * Chip_DP6369S_Caculator on the receiver card, and derives the GCLK clock, refresh rate and
 * brightness efficiency. It then adjusts register 17 bit 6 and refreshes gray depth, max gamma and
 * the GclkNumLines limit. RegisterUpdateCapability repeats this only for the chip model that is
 * selected on the receiver card, and UI control updates are skipped while sending.
 */
using ChipCommon.Attributes;
using ChipCommon.Enums;
using Common.Log;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using System;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using Common.Controls;
using ChipCommon.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Nova.DMLayer.Common;

namespace Chip_DP6369S_Pro.SupportFrequency
{
    [ChipChild("Chip_DP6369S_Pro.ViewModel.UC_DP6369S_ExtendView")]
    public class Chip_DP6369S_Capability : Chip_DP_CapabilityBase
    {
        /// <summary>
        /// Holds the chip passed to Init. RegisterUpdateCapability compares its ModeName with the
        /// receiver card's selected chip, and ClearReferences drops it.
        /// </summary>
        private object Chip = null;

        #region 行扫一级控制器----完成
        public void ClearReferences()
        {
            Chip = null;
            FrequencyModel = null;
        }

        public override void Init(object chipTemp, List<Register> regs, AddFrequencyModel frequencyModel, bool isFirst = true)
        {
            // These are stored before base.Init, so Chip and FrequencyModel already point at the
            // new objects while the base initialisation runs.
            this.Chip = chipTemp;
            FrequencyModel = frequencyModel;
            base.Init(chipTemp, regs, frequencyModel, isFirst);
        }

        /// <summary>
        /// 获取当前场频值
        /// </summary>
        /// <returns></returns>
        public override AddFrequencyModel GetFrequencyModel()
        {
            // The selected chip is either the SupportFrequency3_0 Chip_DP6369S or this namespace's
            // one. In both cases, this card's position in CardParam picks the matching
            // FrequencyDefaults entry; a card not in the list, or past its end, yields null.
            if (ChipCommon.ConstValue.NowSelectChipCommon is Chip_DP6369S_Pro.SupportFrequency3_0.Chip_DP6369S)
            {
                Chip_DP6369S_Pro.SupportFrequency3_0.Chip_DP6369S chip = ChipCommon.ConstValue.NowSelectChipCommon as Chip_DP6369S_Pro.SupportFrequency3_0.Chip_DP6369S;
                var index = chip.CardParam.IndexOf(this);
                if (index < 0 || index >= chip.FrequencyDefaults.Count)
                    return null;
                return chip.FrequencyDefaults[index];
            }
            else
            {
                Chip_DP6369S chip = (Chip_DP6369S)ChipCommon.ConstValue.NowSelectChipCommon;
                var index = chip.CardParam.IndexOf(this);
                if (index < 0 || index >= chip.FrequencyDefaults.Count)
                    return null;
                return chip.FrequencyDefaults[index];
            }
        }

        /// <summary>
        /// 设置控件状态
        /// </summary>
        public override void SetControlStatus()
        {
            base.SetControlStatus();

            // The page controls (WPF types) are left alone while sending (no page shown).
            if (!CommonConstValue.Instance.IsSending) SetControlRedStatus();
        }


        /// <summary>
        /// 更新抽象类对象的一些属性值---提供UI界面显示
        /// </summary>
        /// <param name="vsfreq">视频参考值</param>
        public override void UpdateCapability(float vsfreq = -1)
        {
            if (_receiverCard == null)
                return;

            // An explicit vsfreq wins, then a positive FixedValue, then 60. Example: vsfreq −1
            // with FixedValue 120 gives 120, while vsfreq 50 gives 50 whatever FixedValue is.
            float refreshRate = 60;
            if (vsfreq != -1f)
            {
                refreshRate = vsfreq;
            }
            if (FrequencyModel != null && FrequencyModel.FixedValue > 0f && vsfreq == -1)
            {
                refreshRate = FrequencyModel.FixedValue;
            }
            Chip_DP6369S_Caculator caculator = new Chip_DP6369S_Caculator();
            caculator.UpdateCapability<ModuleChipType>(_receiverCard, refreshRate, false, _chipSetting);
            try
            {
                GrayDepth = (int)_receiverCard.ConstData.CapabilityParam.GrayDepth;
                // GclkClock is the DCLK value scaled by PLLM/PLLN, and 125 divided by it,
                // truncated, becomes GclkUnitCycle; for example, 25 × 4 / 1 = 100 gives 1. A
                // missing DclkClock converts to 0, so the decimal division throws; the exception
                // is logged, and the rest of this block is skipped.
                GclkClock = (decimal)(Convert.ToSingle(DclkClock?.Value) * PLLM / PLLN);
                _receiverCard.ConstData.CapabilityParam.GclkUnitCycle = (uint)(125M / GclkClock);
                RefreshRate = (int)(_receiverCard.ConstData.CapabilityParam.RefNumPerVs * refreshRate);
                BrightEfficiency = (decimal)(_receiverCard.ConstData.CapabilityParam.BrightEfficiency * 100);
                if (!CommonConstValue.Instance.IsSending) SetControlRedStatus();
            }
            catch (DivideByZeroException ex)
            {
                LogHelper.WriteLog(new MsgInfo { Caption = "DP类芯片计算参数错误", Content = "Function = UpdateCapability, Exception=" + ex.StackTrace, ErrLevel = ErrLevel.Error });
            }

            // These run after the try block, so they still execute when the division above failed.
            // SetReg13Bit7To6 runs before SetGclkNumLinesMaxVal, which reads the bit it writes,
            // and GrayDepth is re-read after GetGrayDepth recomputes it.
            SetNUmerHighGrayMaxVal();
            SetNUmerHighGrayIndependentRefresh();
            SetReg13Bit7To6();
            _receiverCard.ConstData.CapabilityParam.MaxGamma = caculator.GetMaxGamma();
            _receiverCard.ConstData.CapabilityParam.GrayDepth = (uint)caculator.GetGrayDepth(_receiverCard);
            GrayDepth = (int)_receiverCard.ConstData.CapabilityParam.GrayDepth;
            if (!CommonConstValue.Instance.IsSending) SetGclkNumLinesMaxVal();
            CheckBrightEfficiency();
        }

        /// <summary>
        /// 所有版本的计算 11bit的0~5bit；2.1的7~6位需要设置
        /// </summary>
        public override void SetReg13Bit7To6()
        {
            if (_receiverCard == null || this.Registers == null || this.Registers.Count <= 0)
                return;

            //(低频扫描 64扫以下就需要配置）
            int PFNUM = (int)Registers[1].R.GetBitsValue(6, 0) + 1;
            // PFNUM is 7 bits of register 1 plus one (1 to 128). The bit is set to 1 for 64 or
            // fewer and to 0 above that, so a field of 63 gives 64 → 1 and a field of 64 gives 65
            // → 0. This is the register 17 bit 6 that SetGclkNumLinesMaxVal reads as PWMCTRLMODE.
            SaveValueToReceiverAndRegisters(17, 6, 6, (byte)(PFNUM > 64 ? 0 : 1));
        }

        /// <summary>
        /// 设置GclkNumLines的最大值 20180427 GclkNumLines（系统一行gclk脉冲数）根据PWM0905改变
        /// </summary>
        public override void SetGclkNumLinesMaxVal()
        {
            if (CommonConstValue.Instance.IsSending)
                return;

            int maxVal = 0;

            int PWMCTRLMODE = (int)Registers[17].R.GetBitsValue(6, 6);
            int GPWCTRLMODE = (int)Registers[16].R.GetBitsValue(7, 7);

            // With single-bit inputs, the four branches cover every combination. 256 needs
            // PWMCTRLMODE 1 with GPWCTRLMODE 0, and 64 needs the reverse.
            if (PWMCTRLMODE == 1 && GPWCTRLMODE == 0)
            {
                maxVal = 256;
            }
            else if (PWMCTRLMODE == 0 && GPWCTRLMODE == 0)
            {
                maxVal = 128;
            }
            else if (PWMCTRLMODE == 1 && GPWCTRLMODE == 1)
            {
                maxVal = 128;
            }
            else if (PWMCTRLMODE == 0 && GPWCTRLMODE == 1)
            {
                maxVal = 64;
            }

            var control = ExpandHelper.FindFrequencyControl("GclkNumLines", FreqyencyGroupEnum.NumberFieldHorizon) as NovaNumberField;
            if (control != null)
            {
                NovaNumFiledControlOperation.SetControlMaxValue(control, maxVal);
                // The unit text shows the K_PWMWIDTH factor, for example "*2", matching the
                // multiplication in the calculator's GetGclkNumPerScan.
                NovaNumFiledControlOperation.SetControlUint(control, string.Format("*{0}", _chipSetting.K_PWMWIDTH));
            }
        }

        /// <summary>
        /// 设置控件 提示高逻辑（红色的显示）
        /// </summary>
        public void SetControlRedStatus()
        {
            var control = ExpandHelper.FindFrequencyControl("DclkClock", FreqyencyGroupEnum.NumberFieldHorizon) as Nova.SampleFrameWork.UI.Wpf.Controls.NovaComboBox;
            if (control == null)
                return;

            if (DclkClock == null || this.FrequencyModel == null)
            {
                return;
            }
            Chip_DP6369S_Caculator caculator = new Chip_DP6369S_Caculator();
            // The minimum is computed at the model's fixed field rate, and a non-positive rate
            // becomes 60 in the calculator. The combo is flagged when 125 / DclkClock.Key falls
            // below it; for example, key 5 gives 25 against a minimum of 30.
            double dclkFreMin = caculator.GetDclkFreMin(_receiverCard, FrequencyModel.FixedValue);
            control.IsError = 125f / DclkClock.Key < dclkFreMin;
        }

        public override void InitPLLMItemSourse()
        {
            // A list that is already filled is kept; otherwise PLLM choices 1 to 8 are offered.
            if (PLLM_ItemSourse != null && PLLM_ItemSourse.Any())
            {
                return;
            }
            List<int> PLLM_ItemSsrcetemp = new List<int>();
            for (int i = 1; i < 9; i++)
            {
                PLLM_ItemSsrcetemp.Add(i);
            }
            PLLM_ItemSourse = new ObservableCollection<int>(PLLM_ItemSsrcetemp);
        }
        #endregion

        #region 重写方法
        public override void RegisterUpdateCapability(float vsfreq = -1)
        {
            // Returns early when the card lacks construction or module info, when vsfreq differs
            // from this card's FixedValue, or while sending or calculating chip parameters. With
            // the default −1, only a FixedValue of −1 passes the rate check.
            if (_receiverCard.ConstData.CabinetConstructionInfo == null ||
                _receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos == null ||
                vsfreq != FrequencyModel.FixedValue || CommonConstValue.Instance.IsSending || CommonConstValue.Instance.IsCaculateChipParam)
                return;

            ChipCommon.Interfaces.IChipCommon MainChip
                = _receiverCard.ChipList?[_receiverCard.SelectChipModelIndex] as ChipCommon.Interfaces.IChipCommon;

            ChipCommon.Interfaces.IChipCommon CardChip = Chip as ChipCommon.Interfaces.IChipCommon;

            // Only the card whose chip has the same ModeName as the card's selected chip is
            // recalculated. A null ChipList, a null chip or an object that is not IChipCommon also
            // stops here.
            if (MainChip == null || CardChip == null || MainChip.ModeName != CardChip.ModeName)
                return;

            // Registers are synchronised first, so UpdateCapability, called without a rate,
            // computes from current data and applies its own rate precedence.
            SyncRegisterData();
            UpdateCapability();
        }
        #endregion
    }
}
