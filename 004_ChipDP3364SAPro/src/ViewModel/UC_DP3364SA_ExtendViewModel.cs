/*
 * Backs a chip's advanced settings panel with per-channel R/G/B switches and 0–3 levels, each kept
 * in a bit range of a numbered register. Property setters push a change out through
 * UpdateAdvanceUIValue as a one-entry UCPropertyNotify list. SetUCPropertyValue runs the other
 * way, decoding an incoming register's bits back into the same properties. The constructor fills
 * the inflection-grade choices and rebuilds them each time the language-switch event fires.
 * CallDllToReg hands gain-register math to a native library, and SendBadPointICparam sends every
 * register group and then six fixed frames whose last byte follows FailureLEDEliminationEn.
 */
using ChipCommon;
using ChipCommon.Interfaces;
using ChipCommon.Model; 
using Common.Log;
using Common.Public.Models;
using Common.Params;
using Common.SmartSetting;
using GalaSoft.MvvmLight;
using Nova.Base.SplashToWPF;
using Nova.DMLayer.Object;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.PDLayer.Plugins.ChipCommon.MVVM;
using ProtocalLibComomon;
using BRARARIO.ControllerMode.Equipment;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using ThirdGenProtocolLib;

namespace Chip_DP3364SA_Pro.ViewModel
{
    public class UC_DP3364SA_ExtendViewModel : UC_DP_ExtendViewModel
    {
        /// <summary>
        /// R通道启动电压优化使能
        /// </summary>
        private bool _couplingEnhanceEnableR = false;

        /// <summary>
        /// G通道启动电压优化使能
        /// </summary>
        private bool _couplingEnhanceEnableG = false;

        /// <summary>
        /// B通道启动电压优化使能
        /// </summary>
        private bool _couplingEnhanceEnableB = false;

        /// <summary>
        /// R通道开启速度增强使能：toc1
        /// </summary>
        private bool _channelOpenSpeedEnhanceEnableR = false;

        /// <summary>
        /// G通道开启速度增强使能
        /// </summary>
        private bool _channelOpenSpeedEnhanceEnableG = false;

        /// <summary>
        /// B通道开启速度增强使能
        /// </summary>
        private bool _channelOpenSpeedEnhanceEnableB = false;

        /// <summary>
        /// Last accepted open-speed level per channel. The setters keep each one in 0–3 because it
        /// fills the two-bit field 3..2 of register slot 10.
        /// </summary>
        private int _rChannelOpenSpeedDP3364SA = 0;
        private int _gChannelOpenSpeedDP3364SA = 0;
        private int _bChannelOpenSpeedDP3364SA = 0;

