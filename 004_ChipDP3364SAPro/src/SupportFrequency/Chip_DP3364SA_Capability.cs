/*
 * Represents one frequency entry of the DP3364SA parameter list and turns its settings into the
 * card's capability values. Init keeps the owning chip and frequency model, and that stored model
 * decides which refresh rate UpdateCapability uses. UpdateCapability runs the chip calculator
 * against the shared receiver card, derives GCLK, refresh rate and efficiency from the result, and
 * then updates the dependent limits and control states. RegisterUpdateCapability re-runs this only
 * when the requested field frequency and the selected chip model match this entry.
 */
using ChipCommon;
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Model;
using Chip_DP3364SA_Pro.SupportFrequency2_1;
using Common.Log;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using Nova.SampleFrameWork.UI.Wpf.Controls;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ModuleChipType = Nova.DMLayer.Common.ModuleChipType;

namespace Chip_DP3364SA_Pro.SupportFrequency
{
    [ChipChild("Chip_DP3364SA_Pro.ViewModel.UC_DP3364SA_Extend")]
    public class Chip_DP3364SA_Capability : Chip_DP_CapabilityBase
    {
        private object Chip = null;
        public void ClearReferences()
        {
            FrequencyModel = null;
        }

        public override void Init(object chipTemp, List<Register> regs, AddFrequencyModel frequencyModel, bool isFirst = true)
        {
            Chip = chipTemp;
            FrequencyModel = frequencyModel;
            base.Init(chipTemp, regs, frequencyModel, isFirst);
        }

        public override AddFrequencyModel GetFrequencyModel()
        {
            var chip = ConstValue.NowSelectChipCommon as Chip_DP3364SA;
            // The entry's position in the selected chip's CardParam is the index into
            // FrequencyDefaults. This assumes the currently selected chip is a Chip_DP3364SA.
            var param = chip.CardParam.IndexOf(this);

            // When the entry is not in the list (index -1) or has no matching default, the result
            // is null.
            if (param < 0 || param > chip.FrequencyDefaults.Count - 1)
            {
                return null;
            }
            return chip.FrequencyDefaults[param];
        }

        public void Update(ReceiverCard receiver, AddFrequencyModel model)
        {
            FrequencyModel = model;
            this.UpdateReceiverCardToUIParam();
            UpdateCapability();
        }

        /// <summary>
        /// 灌入的扫描行数配置
        /// </summary>
        /// <param name="registers"></param>
        /// <param name="index"></param>
        /// <param name="startBit"></param>
        /// <param name="endBit"></param>
        public override void SetScanCountToRegister(List<Register> registers, ushort index = 0, byte startBit = 5, byte endBit = 0)
        {
            //Group 12 Register 0
            base.SetScanCountToRegister(registers, 0, 6, 0);//这里的XML片段为小屏芯片时代 SPI下发后变排列顺序在 shift0  ，这里设置为shift0的最大值
        }

