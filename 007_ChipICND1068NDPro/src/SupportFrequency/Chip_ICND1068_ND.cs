/*
 * Chip plugin for the ICND1068_ND that keeps a list of per-frequency card parameters (CardParam)
 * and register models (Register), both addressed by SelectIndex, together with the shared
 * _receiverCard. It copies a chosen setting from the selected entry to every entry and builds
 * default register models, either from the receiver card's register groups or from the selected
 * model. It patches scan-board byte buffers at fixed offsets and prepares the display, bad-point,
 * power-on and point-detect buffers. For auto-set steps it calls the base, then
 * Chip_ICND1068_ND_AutoSetProperty, and for two of them it copies the low six bits of register
 * group 0 back into the selected register model.
 */
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.Public.Enums;
using Common.Log;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.SampleFrameWork.Common;
using Nova.SILayer.HardwareWrapper;
using ScanBoardAccessor;
using System.Collections.Generic;
using System.Windows.Controls;
using Common.Params;
using Common.SmartSetting.CommonData;
using Chip_ICND1068_ND_Pro.SmartSettings;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Chip_ICND1068_ND_Pro.SupportFrequency
{
    /// <summary>
    /// Each UI and capability-update entry is a comma-separated pair of a DLL file name and a full
    /// type name.
    /// </summary>
    [ChipPlugin("ICND1068_ND", "1", true, "1.0.0.1", "222222", VsFreqVersion = FreVerionEnum.VsFre2_1,
        MainFrmDllFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.CommonUI.UC_FrequencyContent",
        AddFrequencyFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.AddFrequencyUIs.AddFrequency_CPNZSY2",
        UpdateCapabilityFullName = "ChipCommon.dll,ChipCommon.Instances.UpdateCapabilityByCharp")]
    public class Chip_ICND1068_ND : ChipAbstract2<Chip_ICND1068_ND_Capability>, ICommunication2, IConvertChipReadDataFromScanBoard, ICommonCbbInterface
    {
        public override float VsFreqVersion => 2;
        /// <summary>
        /// Null entries in CardParam are skipped by the null-conditional call; each entry is
        /// cleared before the base cleanup runs.
        /// </summary>
        protected override void ClearCardParamReferences()
        {
            if (CardParam != null)
            {
                foreach (var cap in CardParam)
                {
                    cap?.ClearReferences();
                }
            }
            base.ClearCardParamReferences();
        }

        protected override void ClearRegisterVMReferences()
        {
            if (Register != null && Register.Count > 0)
            {
                foreach (var reg in Register)
                {
                    // The view model is reached through the register's control; if UC_Resister is
                    // not a UserControl, or its DataContext is another type, the as-casts give
                    // null and the entry is skipped.
                    var vm = (reg.UC_Resister as UserControl)?.DataContext as Chip_ICND1068_ND_Pro.ViewModel.UC_ICND1068_ND_ExtendViewModel;
                    vm?.ClearReferences();
                }
            }
            base.ClearRegisterVMReferences();
        }
        public override void SynAllFreParam(ReceiverParamEnum paramEnum)
        {
            try
            {
                // Nothing is synchronized while editing is in progress, or when SelectIndex is at
                // or past the end of CardParam.
                if (!ConstValue.Instance.IsEditing && CardParam != null && SelectIndex < CardParam.Count)
                {
                    var currentParam = CardParam[SelectIndex];
                    switch (paramEnum)
                    {
                        case ReceiverParamEnum.DCLK:
                            for (int i = 0; i < CardParam.Count; i++)
                            {
                                // DclkUnitCycle is overwritten on every pass, so after the loop it
                                // holds the DclkClock key of the last entry, not the selected one;
                                // DrivedDclkMode is copied from the selected entry into all
                                // entries, including itself.
                                _receiverCard.ConstData.CapabilityParam.DclkUnitCycle = (uint)CardParam[i].DclkClock.Key;
                                CardParam[i].DrivedDclkMode = CardParam[SelectIndex].DrivedDclkMode;
                            }
                            break;
                        case ReceiverParamEnum.BlankTime:
                            // The other cases copy one field from the selected entry into every
                            // entry; an enum value not listed here changes nothing but still
                            // reaches the save and update below.
                            CardParam.ForEach(x => x.BlankTime = currentParam.BlankTime);
                            break;
                        case ReceiverParamEnum.BalnkStartcbb:
                            CardParam.ForEach(x => x.BalnkStartTimecbb = currentParam.BalnkStartTimecbb);
                            break;
                        case ReceiverParamEnum.GateLine005:
                            CardParam.ForEach(x => x.RowChangPointEndLabCbb = currentParam.RowChangPointEndLabCbb);
                            break;
                        case ReceiverParamEnum.GateLine033:
                            CardParam.ForEach(x => x.RowCtrlEndCbb = currentParam.RowCtrlEndCbb);
                            break;
                    }

                    // Only the selected entry is saved to the receiver card and has its capability
                    // updated, after the copy, so it sends the values just shared.
                    currentParam.SaveUIParamToReceiverCard();
                    currentParam.UpdateCapability(-1f);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged at error level and not rethrown, so a failed sync leaves
                // earlier copies in place.
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "ICND1068_ND场频2.1更新参数同步异常=>SynAllFreParam",
                    Content = ex.Message,
                    ErrLevel = ErrLevel.Error
                });
            }
        }
        /// <summary>
        /// Builds a fresh register model whose control is a new extend control; the register list
        /// is filled only if the control still exists after Init.
        /// </summary>
        public override RegisterModel GetDefaultRegister()
        {
            var model = new RegisterModel
            {
                UC_Resister = new Chip_ICND1068_ND_Pro.ViewModel.UC_ICND1068_ND_Extend(),
                Registers = new List<ChipCommon.Model.Register>()
            };
            model.Init();

            if (model.UC_Resister == null)
            {
                return model;
            }

            var regList = new List<ChipCommon.Model.Register>();
            // With no register models yet, defaults come from the receiver card's register groups;
            // otherwise the selected model is copied.
            var useConstDefaults = Register == null || Register.Count == 0;
            if (useConstDefaults)
            {
                CreateRegistersFromConstData(model, regList);
            }
            else
            {
                CreateRegistersFromExisting(model, regList);
            }

            ((IUCPropertyNotify)model.UC_Resister.DataContext).SetAllRegisterToNormalMode(regList);

            return model;
        }

        /// <summary>
        /// Adds one register per entry in ChipRegisterGroups, indexed by position; the ushort casts
        /// keep only the low 16 bits, so a value of 0x12345 becomes 0x2345.
        /// </summary>
        private void CreateRegistersFromConstData(RegisterModel model, List<ChipCommon.Model.Register> regList)
        {
            var groups = CommonConstValue.Instance.ReceiverCardInstance.ConstData.ChipRegisterGroups;
            for (int i = 0; i < groups.Length; i++)
            {
                var group = groups[i];
                var reg = CreateRegister(model, i, (ushort)group.Red, (ushort)group.Green, (ushort)group.Blue, (ushort)group.VRed);
                model.AddRegister(reg);
                regList.Add(reg);
            }
        }

        /// <summary>
        /// Copies R, G, B and V from each register of Register[SelectIndex], which is used here
        /// without a range check.
        /// </summary>
        private void CreateRegistersFromExisting(RegisterModel model, List<ChipCommon.Model.Register> regList)
        {
            var existingRegs = Register[SelectIndex].Registers;
            for (int i = 0; i < existingRegs.Count; i++)
            {
                var existingReg = existingRegs[i];
                var reg = CreateRegister(model, i, (ushort)existingReg.R, (ushort)existingReg.G, (ushort)existingReg.B, (ushort)existingReg.V);
                model.AddRegister(reg);
                regList.Add(reg);
            }
        }
        /// <summary>
        /// The base patch runs first; a null buffer or one under 512 bytes then gets no
        /// chip-specific bytes.
        /// </summary>
        public override void IReplace02Address(ref byte[] data, bool isSmartMode = false)
        {
            base.IReplace02Address(ref data, isSmartMode);
            if (data == null || data.Length < 512)
            {
                return;
            }
            //返回大板的V0的值， true为返回实际的V0，false为返回v0取反后的值
            data[425] = (byte)(UIntOperation.GetBitsValue(_receiverCard.ConstData.ChipRegisterGroups[14].Red, 1, 1) == 1 ? 0x55 : 0x54);
            data[493] = 0x01;
        }
        public override void IReplacecbbAddress(byte[] data, bool isSmartMode = false)
        {
            // Unlike the 02 patch, the length check comes before the base call, so a buffer under
            // 1024 bytes is left untouched.
            if (data == null || data.Length < 1024)
            {
                return;
            }
            base.IReplacecbbAddress(data, isSmartMode);
            ChipHelper.IReplacecbbData(data, _receiverCard);
            // When scan P615 is supported, bytes 134 and 123 are set after the helper fills the
            // buffer, so these values win.
            if (ConstFunctionList.Instance.IsSupportScanP615)
            {
                data[134] = 0x01;
                data[123] = 0x2F;
            }
        }

        /// <summary>
        /// Starts from the same patch as the display buffer, then overrides blank time and bytes
        /// 123 and 134 for bad-point use.
        /// </summary>
        private void IReplacecbbBadPoint(byte[] data)
        {
            IReplacecbbAddress(data, false);
            // Blank time is turned into DCLK cycles, rounded up, and stored little-endian in bytes
            // 64 and 65; for example, BlankTime 1000 with DclkUnitCycle 30 gives 33.33, rounded up
            // to 34, so byte 64 is 34 and byte 65 is 0.
            var bitBlank = (int)Math.Ceiling(_receiverCard.ConstData.DecodeParamCBB.BlankTime / (double)_receiverCard.ConstData.CapabilityParam.DclkUnitCycle);
            data[64] = (byte)bitBlank;
            data[65] = (byte)(bitBlank >> 8);
            data[123] = 0x10;//bit5  GL341[5:0]@41A	 25
            data[134] = 0x01;
        }

        /// <summary>
        /// Starts from the display patch, then sets byte 134 and bytes 56 and 57 for power-on use.
        /// </summary>
        private void IReplacecbbPowerOn(byte[] data)
        {
            IReplacecbbAddress(data, false);
            data[134] = 0x01;
            //RURGURBU=11     (@38A[1:0],@39A[1:0])
            data[56] = 0x22;
            data[57] = 0x00;
        }

        /// <summary>
        /// Order matters: each buffer is produced by ScanboardCbbData from the receiver card's
        /// state at that moment, so the register copies for bad point and latch power are set
        /// before the buffers that follow them.
        /// </summary>
        public void SetRegisterBadPoint(bool isSmartMode = false)
        {
            _receiverCard.ConstData.ChipRegisterBadPoint = ChipCommon.Helper.WriteRegisterHelper.CopyRegValueGroup(_receiverCard.ConstData.ChipRegisterGroups, 16);
            ChipHelper.SetBadPointRegiser(_receiverCard);

            // 显示数据
            _receiverCard.Scanboard02Info.SendDataDisplay = ReceiverCardOperate.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbAddress(_receiverCard.Scanboard02Info.SendDataDisplay);

            _receiverCard.Scanboard02Info.SendDataBadPoint = ReceiverCardOperate.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbBadPoint(_receiverCard.Scanboard02Info.SendDataBadPoint);

            _receiverCard.ConstData.ChipRegisterLatPower = WriteRegisterHelper.CopyRegValueGroup(_receiverCard.ConstData.ChipRegisterGroups);
            _receiverCard.Scanboard02Info.SendDataPowerOn = ReceiverCardOperate.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            IReplacecbbPowerOn(_receiverCard.Scanboard02Info.SendDataPowerOn);

            _receiverCard.ConstData.ChipRegisterPointDetect = ChipHelper.GetPointDetectRegValueGroup();
            // The point-detect buffer is a copy of the bad-point buffer, so patching it does not
            // change SendDataBadPoint; it must run after the bad-point buffer exists.
            _receiverCard.Scanboard02Info.SendDataPointDtect = new byte[_receiverCard.Scanboard02Info.SendDataBadPoint.Length];
            Array.Copy(_receiverCard.Scanboard02Info.SendDataBadPoint, _receiverCard.Scanboard02Info.SendDataPointDtect, _receiverCard.Scanboard02Info.SendDataBadPoint.Length);
            ChipHelper.IReplacecbbPointDetect(_receiverCard.Scanboard02Info.SendDataPointDtect, _receiverCard);

        }

        public override bool FilledModuleInfoToScanBoardProperty()
        {
            // If the base fails, the chip-specific fill is skipped and false is returned.
            if (base.FilledModuleInfoToScanBoardProperty() == false)
            {
                return false;
            }
            return Chip_ICND1068_ND_AutoSetProperty.FilledModuleInfoToScanBoardProperty(_receiverCard);
        }

        public override bool UpdateScanBoardParamAfterScanSetting(AutoSetStepParam param)
        {
            // The base result is ignored and the method always returns true; the register model is
            // synced after the helper changes the register groups.
            base.UpdateScanBoardParamAfterScanSetting(param);
            Chip_ICND1068_ND_AutoSetProperty.UpdateScanBoardParamAfterScanSetting(_receiverCard);

            // 将ScanDataLen同步回Register中的Scan Count值（GL130 bit第5~0位）
            SyncScanCountFromChipRegisterGroupsToRegisters();
            return true;
        }

        public override bool UpdateScanBoardParamAfterDistributionFinish(AutoSetStepParam param)
        {
            // The base result is ignored here as well, with the same sync after the helper's
            // update.
            base.UpdateScanBoardParamAfterDistributionFinish(param);
            Chip_ICND1068_ND_AutoSetProperty.UpdateScanBoardParamAfterDistributionFinish(_receiverCard);
            
            // 将ScanDataLen同步回Register中的Scan Count值（GL130 bit第5~0位）
            SyncScanCountFromChipRegisterGroupsToRegisters();
            return true;
        }

        public override bool GetAutoStepRGBShowHeight(out int height)
        {
            // The shown height is the maximum scan count from the helper, and the method always
            // reports success.
            height = Chip_ICND1068_ND_AutoSetProperty.GetMaxScanCount(CommonConstValue.Instance.ReceiverCardInstance);
            return true;
        }

        public override bool IsSupportScanType(AutoSetStepParam param)
        {
            var val = Chip_ICND1068_ND_AutoSetProperty.GetMaxScanCount(CommonConstValue.Instance.ReceiverCardInstance);
            // A null param, or a scan type whose numeric value is above the maximum scan count, is
            // rejected; for example, with a maximum of 32 a ScanType of 64 returns false.
            if (param == null || (int)param.ScanType > val)
            {
                return false;
            }
            return true;
        }

        public override void UpdateScanParamBeforeReturnScanSetting(ReceiverCard card)
        {
            base.UpdateScanParamBeforeReturnScanSetting(card);
            // The base receives the card argument, while the helper works on the _receiverCard
            // field.
            Chip_ICND1068_ND_AutoSetProperty.UpdateScanParamBeforeReturnScanSetting(_receiverCard);
        }

        /// <summary>
        /// 将ChipRegisterGroups中由整定流程引起的值同步到各寄存器UC界面对应的数据实体域中
        /// <para>将ScanDataLen同步回Register中的Scan Count值（GL130 bit第5~0位）</para>
        /// </summary>
        private void SyncScanCountFromChipRegisterGroupsToRegisters()
        {
            // Each guard returns silently, so a missing receiver card, an empty model list, a
            // SelectIndex out of range, or a selected model with no registers leaves everything
            // unchanged.
            if (_receiverCard?.ConstData?.ChipRegisterGroups == null || Register == null || Register.Count == 0)
            {
                return;
            }

            int selectIndex = SelectIndex;
            if (selectIndex < 0 || selectIndex >= Register.Count)
            {
                return;
            }

            var currentRegisterModel = Register[selectIndex];
            if (currentRegisterModel?.Registers == null || currentRegisterModel.Registers.Count == 0)
            {
                return;
            }

            // ChipRegisterGroups[0] = { Red = GL069, Green = GL130, Blue = GL128 }
            // Registers[0].R = GL069, Registers[0].G = GL130, Registers[0].B = GL128
            RegValueGroup group0 = _receiverCard.ConstData.ChipRegisterGroups[0];
            if (group0 == null)
            {
                return;
            }

            if (currentRegisterModel.Registers.Count > 0)
            {
                // 从ChipRegisterGroups[0].Red中提取GL069的bit[5:0]
                ushort gl069Bit5To0 = (ushort)UIntOperation.GetBitsValue(group0.Red, 6, 0);
                // 从ChipRegisterGroups[0].Green中提取GL130的bit[5:0]
                ushort gl130Bit5To0 = (ushort)UIntOperation.GetBitsValue(group0.Green, 6, 0);
                // 从ChipRegisterGroups[0].Blue中提取GL128的bit[5:0]
                ushort gl128Bit5To0 = (ushort)UIntOperation.GetBitsValue(group0.Blue, 6, 0);

                // Only the low six bits of R, G and B in the first register are replaced, the
                // higher bits are kept, and V is not touched; for example, group0.Green = 0xC5
                // gives 0x05, and reg0.G = 0xFA becomes 0xC5.
                var reg0 = currentRegisterModel.Registers[0];
                if (reg0 != null)
                {
                    // 同步GL069的bit[5:0]到Registers[0].R
                    reg0.R = UIntOperation.SetBitsValue(reg0.R, 6, 0, gl069Bit5To0);
                    // 同步GL130的bit[5:0]到Registers[0].G
                    reg0.G = UIntOperation.SetBitsValue(reg0.G, 6, 0, gl130Bit5To0);
                    // 同步GL128的bit[5:0]到Registers[0].B
                    reg0.B = UIntOperation.SetBitsValue(reg0.B, 6, 0, gl128Bit5To0);
                }
            }
        }
    }
}