        #region Dll导入
        /// <summary>
        /// The native function writes its results into REG08 and REG0F through the ref parameters
        /// and receives the chip name as an ANSI C string. If the library or entry point can't be
        /// loaded, the call throws, and CallDllToReg catches that.
        /// </summary>
        [DllImport("excel_dll.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "IGAIN_REG_CALCULATION", CharSet = CharSet.Ansi)]
        //计算拐点寄存器
        internal static extern int IGAIN_REG_CALCULATION(ref int REG08, ref int REG0F, [MarshalAs(UnmanagedType.LPStr)] string CHIP_NAME, double ISET, int CORNER);

        #endregion

        #region UI绑定属性 

        /// <summary>
        /// 拐点等级
        /// </summary>
        public ObservableCollection<KeyAndValue> ConstantCurrentInflectionPointGrade_ItemSource
        {
            set
            {
                // Replacing the whole collection raises PropertyChanged so bindings pick up the
                // new instance. InitConstantCurrentGrade instead edits the existing collection in
                // place and relies on its own change notifications.
                _constantCurrentInflectionPointGradeItemSource = value;
                this.RaisePropertyChanged("ConstantCurrentInflectionPointGrade_ItemSource");
            }
            get
            {
                return this._constantCurrentInflectionPointGradeItemSource;
            }
        }
        /// <summary>
        /// R通道耦合电压优化使能
        /// </summary>
        public bool CouplingEnhanceEnableR
        {
            get { return _couplingEnhanceEnableR; }
            set
            {
                // Only a real change is forwarded. A value decoded in SetUCPropertyValue that
                // already matches the field therefore sends no UCPropertyNotify and raises no
                // event.
                if (value != _couplingEnhanceEnableR)
                {
                    _couplingEnhanceEnableR = value;

                    // Maps to register slot 8, bit 6 alone (start and end bit both 6), written as
                    // 1 when enabled and 0 when disabled.
                    UpdateAdvanceUIValue(8, RGBType.R, 6, 6, (value ? 1 : 0));
                    this.RaisePropertyChanged("CouplingEnhanceEnableR");
                }
            }
        }
        /// <summary>
        /// G通道耦合电压优化使能
        /// </summary>
        public bool CouplingEnhanceEnableG
        {
            get { return _couplingEnhanceEnableG; }
            set
            {
                if (value != _couplingEnhanceEnableG)
                {
                    _couplingEnhanceEnableG = value;

                    UpdateAdvanceUIValue(8, RGBType.G, 6, 6, (value ? 1 : 0));
                    this.RaisePropertyChanged("CouplingEnhanceEnableG");
                }
            }
        }
        /// <summary>
        /// B通道耦合电压优化使能
        /// </summary>
        public bool CouplingEnhanceEnableB
        {
            get { return _couplingEnhanceEnableB; }
            set
            {
                if (value != _couplingEnhanceEnableB)
                {
                    _couplingEnhanceEnableB = value;
                    UpdateAdvanceUIValue(8, RGBType.B, 6, 6, (value ? 1 : 0));

                    this.RaisePropertyChanged("CouplingEnhanceEnableB");
                }

            }
        }
        /// <summary>
        /// R通道开启速度优化使能
        /// </summary>
        public bool ChannelOpenSpeedEnhanceEnableR
        {
            get { return _channelOpenSpeedEnhanceEnableR; }
            set
            {
                if (value != _channelOpenSpeedEnhanceEnableR)
                {
                    _channelOpenSpeedEnhanceEnableR = value;

                    // Open-speed enable lives in register slot 7, bit 5, which is the same bit
                    // SetUCPropertyValue reads back in case 7.
                    UpdateAdvanceUIValue(7, RGBType.R, 5, 5, (value ? 1 : 0));
                    this.RaisePropertyChanged("ChannelOpenSpeedEnhanceEnableR");
                }
            }
        }
        /// <summary>
        /// G通道开启速度优化使能
        /// </summary>
        public bool ChannelOpenSpeedEnhanceEnableG
        {
            get { return _channelOpenSpeedEnhanceEnableG; }
            set
            {
                if (value != _channelOpenSpeedEnhanceEnableG)
                {
                    _channelOpenSpeedEnhanceEnableG = value;

                    UpdateAdvanceUIValue(7, RGBType.G, 5, 5, (value ? 1 : 0));
                    this.RaisePropertyChanged("ChannelOpenSpeedEnhanceEnableG");
                }
            }
        }
        /// <summary>
        /// B通道开启速度优化使能
        /// </summary>
        public bool ChannelOpenSpeedEnhanceEnableB
        {
            get { return _channelOpenSpeedEnhanceEnableB; }
            set
            {
                if (value != _channelOpenSpeedEnhanceEnableB)
                {
                    _channelOpenSpeedEnhanceEnableB = value;

                    UpdateAdvanceUIValue(7, RGBType.B, 5, 5, (value ? 1 : 0));
                    this.RaisePropertyChanged("ChannelOpenSpeedEnhanceEnableB");
                }
            }
        }
        /// <summary>
        /// R通道开启速度优化等级
        /// </summary>
        public int RChannelOpenSpeedDP3364SA
        {
            get
            {
                return _rChannelOpenSpeedDP3364SA;
            }
            set
            {
                // Values outside 0–3 are dropped silently: the field stays as it was and nothing
                // is notified. For example, setting 5 leaves a previous 2 in place.
                if (value < 0 || value > 3)
                {
                }
                else if (value != _rChannelOpenSpeedDP3364SA)
                {
                    _rChannelOpenSpeedDP3364SA = value;

                    // Writes the level into bits 3..2 of slot 10. For example, level 2 is binary
                    // 10 in that two-bit field.
                    UpdateAdvanceUIValue(10, RGBType.R, 3, 2, value);
                    this.RaisePropertyChanged("RChannelOpenSpeedDP3364SA");
                }
            }
        }
        /// <summary>
        /// G通道开启速度优化等级
        /// </summary>
        public int GChannelOpenSpeedDP3364SA
        {
            get
            {
                return _gChannelOpenSpeedDP3364SA;
            }
            set
            {
                // Same 0–3 guard as the R channel, because the G level shares the two-bit layout
                // of slot 10.
                if (value < 0 || value > 3)
                {
                }
                else
                {
                    if (value != _gChannelOpenSpeedDP3364SA)
                    {
                        _gChannelOpenSpeedDP3364SA = value;

                        UpdateAdvanceUIValue(10, RGBType.G, 3, 2, value);
                        this.RaisePropertyChanged("GChannelOpenSpeedDP3364SA");
                    }
                }
            }
        }
        /// <summary>
        /// B通道开启速度优化等级
        /// </summary>
        public int BChannelOpenSpeedDP3364SA
        {
            get
            {
                return _bChannelOpenSpeedDP3364SA;
            }
            set
            {
                // Same 0–3 guard and slot-10 bits 3..2 as the other channels, applied to B.
                if (value < 0 || value > 3)
                {
                }
                else
                {
                    if (value != _bChannelOpenSpeedDP3364SA)
                    {
                        _bChannelOpenSpeedDP3364SA = value;

                        UpdateAdvanceUIValue(10, RGBType.B, 3, 2, value);
                        this.RaisePropertyChanged("BChannelOpenSpeedDP3364SA");
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Field initializers run before the constructor body, so this collection already exists
        /// when the constructor calls InitConstantCurrentGrade.
        /// </summary>
        private ObservableCollection<KeyAndValue> _constantCurrentInflectionPointGradeItemSource = new ObservableCollection<KeyAndValue>();

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public UC_DP3364SA_ExtendViewModel()
        {
            InitConstantCurrentGrade();

            //目前只有这个高级界面处理语言切换事件，其余的若有需求自己加
            Common.Params.ConstValue.SwitchLanguage -= UpdateSwitchLanguage;
            // Unsubscribing before subscribing leaves at most one copy of this instance's handler
            // on the event.
            Common.Params.ConstValue.SwitchLanguage += UpdateSwitchLanguage;
        }
        #endregion

        ~UC_DP3364SA_ExtendViewModel()
        {
            // Detaches the language handler when the finalizer runs.
            Common.Params.ConstValue.SwitchLanguage -= UpdateSwitchLanguage;
        }

        /// <summary>
        /// Hands the gain value as ISET and the inflection level as CORNER to the native routine,
        /// which fills reg08 and reg0f for the caller. If the call throws, the stack trace is
        /// logged and the ref values go back unchanged when the failure happened before the native
        /// code ran.
        /// </summary>
        public override void CallDllToReg(ref int reg08, ref int reg0f, double gaincacl, byte inflectPointLevel)
        {
            try
            {
                // The byte level widens to the native int CORNER, and a fixed chip-name string is
                // passed for every call.
                IGAIN_REG_CALCULATION(ref reg08, ref reg0f, "DP6369S", gaincacl, inflectPointLevel);//计算拐点寄存器

                // Inputs and outputs are logged separately, so the exact arguments that produced
                // each register pair can be traced.
                LogHelper.WriteLog(new MsgInfo() { Content = string.Format("接口CallDllToReg调用的入参ISET为：{0}，CORNER为：{1}", gaincacl, inflectPointLevel), ErrLevel = ErrLevel.Information });

                LogHelper.WriteLog(new MsgInfo() { Content = string.Format("接口CallDllToReg调用的出参reg08为：{0}，reg0f：{1}", reg08, reg0f), ErrLevel = ErrLevel.Information });
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Content = $"调用德普excel_dll IGAIN_REG_CALCULATION失败, ex = ${ex.StackTrace}" });
            }
        }

        /// <summary>
        /// Runs in three steps: it sends every register group of the selected chip, resets
        /// listPackage, then sends six fixed frames. Those frames stop at the first send that does
        /// not return Success.
        /// </summary>
        public override void SendBadPointICparam()
        {
            #region 发送ICParams寄存器

            // listPackage is created on demand so the Clear further down never runs on null.
            if (listPackage == null)
            {
                listPackage = new List<IPackage>();
            }
            var receiverCard = CommonConstValue.Instance.ReceiverCardInstance;
            // The selected chip must be of this capability type, or the cast throws
            // InvalidCastException before anything is sent.
            var registerlist = ((ChipAbstract<Chip_DP3364SA_Pro.SupportFrequency.Chip_DP3364SA_Capability>)receiverCard.ChipList[receiverCard.SelectChipModelIndex]).Register;
            for (int j = 0; j < registerlist.Count; j++)
            {
                var matrixRegList = registerlist[j].Registers;
                var data = ChipCommon.Helper.ChipRegisterHelper.GetSpecialGroupBytes(matrixRegList);

                var pckageSpecialGroup = new PackageRequestV3
                {
                    ScanboardAddr = (uint)(0x37000000 + j * 0x2000),
                    DataThree = data
                };
                ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(pckageSpecialGroup, true, null);

            }
            #endregion

            #region 其他消隐模式使能
            listPackage.Clear();
            #endregion

            #region 拐点寄存器显示
            // Six frames of six bytes each. Only byte 5 of every frame changes at run time; the
            // other bytes stay as listed.
            byte[][] data_Pin_GammaFloor_MaxGlitch =
            {
                 new byte[] { 0x50, 0x00, 0x00, 0x1b, 0xFD, 0x00 },
                 new byte[] { 0x52, 0x00, 0x00, 0x1b, 0xFD, 0x00 },
                 new byte[] { 0x54, 0x00, 0x00, 0x1b, 0xFD, 0x00 },

                 new byte[] { 0xE0, 0x0E, 0x20, 0x37, 0xFD, 0x00 },
                 new byte[] { 0xE2, 0x0E, 0x20, 0x37, 0xFD, 0x00 },
                 new byte[] { 0xE4, 0x0E, 0x20, 0x37, 0xFD, 0x00 },
            };
            // Byte 5 of all six frames becomes 2 when FailureLEDEliminationEn is on and 0 when it
            // is off.
            data_Pin_GammaFloor_MaxGlitch[0][5] = (byte)(FailureLEDEliminationEn ? 2 : 0);
            data_Pin_GammaFloor_MaxGlitch[1][5] = (byte)(FailureLEDEliminationEn ? 2 : 0);
            data_Pin_GammaFloor_MaxGlitch[2][5] = (byte)(FailureLEDEliminationEn ? 2 : 0);
            data_Pin_GammaFloor_MaxGlitch[3][5] = (byte)(FailureLEDEliminationEn ? 2 : 0);
            data_Pin_GammaFloor_MaxGlitch[4][5] = (byte)(FailureLEDEliminationEn ? 2 : 0);
            data_Pin_GammaFloor_MaxGlitch[5][5] = (byte)(FailureLEDEliminationEn ? 2 : 0);

            // Every frame goes to the same scan-board address, one after another in array order.
            foreach (var item in data_Pin_GammaFloor_MaxGlitch)
            {
                var p = new PackageRequestV3
                {

                    ScanboardAddr = 0x10000B5,
                    DataThree = item
                };
                var response = ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(p, true, null);
                // On the first failed send, a wait window shows a localized failure message, and
                // the loop breaks so the remaining frames are never sent.
                if (response != PackageResult.Success)
                {
                    Splasher.Status = LangStrResource.ModeBase.GetLangStrEx("发送失败，请检查设备连接状态！", "Device_SendFialPleaseLink");
                    Splasher.Show(typeof(WaitWindow), false, null);
                    // Blocks the calling thread for one second so the message stays visible before
                    // the window closes.
                    Thread.Sleep(1000);
                    Splasher.Close();
                    break;
                }
            }

            #endregion
        }

        #region 私有方法
        /// <summary>
        /// Handles the language-switch event by rebuilding the grade list, so its display names use
        /// the new language.
        /// </summary>
        private void UpdateSwitchLanguage()
        {
            InitConstantCurrentGrade();
        }
        private void InitConstantCurrentGrade()
        {
            // The current R/G/B grades are saved before the list is cleared and reassigned
            // afterwards, so the chosen grades are kept across the rebuild.
            int tempR = RConstantCurrentOutputInflectionPointGrade;
            int tempG = GConstantCurrentOutputInflectionPointGrade;
            int tempB = BConstantCurrentOutputInflectionPointGrade;

            ConstantCurrentInflectionPointGrade_ItemSource.Clear();
            // Only keys 0 and 1 are offered. Each display name is the number followed by the
            // localized level suffix.
            ConstantCurrentInflectionPointGrade_ItemSource.Add(new KeyAndValue { Key = 0, DispalyName = "0" + LangStrResource.ModeBase.GetLangStrEx("级", "chip_level1") });
            ConstantCurrentInflectionPointGrade_ItemSource.Add(new KeyAndValue { Key = 1, DispalyName = "1" + LangStrResource.ModeBase.GetLangStrEx("级", "chip_level1") });

            RConstantCurrentOutputInflectionPointGrade = tempR;
            GConstantCurrentOutputInflectionPointGrade = tempG;
            BConstantCurrentOutputInflectionPointGrade = tempB;
        }

        /// <summary>
        /// Wraps one bit-field change into a single-entry list: highBit becomes StartBitIndex and
        /// lowBit becomes EndBitIndex. For example, enabling G coupling produces (8, G, 6, 6, 1).
        /// If nothing is subscribed to UCPropertyNotify, nothing happens.
        /// </summary>
        private void UpdateAdvanceUIValue(int index, RGBType type, int highBit, int lowBit, int value)
        {
            List<UCPropertyNotifyModel> list = new List<UCPropertyNotifyModel>();
            list.Add(new UCPropertyNotifyModel
            {
                Index = index,
                RGBType = type,
                StartBitIndex = highBit,
                EndBitIndex = lowBit,
                Value = value
            });
            UCPropertyNotify?.Invoke(list);
        }
        /// <summary>
        /// Lets the base class handle its own registers first, then decodes the slots this panel
        /// owns.
        /// </summary>
        public override void SetUCPropertyValue(ChipCommon.Model.Register register)
        {
            base.SetUCPropertyValue(register);
            // Returns without changes when the register list or register is missing, or when Index
            // is below 1, since Index is 1-based here.
            if (RegisterList == null || register == null || register.Index < 1)
            {
                return;
            }
            // Converts to a 0-based slot, so a register with Index 9 is handled by case 8. Slots
            // other than 7, 8 and 10 are left to the base class.
            var index = register.Index - 1;
            switch (index)
            {
                case 7:
                    // Reads bit 5 of each channel and treats exactly 1 as enabled, which is the
                    // inverse of what the ChannelOpenSpeedEnhanceEnable setters write.
                    ChannelOpenSpeedEnhanceEnableR = UIntOperation.GetBitsValue(register.R, (byte)5, (byte)5) == 1;//R通道开启速度优化使能
                    ChannelOpenSpeedEnhanceEnableG = UIntOperation.GetBitsValue(register.G, (byte)5, (byte)5) == 1;//G通道开启速度优化使能
                    ChannelOpenSpeedEnhanceEnableB = UIntOperation.GetBitsValue(register.B, (byte)5, (byte)5) == 1;//B通道开启速度优化使能
                    break;
                case 8:
                    CouplingEnhanceEnableR = UIntOperation.GetBitsValue(register.R, (byte)6, (byte)6) == 1;
                    CouplingEnhanceEnableG = UIntOperation.GetBitsValue(register.G, (byte)6, (byte)6) == 1;
                    CouplingEnhanceEnableB = UIntOperation.GetBitsValue(register.B, (byte)6, (byte)6) == 1;
                    break;

                case 10:
                    // Reads the two-bit level from bits 3..2 of each channel. Assigning it through
                    // the properties reuses their 0–3 guard and only-on-change notification.
                    int r_OpenSpeedEnhance = (int)UIntOperation.GetBitsValue(register.R, (byte)3, (byte)2);
                    int g_OpenSpeedEnhance = (int)UIntOperation.GetBitsValue(register.G, (byte)3, (byte)2);
                    int b_OpenSpeedEnhance = (int)UIntOperation.GetBitsValue(register.B, (byte)3, (byte)2);

                    RChannelOpenSpeedDP3364SA = r_OpenSpeedEnhance;
                    GChannelOpenSpeedDP3364SA = g_OpenSpeedEnhance;
                    BChannelOpenSpeedDP3364SA = b_OpenSpeedEnhance;
                    break;
            }
        }
        #endregion
    }
}