        /// <summary>
        /// 此方法决定读取默认配置的计算方法
        /// </summary>
        public override void UpdateCapability(float vsfreq = -1)
        {
            if (_receiverCard == null)
            {
                return;
            }

            // The rate is chosen in this order. An explicit vsfreq is used as given. Otherwise a
            // positive FixedValue from the model is used. Otherwise the rate is 60. For example,
            // vsfreq -1 with FixedValue 120 gives 120, while vsfreq 50 gives 50 whatever
            // FixedValue is.
            var rate = 60f;

            if (vsfreq != -1)
            {
                rate = vsfreq;
            }

            if (FrequencyModel != null && FrequencyModel.FixedValue > 0 && vsfreq == -1)
            {
                rate = FrequencyModel.FixedValue;
            }

            base.UpdateCapability(vsfreq);

            var calculator = new Chip_DP3364SA_Caculator();
            calculator.UpdateCapability<ModuleChipType>(new object[] { _receiverCard, rate, false, _chipSetting });

            try
            {
                GrayDepth = (int)_receiverCard.ConstData.CapabilityParam.GrayDepth;
                // With DclkClock 25, PLLM 4 and PLLN 2, GclkClock is 50 and GclkUnitCycle is 125 /
                // 50 = 2.5, truncated to 2. A null DclkClock converts to 0, and the division then
                // throws.
                GclkClock = (decimal)(Convert.ToSingle(DclkClock?.Value) * PLLM / PLLN);
                _receiverCard.ConstData.CapabilityParam.GclkUnitCycle = (uint)(125 / GclkClock);
                // For example, 8 refreshes per VS at 60 Hz gives a refresh rate of 480.
                RefreshRate = (int)(_receiverCard.ConstData.CapabilityParam.RefNumPerVs * rate);
                BrightEfficiency = (decimal)(_receiverCard.ConstData.CapabilityParam.BrightEfficiency * 100);
            }
            catch (DivideByZeroException ex)
            {

                LogHelper.WriteLog(new MsgInfo() { 
                    Caption = "DP类芯片计算参数错误",
                    Content = "Function = UpdateCapability, Exception="+ex.StackTrace,
                    ErrLevel = Common.Log.ErrLevel.Error
                });
            }

            SetNUmerHighGrayMaxVal();
            SetNUmerHighGrayIndependentRefresh();
            SetReg13Bit7To6();
            _receiverCard.ConstData.CapabilityParam.MaxGamma = calculator.GetMaxGamma();
            // GrayDepth is set again from the calculator here, replacing the value read from the
            // capability earlier in the method.
            _receiverCard.ConstData.CapabilityParam.GrayDepth = (uint)calculator.GetGrayDepth(_receiverCard);
            GrayDepth = (int)_receiverCard.ConstData.CapabilityParam.GrayDepth;
            SetGclkClockToPLLjust();
            SetGclkNumLinesMaxVal();

            CheckBrightEfficiency();
            SetControlStatus(rate);
        }

        /// <summary>
        /// 设置控件状态
        /// </summary>
        /// <param name="filedRate">场频值</param>
        public void SetControlStatus(float filedRate)
        {
            CheckDclkRate(filedRate);//DCLK
            // The PLLM box is a control of the host's page: left alone while sending (no page shown).
            if (!Nova.DMLayer.Object.CommonConstValue.Instance.IsSending) CheckGclk();
        }

        /// <summary>
        /// 检查GCLK
        /// </summary>
        private void CheckGclk()
        {

            if (!(ExpandHelper.FindFrequencyControl("PLLM", FreqyencyGroupEnum.根数屏设置) is NovaComboBox comboBox))
            {
                return;
            }

            // The PLLM box is flagged as an error when the target GCLK exceeds 40. If the box is
            // not found, the method returns without changing anything.
            comboBox.IsError = _receiverCard.ConstData.CapabilityParam.TargetGclk > 40;
        }

        /// <summary>
        /// 切换场频， 全灰度最大时钟
        /// </summary>
        /// <param name="vsfreq"></param>
        public override void RegisterUpdateCapability(float vsfreq = -1)
        {
            if(_receiverCard.ConstData.CabinetConstructionInfo == null || _receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos == null)
            {
                return;
            }
            // The comparison is exact float equality, so only the model's own fixed frequency
            // triggers an update.
            if(vsfreq != FrequencyModel.FixedValue)
            {
                return;
            }
            var ch = _receiverCard.ChipList?[_receiverCard.SelectChipModelIndex] as ChipCommon.Interfaces.IChipCommon;
            var chip = Chip as ChipCommon.Interfaces.IChipCommon;
            // The update stops when the card's selected chip model differs from the chip this
            // entry was initialised with.
            if(ch == null || chip == null || ch.ModeName != chip.ModeName)
            {
                return;
            }

            // Register data is synced before the recalculation. The recalculation is called
            // without a frequency, so the rate again comes from FixedValue.
            SyncRegisterData();
            UpdateCapability();
        }
    }
}
