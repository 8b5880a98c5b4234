/*
 * Builds and patches the register and scan-board configuration for one LED driver chip type on a
 * receiving card. Register models are seeded either from the receiver card's ChipRegisterGroups or
 * from the currently selected entry in Register, and handed to a WPF control for editing. The cbb
 * and 02 byte buffers get the base layout first, and then have fixed offsets overwritten with
 * values from the card's capability and decode parameters. SetRegisterBadPoint derives bad-point
 * and power-on register groups from ChipRegisterGroups and produces three buffers from them.
 * Auto-set steps go to Chip_MBI5756_ND_AutoSetProperty, and scan bits are then copied back into
 * the selected Register model.
 */
using ChipCommon;
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Chip_MBI5756_ND_Pro.ViewModel;
using Chip_MBI5756_ND_Pro.SmartSettings;
using Common.Log;
using Common.Params;
using Common.Public.Enums;
using Common.SmartSetting.CommonData;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.SILayer.HardwareWrapper;
using Nova.SampleFrameWork.Common;
using ScanBoardAccessor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Chip_MBI5756_ND_Pro.SupportFrequency2_1
{
    /// <summary>
    /// The UI, add-frequency and capability types are given as "assembly,type" strings, not type
    /// references, so the compiler does not check that they exist or match.
    /// </summary>
    [ChipPluginAttribute(
    "MBI5756_ND",
    "1",
    isImplementFreq: true,
    assemblyVersion: "1.0.0.1",
    "MBI5756_ND场频自适应2.1",
    MainFrmDllFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.CommonUI.UC_FrequencyContent",
    AddFrequencyFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.AddFrequencyUIs.AddFrequency_CPNZSY2",
    UpdateCapabilityFullName = "ChipCommon.dll,ChipCommon.Instances.UpdateCapabilityByCharp",
    VsFreqVersion = FreVerionEnum.CHIPTWOVSSYNC)]
    public class Chip_MBI5756_ND : ChipAbstract2<Chip_MBI5756_ND_Capability>, ICommunication2, IConvertChipReadDataFromScanBoard, ICommonCbbInterface
    {

        /// <summary>
        /// Constant 2 for every instance; the property has no setter.
        /// </summary>
        public override float VsFreqVersion
        {
            get { return 2; }
        }
        /// <summary>
        /// A null list is skipped and null entries are skipped through the null-conditional call.
        /// The base clear runs only after this class's parameters have dropped their references.
        /// </summary>
        protected override void ClearCardParamReferences()
        {
            if (CardParam != null)
            {
                foreach (var param in CardParam)
                {
                    param?.ClearReferences();
                }
            }
            base.ClearCardParamReferences();
        }

        /// <summary>
        /// Only register models whose control's DataContext is the extend view model are cleared
        /// here; any other DataContext is left for the base method. A null Register makes the Count
        /// test false, so nothing is visited.
        /// </summary>
        protected override void ClearRegisterVMReferences()
        {
            if (Register?.Count > 0)
            {
                foreach (var registerModel in Register)
                {
                    if (registerModel.UC_Resister?.DataContext is UC_MBI5756_ND_ExtendViewModel vm)
                    {
                        vm.ClearReferences();
                    }
                }
            }
            base.ClearRegisterVMReferences();
        }

        /// <summary>
        /// Copies one field from the selected CardParam to every entry, the selected entry
        /// included. The copy is skipped while editing and when SelectIndex is not below the list
        /// count.
        /// </summary>
        public override void SynAllFreParam(ReceiverParamEnum paramEnum)
        {
            try
            {
                if (!Common.Params.ConstValue.Instance.IsEditing && CardParam != null && SelectIndex < CardParam.Count)
                {
                    var currentParam = CardParam[SelectIndex];
                    switch (paramEnum)
                    {
                        case ReceiverParamEnum.BlankTime:
                            this.CardParam.ForEach(x => x.BlankTime = currentParam.BlankTime);
                            break;
                        case ReceiverParamEnum.BalnkStartTimecbb:
                            this.CardParam.ForEach(x => x.BalnkStartTimecbb = currentParam.BalnkStartTimecbb);
                            break;
                        case ReceiverParamEnum.RowChangPointEndLabCbb:
                            this.CardParam.ForEach(x => x.RowChangPointEndLabCbb = currentParam.RowChangPointEndLabCbb);
                            break;
                        case ReceiverParamEnum.RowCtrlEndCbb:
                            this.CardParam.ForEach(x => x.RowCtrlEndCbb = currentParam.RowCtrlEndCbb);
                            break;
                        default:
                            break;
                    }
                    // Only the selected entry is saved and updated, although the switch changed
                    // every entry. This also runs for enum values that fall to the default case
                    // and copy nothing.
                    currentParam.SaveUIParamToReceiverCard();
                    currentParam.UpdateCapability(-1f);
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged and nothing is rethrown, so the caller
                // cannot tell that the sync failed.
                LogHelper.WriteLog(new MsgInfo { Caption = "MBI5756_ND场频2.1更新参数同步异常=>SynAllFreParam", Content = ex.Message, ErrLevel = default(ErrLevel) });
            }
        }

        /// <summary>
        /// Returns a new model that is never stored in Register. Its registers come from
        /// ChipRegisterGroups when no register set exists yet, and otherwise from the set at
        /// SelectIndex. The control's DataContext must implement IUCPropertyNotify, because the
        /// cast at the end throws otherwise.
        /// </summary>
        public override RegisterModel GetDefaultRegister()
        {
            var model = new RegisterModel
            {
                UC_Resister = new UC_MBI5756_ND_Extend(),
                Registers = new List<Register>()
            };
            model.Init();
            // If Init leaves the control null, the model is returned with its empty register list
            // and no registers are added.
            if (model.UC_Resister == null)
                return model;

            var regList = new List<Register>();
            // A null or empty Register means no user-edited set exists, so the defaults come from
            // the card constants.
            bool isNewClass = this.Register == null || this.Register.Count == 0;
            if (isNewClass)
            {
                CreateRegistersFromConstData(model, regList);
            }
            else
            {
                CreateRegistersFromExisting(model, regList);
            }

            ((IUCPropertyNotify)model.UC_Resister.DataContext).
                SetAllRegisterToNormalMode(regList);
            return model;
        }

        /// <summary>
        /// Adds one register per group, in group order, with the group index as its index. Reads
        /// the shared ReceiverCardInstance, not _receiverCard. The ushort casts keep the low 16
        /// bits, so a Red of 0x12345 becomes 0x2345.
        /// </summary>
        private void CreateRegistersFromConstData(RegisterModel model, List<Register> regList)
        {
            var chipRegs = CommonConstValue.Instance.ReceiverCardInstance.ConstData.ChipRegisterGroups;
            for (int i = 0; i < chipRegs.Length; i++)
            {
                var values = chipRegs[i];
                var reg = CreateRegister(model, i,
                    (ushort)values.Red,
                    (ushort)values.Green,
                    (ushort)values.Blue,
                    (ushort)values.VRed);
                model.AddRegister(reg);
                regList.Add(reg);
            }
        }

        /// <summary>
        /// SelectIndex must be a valid index into Register, because nothing here checks it. The new
        /// model gets as many registers as the selected set has, each built from that register's R,
        /// G, B and V.
        /// </summary>
        private void CreateRegistersFromExisting(RegisterModel model, List<Register> regList)
        {
            var existingRegs = Register[SelectIndex].Registers;
            for (int i = 0; i < existingRegs.Count; i++)
            {
                var existingReg = existingRegs[i];
                var reg = CreateRegister(model, i,
                    (ushort)existingReg.R,
                    (ushort)existingReg.G,
                    (ushort)existingReg.B,
                    (ushort)existingReg.V);
                model.AddRegister(reg);
                regList.Add(reg);
            }
        }
        /// <summary>
        /// The base layout is applied first, and then byte 425 is overwritten. Buffers shorter than
        /// 512 bytes keep only the base changes.
        /// </summary>
        public override void IReplace02Address(ref byte[] data, bool isSmartMode = false)
        {
            base.IReplace02Address(ref data, isSmartMode);
            if (data == null || data.Length < 512)
                return;

            // The two possible bytes differ only in bit 0. When bit 13 of group 0's Red reads 1
            // (for example 0x2000), byte 425 gets 0x55; when it reads 0 (for example 0x1FFF), it
            // gets 0x54.
            uint movevalue = _receiverCard.ConstData.ChipRegisterGroups[0].Red;
            data[425] = (byte)(movevalue.GetBitsValue(13, 13) == 1 ? 0x55 : 0x54);
        }

        /// <summary>
        /// A buffer shorter than 1024 bytes is returned untouched, and even the base layout is not
        /// applied. The base call runs before the fixed-offset writes so that these writes win.
        /// Multi-byte values are stored low byte first: 0xF4,0x01 at 58–59 is 500 and 0xA0,0x0F at
        /// 60–61 is 4000.
        /// </summary>
        public override void IReplacecbbAddress(byte[] data, bool isSmartMode = false)
        {
            if (data == null || data.Length < 1024)
                return;
            // A new calculator is created on each call and seeded from _receiverCard before any of
            // its getters are used below.
            Chip_MBI5756_ND_Caculator computer = new Chip_MBI5756_ND_Caculator();
            computer.SetPreNumer(_receiverCard, 60);

            // Every offset that is not written below keeps the value the base layout gives it.
            base.IReplacecbbAddress(data, isSmartMode);
            //0x10
            data[56] = 0x10;
            data[57] = 0x0;
            //hc0_m.regs.PTN_GEN_LINE = 9'd500;
            data[58] = 0xF4; data[59] = 0x01;
            //hc0_m.regs.PTN_GEN_DOT = 12'd4000;
            data[60] = 0xA0; data[61] = 0x0F;
            //hc0_m.regs.CHIP2204_GEN_DOT = 12'd4000;
            data[62] = (byte)_receiverCard.ConstData.CapabilityParam.ShiftUnitCount;
            data[63] = (byte)(_receiverCard.ConstData.CapabilityParam.ShiftUnitCount >> 8);
            // BlankTime is split the same way as ShiftUnitCount: 300 (0x012C) gives 0x2C at 64 and
            // 0x01 at 65. Bits above 16 are dropped.
            data[64] = (byte)(_receiverCard.ConstData.DecodeParamCBB.BlankTime);
            data[65] = (byte)(_receiverCard.ConstData.DecodeParamCBB.BlankTime >> 8);
            //hc[0x4018]={11'h00 ,hc0_m.regs.BB_CTRL};
            data[66] = 0x40;
            data[67] = 0x00;

            //hc[0x4020]={4'd0,hc0_m.regs.PWM_STA_SEG,4'd0,hc0_m.regs.CHIP2204_GEN_DOT};
            data[76] = (byte)_receiverCard.ConstData.CapabilityParam.ShiftUnitCount;
            data[77] = (byte)(_receiverCard.ConstData.CapabilityParam.ShiftUnitCount >> 8);
            
            //read_buf[0];
            //读的时候，读到当前寄存器的数据
            //0x541f
            data[82] = 0x3F;
            data[83] = 0x0;
            data[84] = 0x3F;

            //hc[0x4048]={4'd0,hc0_m.regs.GCLK_TOT_DOT};
            //hc[0x404C]={11'h00 ,hc0_m.regs.PWM_STA_LINE};
            data[91] = (byte)_receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan;
            data[92] = (byte)(_receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan >> 8);

            //hc[0x4050]={8'd0,8'd3};
            //hc[0x4054]={3'd0, hc0_m.regs.DISP_PER_BRK};
            data[93] = (byte)computer.GetLineOpUnitNumPerScan(_receiverCard);
            // The getter is called separately for each byte, so the two bytes form one value only
            // if repeated calls return the same result. The same value is written again at
            // 105–106.
            data[94] = (byte)(computer.GetLineOpUnitNumPerScan(_receiverCard) >> 8);

            //hc[0x4058]={1'h0 ,hc0_m.regs.REFR_DOT};
            data[95] = (byte)(computer.GetNwaitTime(null));
            // The wait time is requested with a null argument, and its low 16 bits go to 95–96.
            data[96] = (byte)(computer.GetNwaitTime(null) >> 8);

            //hc[0x4060]={5'h0,hc0_m.regs.GDLN_H1_DOT,5'h00,hc0_m.regs.GDLN_L1_DOT};
            data[105] = (byte)computer.GetLineOpUnitNumPerScan(_receiverCard);
            data[106] = (byte)(computer.GetLineOpUnitNumPerScan(_receiverCard) >> 8);

            // TotalGclkUintCountPerScan is written a second time here, matching offsets 91–92.
            data[111] = (byte)_receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan;
            data[112] = (byte)(_receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan >> 8);
            //0x545e
            //read_buf[0];
            //不重要了，跟LED驱动无关

            //0x5471
            data[123] = 0x10;

            //0x547f
            //read_buf[2];
            data[134] = 3;

            data[140] = 7;

            //5484
            data[141] = (byte)_receiverCard.ConstData.CapabilityParam.RefNumPerVs;
            // RefNumPerVs is written as a 16-bit value, low byte first.
            data[142] = (byte)(_receiverCard.ConstData.CapabilityParam.RefNumPerVs >> 8);

            //hc[0x549C]={1'h0,hc0_m.regs.NEW_GSP,1'h0,hc0_m.regs.NEW_IO_DELAY};
            data[161] = 0;

            //hc[0x54A4]={5'h0,hc0_m.regs.SCREEN_CYCLE_MODE,2'h0,hc0_m.regs.LINE_MULTIPLE,2'h1};
            data[164] = 1;
            data[165] = 0;

            //hc[0x54E4]={3'd0,hc0_m.regs.MAGIC_SEND,5'd8};
            data[229] = 8;
            // Offset 123 was set to 0x10 above for the normal buffer. The bad-point and power-on
            // helpers below write 0x8 and 0x20 to the same offset.
            data[230] = 34;

        }
        /// <summary>
        /// Calls the base layout directly rather than the public override above, so none of the
        /// chip-specific offsets are applied, and then sets offset 123 to 0x8. In
        /// SetRegisterBadPoint the base layout has already run on this buffer once.
        /// </summary>
        private void IReplacecbbBadPoint(byte[] data)
        {
            base.IReplacecbbAddress(data);
            data[123] = 0x8;
        }
        /// <summary>
        /// Same as the bad-point helper, but offset 123 gets 0x20 for the power-on buffer.
        /// </summary>
        private void IReplacecbbPowerOn(byte[] data)
        {
            base.IReplacecbbAddress(data);
            data[123] = 0x20;
        }
        /// <summary>
        /// Rebuilds all bad-point and power-on data on _receiverCard.ConstData and stores three
        /// buffers in Scanboard02Info. ChipRegisterGroups needs at least seven entries, because
        /// group 6 is read. The same bit edit is applied to Red, Green, Blue and VRed of each
        /// derived group.
        /// </summary>
        public void SetRegisterBadPoint(bool isSmartMode = false)
        {

            // Slot map: 0 is group 1 with bit 0 set; 1 is group 6 unchanged; 2 is group 0 with bit
            // 13 set; 3 and 4 are groups 2 and 3 with bit 15 cleared. Slot 5 is group 4 unchanged;
            // 6 and 7 are groups 2 and 3 with bit 15 set.
            _receiverCard.ConstData.ChipRegisterBadPoint = new RegValueGroup[08];
            _receiverCard.ConstData.ChipRegisterBadPoint[0] = _receiverCard.ConstData.ChipRegisterGroups[1].Clone();
            _receiverCard.ConstData.ChipRegisterBadPoint[0].Red =
                _receiverCard.ConstData.ChipRegisterBadPoint[0].Red.SetBitsValue(0, 0, 1);
            _receiverCard.ConstData.ChipRegisterBadPoint[0].Green =
                _receiverCard.ConstData.ChipRegisterBadPoint[0].Green.SetBitsValue(0, 0, 1);
            _receiverCard.ConstData.ChipRegisterBadPoint[0].Blue =
                _receiverCard.ConstData.ChipRegisterBadPoint[0].Blue.SetBitsValue(0, 0, 1);
            _receiverCard.ConstData.ChipRegisterBadPoint[0].VRed =
                _receiverCard.ConstData.ChipRegisterBadPoint[0].VRed.SetBitsValue(0, 0, 1);

            // Slot 1 gets no bit edits and is a plain clone of group 6.
            _receiverCard.ConstData.ChipRegisterBadPoint[1] = _receiverCard.ConstData.ChipRegisterGroups[06].Clone();
            _receiverCard.ConstData.ChipRegisterBadPoint[2] = _receiverCard.ConstData.ChipRegisterGroups[00].Clone();
            _receiverCard.ConstData.ChipRegisterBadPoint[2].Red =
                _receiverCard.ConstData.ChipRegisterBadPoint[2].Red.SetBitsValue(13, 13, 1);
            _receiverCard.ConstData.ChipRegisterBadPoint[2].Green =
                _receiverCard.ConstData.ChipRegisterBadPoint[2].Green.SetBitsValue(13, 13, 1);
            _receiverCard.ConstData.ChipRegisterBadPoint[2].Blue =
                _receiverCard.ConstData.ChipRegisterBadPoint[2].Blue.SetBitsValue(13, 13, 1);
            _receiverCard.ConstData.ChipRegisterBadPoint[2].VRed =
                _receiverCard.ConstData.ChipRegisterBadPoint[2].VRed.SetBitsValue(13, 13, 1);

            //是否可关
            _receiverCard.ConstData.ChipRegisterBadPoint[3] = _receiverCard.ConstData.ChipRegisterGroups[02].Clone();
            _receiverCard.ConstData.ChipRegisterBadPoint[3].Red =
                _receiverCard.ConstData.ChipRegisterBadPoint[3].Red.SetBitsValue(15, 15, 0x0);
            _receiverCard.ConstData.ChipRegisterBadPoint[3].Green =
                _receiverCard.ConstData.ChipRegisterBadPoint[3].Green.SetBitsValue(15, 15, 0x0);
            _receiverCard.ConstData.ChipRegisterBadPoint[3].Blue =
                _receiverCard.ConstData.ChipRegisterBadPoint[3].Blue.SetBitsValue(15, 15, 0x0);
            _receiverCard.ConstData.ChipRegisterBadPoint[3].VRed =
                _receiverCard.ConstData.ChipRegisterBadPoint[3].VRed.SetBitsValue(15, 15, 0x0);

            //是否可关
            _receiverCard.ConstData.ChipRegisterBadPoint[4] = _receiverCard.ConstData.ChipRegisterGroups[03].Clone();
            _receiverCard.ConstData.ChipRegisterBadPoint[4].Red =
                _receiverCard.ConstData.ChipRegisterBadPoint[4].Red.SetBitsValue(15, 15, 0x0);
            _receiverCard.ConstData.ChipRegisterBadPoint[4].Green =
                _receiverCard.ConstData.ChipRegisterBadPoint[4].Green.SetBitsValue(15, 15, 0x0);
            _receiverCard.ConstData.ChipRegisterBadPoint[4].Blue =
                _receiverCard.ConstData.ChipRegisterBadPoint[4].Blue.SetBitsValue(15, 15, 0x0);
            _receiverCard.ConstData.ChipRegisterBadPoint[4].VRed =
                _receiverCard.ConstData.ChipRegisterBadPoint[4].VRed.SetBitsValue(15, 15, 0x0);

            //是否可关
            _receiverCard.ConstData.ChipRegisterBadPoint[5] = _receiverCard.ConstData.ChipRegisterGroups[04].Clone();
            // Slots 6 and 7 pair with slots 3 and 4: the same source groups, but with bit 15 set
            // instead of cleared.
            _receiverCard.ConstData.ChipRegisterBadPoint[6] = _receiverCard.ConstData.ChipRegisterGroups[02].Clone();
            _receiverCard.ConstData.ChipRegisterBadPoint[6].Red =
                _receiverCard.ConstData.ChipRegisterBadPoint[6].Red.SetBitsValue(15, 15, 0x1);
            _receiverCard.ConstData.ChipRegisterBadPoint[6].Green =
                _receiverCard.ConstData.ChipRegisterBadPoint[6].Green.SetBitsValue(15, 15, 0x1);
            _receiverCard.ConstData.ChipRegisterBadPoint[6].Blue =
                _receiverCard.ConstData.ChipRegisterBadPoint[6].Blue.SetBitsValue(15, 15, 0x1);
            _receiverCard.ConstData.ChipRegisterBadPoint[6].VRed =
                _receiverCard.ConstData.ChipRegisterBadPoint[6].VRed.SetBitsValue(15, 15, 0x1);

            //是否可关
            _receiverCard.ConstData.ChipRegisterBadPoint[7] = _receiverCard.ConstData.ChipRegisterGroups[03].Clone();
            _receiverCard.ConstData.ChipRegisterBadPoint[7].Red =
                _receiverCard.ConstData.ChipRegisterBadPoint[7].Red.SetBitsValue(15, 15, 0x1);
            _receiverCard.ConstData.ChipRegisterBadPoint[7].Green =
                _receiverCard.ConstData.ChipRegisterBadPoint[7].Green.SetBitsValue(15, 15, 0x1);
            _receiverCard.ConstData.ChipRegisterBadPoint[7].Blue =
                _receiverCard.ConstData.ChipRegisterBadPoint[7].Blue.SetBitsValue(15, 15, 0x1);
            _receiverCard.ConstData.ChipRegisterBadPoint[7].VRed =
                _receiverCard.ConstData.ChipRegisterBadPoint[7].VRed.SetBitsValue(15, 15, 0x1);

            //坏点
            //坏点存储atom()=128
            //gclk_strength为0000,Tsugi_mask打开，打开40个PWM模块，gclk行宽，atom了宽度，等于没有到位
            //Xxb(0x54DA)[10:6]==读回ICATOM+1（没问题，我这边用到的是其最大值31）
            //hc0_m.regs.ATOM_BADPORT_IDX  
            _receiverCard.Scanboard02Info.SendDataDisplay = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            base.IReplacecbbAddress(_receiverCard.Scanboard02Info.SendDataDisplay);

            // The bad-point buffer gets the base layout, and then the helper runs the base layout
            // again and sets offset 123 to 0x8.
            _receiverCard.Scanboard02Info.SendDataBadPoint = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            base.IReplacecbbAddress(_receiverCard.Scanboard02Info.SendDataBadPoint);
            IReplacecbbBadPoint(_receiverCard.Scanboard02Info.SendDataBadPoint);
            //高电压拉控制寄存器
            //寄存器组数//
            int groupNum = _receiverCard.ConstData.ChipRegisterGroups.Length;
            //hc0_m.regs.LAT_SET_END 2'h0---2，2是最快的--0xA1A2A3寄存器index为-03
            _receiverCard.ConstData.ChipRegisterLatPower = new RegValueGroup[groupNum * 2];
            //上电 regs.test_wr3前4bit，6~9bit
            for (int i = 0; i < groupNum; i++)
            {
                _receiverCard.ConstData.ChipRegisterLatPower[i] = _receiverCard.ConstData.ChipRegisterGroups[i].Clone();
                if (i == 04)
                {
                    _receiverCard.ConstData.ChipRegisterLatPower[i].Red = _receiverCard.ConstData.ChipRegisterLatPower[i].Red.SetBitsValue(9, 8, 0);
                    _receiverCard.ConstData.ChipRegisterLatPower[i].Green = _receiverCard.ConstData.ChipRegisterLatPower[i].Green.SetBitsValue(9, 8, 0);
                    _receiverCard.ConstData.ChipRegisterLatPower[i].Blue = _receiverCard.ConstData.ChipRegisterLatPower[i].Blue.SetBitsValue(9, 8, 0);
                    _receiverCard.ConstData.ChipRegisterLatPower[i].VRed = _receiverCard.ConstData.ChipRegisterLatPower[i].VRed.SetBitsValue(9, 8, 0);
                }
            }
            for (int i = 0; i < groupNum; i++)
            {
                _receiverCard.ConstData.ChipRegisterLatPower[groupNum + i] = _receiverCard.ConstData.ChipRegisterGroups[i].Clone();
                if (i == 04)
                {
                    _receiverCard.ConstData.ChipRegisterLatPower[groupNum + i].Red = _receiverCard.ConstData.ChipRegisterLatPower[groupNum + i].Red.SetBitsValue(9, 8, 2);
                    _receiverCard.ConstData.ChipRegisterLatPower[groupNum + i].Green = _receiverCard.ConstData.ChipRegisterLatPower[groupNum + i].Green.SetBitsValue(9, 8, 2);
                    _receiverCard.ConstData.ChipRegisterLatPower[groupNum + i].Blue = _receiverCard.ConstData.ChipRegisterLatPower[groupNum + i].Blue.SetBitsValue(9, 8, 2);
                    _receiverCard.ConstData.ChipRegisterLatPower[groupNum + i].VRed = _receiverCard.ConstData.ChipRegisterLatPower[groupNum + i].VRed.SetBitsValue(9, 8, 2);
                }
            }

            //hc0_m.regs.TXE_STA_SEG 
            //寄存器组下面3位分别是
            _receiverCard.ConstData.LatRamPowerOn = new byte[]
            {
                04, 08, 16, 18, 13, 15, 06, 23,//FirstRow
                24, 25, 26, 27, 28, 29, 30, 31,
                //32--FATCHISO
                04, 08, 16, 18, 13, 15, 06, 23,//FirstRow
                24, 25, 26, 27, 28, 29, 30, 31,
            };
            //hc0_m.regs.TXE_STA_SEG 
            //寄存器组下面3位分别是
            _receiverCard.ConstData.LatRamDisplay = new byte[]
            {
                04, 08, 16, 18, 13, 15, 06, 23,//FirstRow
                24, 25, 26, 27, 28, 29, 30, 31,
                //32--FATCHISO
            };
            //hc0_m.regs.TXE_STA_SEG 
            _receiverCard.ConstData.LatRamBadPoint = new byte[] { 08, 06, 04, 16, 18, 13, 16, 18 };


            // Runs after LatRamPowerOn, which is the 16-byte display sequence repeated to 32
            // bytes, and after LatRamBadPoint, which has 8 entries, as many as the bad-point
            // groups. The base layout is applied and then offset 123 is set to 0x20.
            _receiverCard.Scanboard02Info.SendDataPowerOn = NormalSingleton<ReceiverCardOperate>.Instance.ScanboardCbbData(_receiverCard, isSmartMode);
            base.IReplacecbbAddress(_receiverCard.Scanboard02Info.SendDataPowerOn);
            IReplacecbbPowerOn(_receiverCard.Scanboard02Info.SendDataPowerOn);
        }
        /// <summary>
        /// When the base step fails, false is returned at once and the chip helper is not called.
        /// </summary>
        public override bool FilledModuleInfoToScanBoardProperty()
        {
            if (!base.FilledModuleInfoToScanBoardProperty())
                return false;
            return Chip_MBI5756_ND_AutoSetProperty.FilledModuleInfoToScanBoardProperty(_receiverCard);
        }
        /// <summary>
        /// The base result is discarded and true is always returned. The helper updates
        /// _receiverCard first, and only then are its scan bits copied into the selected register
        /// model, so that the model sees the new group values.
        /// </summary>
        public override bool UpdateScanBoardParamAfterScanSetting(AutoSetStepParam param)
        {
            base.UpdateScanBoardParamAfterScanSetting(param);
            Chip_MBI5756_ND_AutoSetProperty.UpdateScanBoardParamAfterScanSetting(_receiverCard);
            SyncScanCountFromChipRegisterGroupsToRegisters();
            return true;
        }
        /// <summary>
        /// Same order as the scan-setting step: the base result is discarded, the helper runs, and
        /// the scan bits are synced. The method always returns true.
        /// </summary>
        public override bool UpdateScanBoardParamAfterDistributionFinish(AutoSetStepParam param)
        {
            base.UpdateScanBoardParamAfterDistributionFinish(param);
            Chip_MBI5756_ND_AutoSetProperty.UpdateScanBoardParamAfterDistributionFinish(_receiverCard);
            SyncScanCountFromChipRegisterGroupsToRegisters();
            return true;
        }

        /// <summary>
        /// Height is the maximum scan count read from the shared ReceiverCardInstance, not from
        /// _receiverCard, and the method always returns true.
        /// </summary>
        public override bool GetAutoStepRGBShowHeight(out int height)
        {
            height = Chip_MBI5756_ND_AutoSetProperty.GetMaxScanCount(CommonConstValue.Instance.ReceiverCardInstance);
            return true;
        }
        /// <summary>
        /// A scan type equal to the maximum is accepted. With a maximum of 32, ScanType 32 returns
        /// true and 33 returns false. A null param returns false.
        /// </summary>
        public override bool IsSupportScanType(AutoSetStepParam param)
        {
            var count = Chip_MBI5756_ND_AutoSetProperty.GetMaxScanCount(CommonConstValue.Instance.ReceiverCardInstance);
            if (param == null || (int)param.ScanType > count)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The card argument goes only to the base method; the chip helper always works on
        /// _receiverCard.
        /// </summary>
        public override void UpdateScanParamBeforeReturnScanSetting(ReceiverCard card)
        {
            base.UpdateScanParamBeforeReturnScanSetting(card);
            Chip_MBI5756_ND_AutoSetProperty.UpdateScanParamBeforeReturnScanSetting(_receiverCard);

        }

        /// <summary>
        /// Copies two scan fields from the card constants into the register set at SelectIndex:
        /// bits 12..8 of group 0 into register 0, and bit 2 of group 6 into register 6. Only R, G
        /// and B are touched, and all other bits are kept. For example, group 0 Red 0x1F00 puts 31
        /// into bits 12..8 of register 0's R.
        /// </summary>
        private void SyncScanCountFromChipRegisterGroupsToRegisters()
        {
            if (_receiverCard?.ConstData?.ChipRegisterGroups == null ||
                Register == null ||
                Register.Count == 0)
            {
                return;
            }
            int index = SelectIndex;
            if (index < 0 || index >= Register.Count)
            {
                return;
            }
            var model = Register[index];
            if (model?.Registers == null || model.Registers.Count == 0)
            {
                return;
            }
            var chipRegs0 = _receiverCard.ConstData.ChipRegisterGroups[0];
            // This is null when there are fewer than seven groups. The bit-2 values then stay 0.
            var chipRegs6 = _receiverCard.ConstData.ChipRegisterGroups.Length > 6 ? _receiverCard.ConstData.ChipRegisterGroups[6] : null;
            if (chipRegs0 == null || model.Registers.Count <= 0)
            {
                return;
            }
            ushort liantiRedValue = (ushort)chipRegs0.Red.GetBitsValue(12, 8);
            ushort liantiGreenValue = (ushort)chipRegs0.Green.GetBitsValue(12, 8);
            ushort liantiBlueValue = (ushort)chipRegs0.Blue.GetBitsValue(12, 8);

            ushort fourOrForthScanRedValue = 0;
            ushort fourOrForthScanGreenValue = 0;
            ushort fourOrForthScanBlueValue = 0;
            if (chipRegs6 != null)
            {
                fourOrForthScanRedValue = (ushort)chipRegs6.Red.GetBitsValue(2, 2);
                fourOrForthScanGreenValue = (ushort)chipRegs6.Green.GetBitsValue(2, 2);
                fourOrForthScanBlueValue = (ushort)chipRegs6.Blue.GetBitsValue(2, 2);
            }

            var reg0 = model.Registers[0];
            // This is null when the selected set has fewer than seven registers, and register 6 is
            // then skipped.
            var reg6 = model.Registers.Count > 6 ? model.Registers[6] : null;

            if (reg0 != null)
            {
                reg0.R = reg0.R.SetBitsValue(12, 8, liantiRedValue);
                reg0.G = reg0.G.SetBitsValue(12, 8, liantiGreenValue);
                reg0.B = reg0.B.SetBitsValue(12, 8, liantiBlueValue);
            }

            if (reg6 != null)
            {
                // When group 6 is missing but register 6 exists, the zero defaults clear bit 2
                // rather than leaving it unchanged.
                reg6.R = reg6.R.SetBitsValue(2, 2, fourOrForthScanRedValue);
                reg6.G = reg6.G.SetBitsValue(2, 2, fourOrForthScanGreenValue);
                reg6.B = reg6.B.SetBitsValue(2, 2, fourOrForthScanBlueValue);
            }
        }
    }

}
