/*
 * Holds the frequency and capability settings of one chip configuration and keeps three copies of
 * them in step: the bound properties shown on the video-frame page, the local Registers list, and
 * the receiver card's registers and CapabilityParam. Init stores the registers, chip and frequency
 * model, fills the option lists on the first call, reads register bits back into the properties,
 * and then recomputes. Most setters write their value through a Save method and then call
 * UpdateCapability. UpdateCapability runs the calculator on the receiver card, derives refresh
 * rate, Gclk frequency, gray depth and bright efficiency, and ends in SetControlStatus, which
 * marks out-of-range controls red and may reset properties, re-entering the setters. The option
 * lists must exist before the register-to-UI readers run, because those readers index the lists.
 */
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ChipCommon.Helper;
using ChipCommon.Model;
using Common.Public.Models;
using Common.Log;
using Nova.DMLayer.Object;
using Nova.PDLayer.Plugins.ChipCommon;
using Chip_CFD335B_ND_Pro.SupportFrequency2_1;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using System.Collections.ObjectModel;
using Nova.DMLayer.Common;
using Nova.SampleFrameWork.UI.Wpf.Controls;
using Common.Controls;
using Common.Public.Enums;

namespace Chip_CFD335B_ND_Pro.SupportFrequency
{
    /// <summary>
    /// 功能参数类
    /// </summary>
    [ChipChild( "Chip_CFD335B_ND_Pro.ViewModel.UC_CFD335B_ND_Extend" )]
    public class Chip_CFD335B_ND_Capability:Nova.PDLayer.Plugins.ChipCommon.Abstracts.Chip_CapabilityBaseV2_1
    {
        #region 聚集对象
        /// <summary>
        /// N choices, indexed by the two-bit field that UpdateNUI reads from register group 4.
        /// InitNItemList fills it with 1 to 4, so list position equals N-1, the value SaveN writes.
        /// </summary>
        private ObservableCollection<int> _n_ItemSourse;

        public ObservableCollection<int> N_ItemSourse { get { return this._n_ItemSourse; } set { this._n_ItemSourse = value; this.RaisePropertyChanged( "N_ItemSourse" ); } }
        /// <summary>
        /// M choices, indexed by the six-bit field 5..0 of register group 4. InitMItemList fills it
        /// with 1 to 64, so position equals M-1, matching SaveM.
        /// </summary>
        private ObservableCollection<int> _m_ItemSourse;

        public ObservableCollection<int> M_ItemSourse { get { return this._m_ItemSourse; } set { this._m_ItemSourse = value; this.RaisePropertyChanged( "M_ItemSourse" ); } }
        /// <summary>
        /// Multiplier choices 1, 2, 4 and 8, indexed by bits 13..12 of register group 0.
        /// SavePartNumPerRef writes the base-2 logarithm back, which is the same position.
        /// </summary>
        private ObservableCollection<int> _partNumPerRef_ItemSourse;

        public ObservableCollection<int> PartNumPerRef_ItemSourse { get { return this._partNumPerRef_ItemSourse; } set { this._partNumPerRef_ItemSourse = value; this.RaisePropertyChanged( "PartNumPerRef_ItemSourse" ); } }
        /// <summary>
        /// Set by Init and Update. RegisterUpdateCapability compares its ModeName with the receiver
        /// card's selected chip before resyncing.
        /// </summary>
        private Chip_CFD335B_ND Chip = null;
        /// <summary>
        /// Runs the capability calculation on the receiver card and supplies GetGclkFreq,
        /// GetNDivideM and GetDclkFreMin for the checks in SetControlRed.
        /// </summary>
        private readonly SupportFrequency2_1.Chip_CFD335B_ND_Caculator _caculator = new SupportFrequency2_1.Chip_CFD335B_ND_Caculator();
        /// <summary>
        /// Captured once when the instance is built, so it keeps referring to that ConstData
        /// object. The UI readers read from it, while most writes go through _receiverCard.
        /// </summary>
        private readonly ReceiverCardConstData _receiverConstData = CommonConstValue.Instance.ReceiverCardInstance.ConstData;
        private readonly object _lockObject = new object();
        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        public Chip_CFD335B_ND_Capability()
        {
        }

        /// <summary>
        /// 清除引用
        /// </summary>
        public void ClearReferences()
        {
            // After this, UpdateCapability falls back to a 60 refresh and RegisterUpdateCapability
            // returns early until Init or Update sets the references again.
            Chip = null;
            FrequencyModel = null;
        }

        #region 元素

        /// <summary>
        /// 降灰度
        /// </summary>
        private bool _grayEnhance;

        public bool GrayEnhance
        {
            get
            {
                return this._grayEnhance;
            }
            set
            {
                // The equality check stops re-entry: UpdateGrayEnhanceStatus can set this to false
                // from inside UpdateCapability, and a second false assignment returns here instead
                // of saving and recomputing again.
                if (this._grayEnhance == value)
                    return;
                this._grayEnhance = value;
                RaisePropertyChanged( "GrayEnhance" );
                this.SaveGrayEnhance();
                this.UpdateCapability();
            }
        }

        /// <summary>
        /// 低灰优化时间
        /// </summary>
        private int lowGrayOptime;

        public int LowGrayOptime
        {
            get
            {
                return this.lowGrayOptime;
            }
            set
            {
                // Guarded like GrayEnhance, because UpdateLowGrayOptimeStatus may force the value
                // to 0 while UpdateCapability is running.
                if ( this.lowGrayOptime == value )
                    return;
                this.lowGrayOptime = value;
                this.RaisePropertyChanged( "LowGrayOptime" );
                this.SaveLowGrayOptime();
                this.UpdateCapability();
            }
        }

        /// <summary>
        /// 灰度
        /// </summary>
        private int _grayDepth;

        public int GrayDepth
        {
            get
            {
                return this._grayDepth;
            }
            set
            {
                // Display only: the value comes from the calculator's result in UpdateCapability,
                // so nothing is saved or recomputed here.
                if (this._grayDepth == value)
                    return;
                this._grayDepth = value;
                RaisePropertyChanged( "GrayDepth" );
            }
        }

        /// <summary>
        /// Dclk时钟
        /// </summary>
        private KeyAndValue _dclkClock;

        public override KeyAndValue DclkClock
        {
            get
            {
                return this._dclkClock;
            }
            set
            {
                // A null assignment is ignored. The stored item is the list entry whose Key
                // matches, so it is the list's own object, or null when no key matches. The list
                // is built first if it is still empty.
                if ( value == null )
                    return;
                if ( this.IsItemSourceNullOrEmpty<KeyAndValue>( this.DclkClock_ItemSourse ) )
                    this.InitDclkItemList();
                this._dclkClock = this.DclkClock_ItemSourse.FirstOrDefault<KeyAndValue>( ( x => value.Key == x.Key ) );
                this.RaisePropertyChanged( "DclkClock" );
                // SaveDclkFreq must run before the phase list is rebuilt and the capability
                // recomputed, because it updates DclkUnitCycle and reloads DclkPhase.
                this.SaveDclkFreq();
                this.InitDclkPhaseItemList();
                this.UpdateCapability();
                this.CapParamChangeComplete( ReceiverParamEnum.Dclk, MessengerToken.ReceiverFreDclkFreseting );
            }
        }
        public int Line2Col4Empty { get; set; }

        private float _gclkFreq;

        public float GclkFreq
        {
            get
            {
                return _gclkFreq;
            }
            set
            {
                // There is no equality guard, so every assignment, including the one made by each
                // UpdateCapability run, rewrites GclkUnitCycle and TargetGclk through SaveGclk.
                this._gclkFreq = value;
                this.RaisePropertyChanged( "GclkFreq" );
                this.SaveGclk();
            }
        }

        /// <summary>
        /// 刷新N
        /// </summary>
        private int _n;

        public int N
        {
            get
            {
                return _n;
            }
            set
            {
                // Guarded so that reading the same value back from the registers does not rewrite
                // them or recompute.
                if ( this._n == value )
                    return;
                this._n = value;
                this.RaisePropertyChanged( "N" );
                this.SaveN();
                this.UpdateCapability();
            }
        }

        /// <summary>
        /// 刷新M
        /// </summary>
        private int _m;

        public int M
        {
            get
            {
                return this._m;
            }
            set
            {
                if (this._m == value)
                    return;
                this._m = value;
                RaisePropertyChanged("M");
                this.SaveM();
                this.UpdateCapability();
            }
        }


        public int Line3Col4Empty { get; set; }

        /// <summary>
        /// 退行时长倍数
        /// </summary>
        private int _partNumPerRef;

        public int PartNumPerRef
        {
            get
            {
                return this._partNumPerRef;
            }
            set
            {
                // Ignored until the list exists. A value that is not among 1, 2, 4 or 8 becomes 0,
                // because FirstOrDefault returns the int default. With no equality guard, setting
                // the same value rewrites the registers and recomputes.
                if ( this.PartNumPerRef_ItemSourse == null )
                    return;
                this._partNumPerRef = this.PartNumPerRef_ItemSourse.FirstOrDefault<int>( ( x => x == value ) );
                this.RaisePropertyChanged( "PartNumPerRef" );
                this.SavePartNumPerRef();
                this.UpdateCapability();
            }
        }
        public int Line4Col4Empty { get; set; }
        #endregion
        /// <summary>
        /// 初始化参数
        /// </summary>
        /// <param name="chipTemp"></param>
        /// <param name="regs"></param>
        /// <param name="frequencyModel"></param>
        /// <param name="isFirst"></param>
        public override void Init( object chipTemp, List<Register> regs, AddFrequencyModel frequencyModel, bool isFirst = true )
        {
            // Registers, chip and frequency model are stored before anything else, because the UI
            // readers and UpdateCapability use them.
            this.Registers = regs;
            this.Chip = (Chip_CFD335B_ND)chipTemp;
            this.FrequencyModel = frequencyModel;
            // Option lists are filled only on the first call. Later calls reuse them, so the
            // readers below can index them safely only if a first call happened.
            if ( isFirst )
            {
                this.InitDclkItemList();
                this.InitDclkPhaseItemList();

                this.InitNItemList();
                this.InitMItemList();
                this.InitPartNumPerRef();
            }
            // Each property that differs from its register value runs its own save and
            // UpdateCapability. The explicit call below recomputes even when nothing changed.
            this.UpdateReceiverCardToUIParam();
            this.UpdateCapability();
        }

        /// <summary>
        /// 设置扫描数到寄存器
        /// </summary>
        /// <param name="registers"></param>
        /// <param name="index"></param>
        /// <param name="startBit"></param>
        /// <param name="endBit"></param>
        public override void SetScanCountToRegister( List<Register> registers, ushort index = 0, byte startBit = 5, byte endBit = 0 )
        {
            // The given index and bit range are ignored. The scan count always goes to register 0,
            // bits 11..6.
            base.SetScanCountToRegister( registers, 0, 11, 6 );
        }
        /// <summary>
        /// 获取IC的频率
        /// </summary>
        /// <returns></returns>
        public override AddFrequencyModel GetFrequencyModel()
        {
            try
            {
                // Finds this instance's position in the selected chip's CardParam list and returns
                // the FrequencyDefaults entry at the same position. It returns null when the
                // selected chip is another type, a list is missing, the position is out of range
                // (including -1 when this instance is not in CardParam), or an exception is
                // caught.
                Chip_CFD335B_ND temp = ChipCommon.ConstValue.NowSelectChipCommon as Chip_CFD335B_ND;
                if ( temp != null )
                {
                    // 防止索引越界与空指针
                    if ( temp.CardParam == null || temp.FrequencyDefaults == null )
                    {
                        LogHelper.WriteLog( new MsgInfo { Caption = "CFD335B_ND参数获取错误", Content = string.Format( "CardParam或FrequencyDefaults为null" ), ErrLevel = ErrLevel.Warning } );

                        return null;
                    }
                    int index = temp.CardParam.IndexOf( this );
                    if ( index >= 0 && index < temp.FrequencyDefaults.Count )
                        return temp.FrequencyDefaults[ index ];
                    else
                    {
                        LogHelper.WriteLog( new MsgInfo { Caption = "CFD335B_ND参数获取错误", Content = string.Format( "索引超出范围: index={0}, FrequencyDefaults.Count={1}", index, temp.FrequencyDefaults.Count ), ErrLevel = ErrLevel.Warning } );

                    }
                }
            }
            catch ( Exception ex )
            {
                LogHelper.WriteLog( new MsgInfo { Caption = "CFD335B_ND参数获取异常", Content = "Exception=" + ex.Message, ErrLevel = ErrLevel.Error } );
            }
            return null;
        }

        /// <summary>
        /// 保存UI参数到接收卡
        /// </summary>
        public override void SaveUIParamToReceiverCard()
        {
            if ( this._receiverCard == null )
                return;
            // Order matters: SaveDclkFreq sets DclkUnitCycle and reloads DclkPhase from
            // CapabilityParam, so SaveDclkPhase writes back that reloaded phase, and
            // SaveDclkHighRatio computes DclkHigh from the new cycle count.
            base.SaveUIParamToReceiverCard();
            this.SaveDclkFreq();
            this.SaveDclkPhase();
            this.SaveDclkHighRatio();
            this.SaveN();
            this.SaveM();
            this.SaveLowGrayOptime();
            this.SaveGrayEnhance();
            this.SavePartNumPerRef();
            this.SaveGclk();
        }

        /// <summary>
        /// 接收卡参数更新到UI
        /// </summary>
        public override void UpdateReceiverCardToUIParam()
        {
            // Each read assigns a property whose setter may write registers and call
            // UpdateCapability. The base readers run last.
            this.UpdateMUI();
            this.UpdateNUI();
            this.UpdatePartNumPerRefUI();
            this.UpdateLowGrayOptimeUI();
            this.UpdateGrayEnhanceUI();
            base.UpdateReceiverCardToUIParam();
        }

        /// <summary>
        /// 计算参数
        /// </summary>
        public override void UpdateCapability( float vsfreq = -1 )
        {
            // A vsfreq of -1 means none was passed. The refresh then comes from the frequency
            // model, or 60 when there is no model.
            var fresh = 60f;
            if ( FrequencyModel != null )
                fresh = FrequencyModel.FixedValue;
            if ( this._receiverCard == null )
                return;
            if ( vsfreq != -1 )
                fresh = vsfreq;
            // The calculator writes its results into the receiver card's CapabilityParam. The
            // properties below read those results back.
            this._caculator.UpdateCapability<ModuleChipType>( new object[]
            {
                _receiverCard,
                fresh,
                false
            } );

            try
            {
                // 刷新率
                this.RefreshRate = (int)( (float)this._receiverCard.ConstData.CapabilityParam.RefNumPerVs * fresh );

                // Gclk时钟
                if ( this.DclkClock != null && this.DclkClock.Value != null )
                {
                    // The Dclk item's Value is parsed from its string form as a float before the
                    // calculator converts it.
                    this.GclkFreq = this._caculator.GetGclkFreq( float.Parse( this.DclkClock.Value.ToString() ) );
                }

                // 灰度
                this.GrayDepth = (int)_receiverCard.ConstData.CapabilityParam.GrayDepth;

                // 亮度效率
                if ( this._receiverConstData.CapabilityParam.BrightEfficiency > 0f )
                    this.BrightEfficiency = decimal.Parse((this._receiverCard.ConstData.CapabilityParam.BrightEfficiency * 100f).ToString("f2"));
            }
            catch ( DivideByZeroException ex )
            {
                LogHelper.WriteLog( new MsgInfo { Caption = "计算参数错误", Content = "Function = UpdateCapability, Exception=" + ex.StackTrace, ErrLevel = ErrLevel.Error } );
            }
            // Runs even after a caught error, so the red flags reflect whatever values were set.
            this.SetControlStatus();
        }

        /// <summary>
        /// 设置空间状态
        /// </summary>
        public override void SetControlStatus()
        {
            // The page's controls are left alone while sending (no page is shown then).
            if (CommonConstValue.Instance.IsSending)
                return;
            // Red flags are set first. The two status methods may then change LowGrayOptime or
            // GrayEnhance, whose setters save and recompute again.
            this.SetControlRed();
            this.UpdateLowGrayOptimeStatus();
            this.UpdateGrayEnhanceStatus();
        }

        /// <summary>
        /// Ref计算
        /// </summary>
        /// <param name="vsfreq"></param>
        public override void RegisterUpdateCapability( float vsfreq = -1 )
        {
            // Acts only when the given vsfreq equals the model's FixedValue exactly, cabinet
            // module info exists, and the selected chip index is inside ChipList.
            if ( this._receiverCard.ConstData.CabinetConstructionInfo == null || this._receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos == null || this.FrequencyModel == null || vsfreq != this.FrequencyModel.FixedValue )
                return;
            if ( this._receiverCard.ChipList == null || this._receiverCard.SelectChipModelIndex < 0 || this._receiverCard.SelectChipModelIndex >= ( (List<object>)this._receiverCard.ChipList ).Count )
                return;
            var temp = ( (List<object>)_receiverCard.ChipList )?[ this._receiverCard.SelectChipModelIndex ] as IChipCommon;
            var temp2 = Chip as IChipCommon;
            // Resyncs only when the card's selected chip has the same ModeName as this chip, then
            // recomputes with the default refresh.
            if ( temp == null || temp2 == null || temp.ModeName != temp2.ModeName )
                return;
            this.SyncRegisterData();
            this.UpdateCapability();
        }

        private bool IsItemSourceNullOrEmpty<T>( ObservableCollection<T> itemSource )
        {
            // A list counts as empty when it is null or has no items. DclkClock uses this to
            // decide whether to rebuild its list.
            return itemSource == null || itemSource.Count <= 0;
        }

        /// <summary>
        /// 初始化下拉列表
        /// </summary>
        private void InitNItemList()
        {
            // Four fixed choices, matching the two-bit field 7..6. Replacing the collection raises
            // N_ItemSourse for the bound combo box.
            this.N_ItemSourse = new ObservableCollection<int>() { 1, 2, 3, 4 };
        }
        /// <summary>
        /// 初始化M下拉列表
        /// </summary>
        private void InitMItemList()
        {
            if (this.M_ItemSourse == null)
                this.M_ItemSourse = new ObservableCollection<int>();
            this.M_ItemSourse.Clear();
            // Keys 1 through 64 cover every value of the six-bit field 5..0 plus one.
            for (int key = 1; key < 65; key++)
            {
                this.M_ItemSourse.Add(key);
            }
        }
        private void InitPartNumPerRef()
        {
            if (this.PartNumPerRef_ItemSourse == null)
                this.PartNumPerRef_ItemSourse = new ObservableCollection<int>();
            this.PartNumPerRef_ItemSourse.Clear();
            // 2 to the power 0 through 3, so 1, 2, 4 and 8.
            for (int index = 0; index < 4; index++)
            {
                int key = (int)Math.Pow(2d, index);
                this.PartNumPerRef_ItemSourse.Add(key);
            }
        }
        /// <summary>
        /// 更新显示UI
        /// </summary>
        private void UpdateNUI()
        {
            // Skipped until there are at least as many registers as register groups. Bits 7..6 of
            // group 4 give 0 to 3. For example, 2 selects list entry 3.
            if ( this._receiverCard == null || this.Registers == null || this.Registers.Count < this._receiverCard.ConstData.ChipRegisterGroups.Length )
                return;
            this.N = this.N_ItemSourse[ (int)this._receiverConstData.ChipRegisterGroups[ 4 ].Red.GetBitsValue( 7, 6 ) ];
        }
        /// <summary>
        /// 更新显示UI
        /// </summary>
        private void UpdateMUI()
        {
            if (this._receiverCard == null || this.Registers == null || this.Registers.Count < this._receiverCard.ConstData.ChipRegisterGroups.Length)
                return;
            // Same guard as UpdateNUI. For example, bits 5..0 equal to 15 select M = 16.
            this.M = this.M_ItemSourse[(int)this._receiverConstData.ChipRegisterGroups[4].Red.GetBitsValue(5, 0)];
        }

        /// <summary>
        /// 设置ref倍数
        /// </summary>
        private void UpdatePartNumPerRefUI()
        {
            if ( this._receiverCard == null || this.Registers == null || this.Registers.Count < this._receiverCard.ConstData.ChipRegisterGroups.Length )
                return;
            // Bits 13..12 of group 0 give 0 to 3. For example, 3 selects a multiplier of 8.
            uint index = this._receiverConstData.ChipRegisterGroups[ 0 ].Red.GetBitsValue( 13, 12 );
            this.PartNumPerRef = this.PartNumPerRef_ItemSourse[ ( int )index ];
        }
        /// <summary>
        /// 降灰度
        /// </summary>
        private void UpdateGrayEnhanceUI()
        {
            if ( this._receiverCard == null || this.Registers == null || this.Registers.Count < this._receiverCard.ConstData.ChipRegisterGroups.Length )
                return;
            // Bit 2 of group 5 set to 1 turns GrayEnhance on. Any other value turns it off.
            this.GrayEnhance = this._receiverConstData.ChipRegisterGroups[5].Red.GetBitsValue(2, 2) == 1U;
        }

        /// <summary>
        /// 更新低灰优化时间UI
        /// </summary>
        private void UpdateLowGrayOptimeUI()
        {
            if ( this._receiverCard == null || this.Registers == null || this.Registers.Count < this._receiverCard.ConstData.ChipRegisterGroups.Length )
                return;
            // Bit 9 of group 0's VRed word gives 0 or 1.
            this.LowGrayOptime = (int)this._receiverConstData.ChipRegisterGroups[0].VRed.GetBitsValue(9, 9);
        }

        /// <summary>
        /// 保存Dclk频率
        /// </summary>
        private void SaveDclkFreq()
        {
            if (this._receiverConstData == null)
                return;
            // The Dclk item's Key becomes the Dclk unit cycle count. With no item, the previous
            // count is kept and still copied to Gclk.
            if (this.DclkClock != null)
                this._receiverConstData.CapabilityParam.DclkUnitCycle = (uint)this.DclkClock.Key;
            this._receiverConstData.CapabilityParam.GclkUnitCycle = this._receiverConstData.CapabilityParam.DclkUnitCycle;  // Gclk数量和Dclk数量一样多
            // Reloads the property from CapabilityParam, so a later SaveDclkPhase writes back this
            // value.
            this.DclkPhase = (int)this._receiverConstData.CapabilityParam.DclkPhase;
        }
        /// <summary>
        /// 保存Dclk相位
        /// </summary>
        private void SaveDclkPhase()
        {
            if (this._receiverConstData == null)
                return;
            this._receiverConstData.CapabilityParam.DclkPhase = (uint)this.DclkPhase;
        }

        /// <summary>
        /// 保存Dclk高电平比率
        /// </summary>
        private void SaveDclkHighRatio()
        {
            if ( this._receiverCard == null || this.Registers == null || this.Registers.Count <= 0 )
                return;
            // DclkDuty is stored as the high ratio and written into VRed register 0, bits 8..2, in
            // both the local list and the card.
            this._receiverCard.ConstData.CapabilityParam.DclkHighRatio = ( uint )this.DclkDuty;
            this.Registers.WriteRegister( RGBType.VRed, 0, 8, 2, ( uint )this.DclkDuty );
            this._receiverCard.WriteReceiverRegister( RGBType.VRed, 0, 8, 2, ( uint )this.DclkDuty );
            // High time equals unit cycles times duty percent, truncated. For example, 10 cycles
            // at 50 give 5.
            this._receiverCard.ConstData.CapabilityParam.DclkHigh = (uint)( (long)this._receiverCard.ConstData.CapabilityParam.DclkUnitCycle * (long)this.DclkDuty / 100f );
        }

        /// <summary>
        /// 保存能力参数
        /// </summary>
        private void SaveN()
        {
            if ( this.Registers != null )
            {
                // Writes N-1 into bits 7..6 of register 4, the inverse of UpdateNUI. The local
                // list is updated even when there is no receiver card.
                this.Registers.WriteRegister( RGBType.All, (ushort)4, (byte)7, (byte)6, (uint)(N-1) );
            }
            if (this._receiverCard == null)
                return;
            this._receiverCard.WriteReceiverRegister( RGBType.All, 4, 7, 6, (uint)(N-1) );
        }

        private void SaveM()
        {
            if (this.Registers != null)
            {
                // Writes M-1 into bits 5..0 of register 4. For example, M = 64 writes 63.
                this.Registers.WriteRegister(RGBType.All, (ushort)4, (byte)5, (byte)0, (uint)(this.M-1));
            }
            if (this._receiverCard == null)
                return;
            this._receiverCard.WriteReceiverRegister(RGBType.All, 4, 5, 0, (uint)(this.M-1));
           
        }

        /// <summary>
        /// 保存超load倍数
        /// </summary>
        private void SavePartNumPerRef()
        {
            // The register holds the exponent: a multiplier of 4 writes 2 into bits 13..12 of
            // register 0. SubFields gets the multiplier itself.
            var reg = (int)Math.Log(PartNumPerRef, 2);
            if (Registers != null)
            {
                Registers.WriteRegister(RGBType.All, 0, 13, 12, (uint)reg);
            }
            if (this._receiverCard == null)
                return;
            this._receiverCard.ConstData.CapabilityParam.SubFields = this._partNumPerRef;
            this._receiverCard.WriteReceiverRegister(RGBType.All, 0, 13, 12, (uint)reg);
        }
        /// <summary>
        /// 保存降灰度
        /// </summary>
        private void SaveGrayEnhance()
        {
            if ( this.Registers != null )
                this.Registers.WriteRegister( RGBType.All, (ushort)5, (byte)2, (byte)2, ( this.GrayEnhance ? 1u : 0U ) );
            if ( this._receiverCard == null )
                return;
            this._receiverCard.WriteReceiverRegister( RGBType.All, (ushort)5, (byte)2, (byte)2, ( this.GrayEnhance ? 1u : 0U ) );
        }
        /// <summary>
        /// 低灰优化时间
        /// </summary>
        private void SaveLowGrayOptime()
        {
            // Bits 4..0 of group 1's VRed word give 0 to 31.
            var maxLowGrayValue = this._receiverCard.ConstData.ChipRegisterGroups[1].VRed.GetBitsValue(4, 0);   // 取最大值
            if (maxLowGrayValue == 0)  // 0为读取失败
            {
                return;
            }
            // Worked example: if the read maximum is 12 and LowGrayOptime is 1, the value is 16 -
            // 12 - 1 = 3. A sum above 16 gives 0.
            uint setValue_0 = (uint)Math.Max(0L, 16 - (long)maxLowGrayValue - LowGrayOptime);  // 计算设置值
            const int maxDbVlaue = 3;  // 最大值
            // The result is capped at 3 to fit the two-bit field 1..0. For example, 16 - 10 - 0 =
            // 6 is written as 3.
            if (setValue_0 >= maxDbVlaue)   // 判断是否超过最大值
            {
                setValue_0 = maxDbVlaue;  // 设置最大值
            }
            if (this.Registers != null)
            {
                this.Registers.WriteRegister(RGBType.All, (ushort)1, (byte)1, (byte)0,(uint)setValue_0);
                // The option itself goes to VRed register 0, bit 9, which UpdateLowGrayOptimeUI
                // reads back.
                this.Registers.WriteRegister(RGBType.VRed, (ushort)0, (byte)9, (byte)9, (uint)LowGrayOptime);
            }
            if (this._receiverCard == null)
                return;

            this._receiverCard.WriteReceiverRegister(RGBType.All, 1, 1, 0, (uint)setValue_0);  // 设置D1的值
            this._receiverCard.WriteReceiverRegister(RGBType.VRed, 0, 9, 9, (uint)LowGrayOptime);  // 设置DW9的值
        }

        /// <summary>
        /// 保存Gclk
        /// </summary>
        private void SaveGclk()
        {
            if ( this._receiverCard == null || this.DclkClock == null )
                return;
            // The Gclk unit count follows the Dclk key, and TargetGclk stores the calculated Gclk
            // frequency.
            this._receiverCard.ConstData.CapabilityParam.GclkUnitCycle = (uint)this.DclkClock.Key;
            this._receiverCard.ConstData.CapabilityParam.TargetGclk = this._gclkFreq;
        }

        /// <summary>
        /// 设置控件红色警告
        /// </summary>
        public void SetControlRed()
        {
            // Controls are found by name in the video-frame group. A missing control skips its
            // check.
            Nova.SampleFrameWork.UI.Wpf.Controls.NovaTextBlock grayDepth = ExpandHelper.FindFrequencyControl( "GrayDepth", FreqyencyGroupEnum.VideoFrame ) as NovaTextBlock;
            Nova.SampleFrameWork.UI.Wpf.Controls.NovaComboBox n = ExpandHelper.FindFrequencyControl( "N", FreqyencyGroupEnum.VideoFrame ) as NovaComboBox;
            Nova.SampleFrameWork.UI.Wpf.Controls.NovaComboBox m = ExpandHelper.FindFrequencyControl( "M", FreqyencyGroupEnum.VideoFrame ) as NovaComboBox;
            Nova.SampleFrameWork.UI.Wpf.Controls.NovaTextBlock brightEfficiency = ExpandHelper.FindFrequencyControl( "BrightEfficiency", FreqyencyGroupEnum.VideoFrame ) as NovaTextBlock;
            Nova.SampleFrameWork.UI.Wpf.Controls.NovaTextBlock gclkFreq = ExpandHelper.FindFrequencyControl( "GclkFreq", FreqyencyGroupEnum.VideoFrame ) as NovaTextBlock;
            Nova.SampleFrameWork.UI.Wpf.Controls.NovaComboBox dclkClock = ExpandHelper.FindFrequencyControl( "DclkClock", FreqyencyGroupEnum.VideoFrame ) as NovaComboBox;
            Common.Controls.NovaNumberField blankTime = ExpandHelper.FindFrequencyControl( "BlankTime", FreqyencyGroupEnum.VideoFrame ) as Common.Controls.NovaNumberField;
            // N, M and Gclk are flagged when the total Gclk units per scan fall below the Gclk
            // count needed per scan.
            bool flag = _receiverCard.ConstData.CapabilityParam.TotalGclkUintCountPerScan < _receiverCard.ConstData.CapabilityParam.GclkCountPerScan;
            if ( n != null && m != null )
            {
                n.IsError = flag;
                m.IsError = flag;
                // The range check below assigns gclkFreq.IsError again, so that check decides its
                // final state.
                gclkFreq.IsError = flag;
                this.RaisePropertyChanged( "N" );
                this.RaisePropertyChanged( "M" );
                this.RaisePropertyChanged( "GclkFreq" );
            }
            if ( brightEfficiency != null )
            {
                // Efficiency is a percent, so anything above 100 is flagged.
                brightEfficiency.IsError = this.BrightEfficiency > 100M;
                RaisePropertyChanged( "BrightEfficiency" );
            }
            if ( blankTime != null )
            {
                // The blank time must reach N/M times 4, rounded up. For example, 2.3 gives 9.2,
                // so the minimum is 10.
                blankTime.IsError = this.BlankTime < (double)Math.Ceiling( this._caculator.GetNDivideM() * 4f );
            }
            if ( gclkFreq != null )
            {
                gclkFreq.IsError = this.GclkFreq > 200.0 || this.GclkFreq < 4.0;
            }
            if ( dclkClock != null && this.DclkClock != null && this.FrequencyModel != null )
            {
                double minFrequence = (double)this._caculator.GetDclkFreMin( this.FrequencyModel.FixedValue );
                // 125 divided by the Dclk key is compared with the calculator's minimum for the
                // model's refresh. For example, key 5 gives 25.
                dclkClock.IsError = 125f / this.DclkClock.Key < minFrequence;
            }
            if ( grayDepth != null )
            {
                // Gray depth is accepted only from 13 to 16 inclusive.
                grayDepth.IsError = this.GrayDepth < 13 || this.GrayDepth > 16;
            }
        }

        /// <summary>
        /// 强赋状态
        /// </summary>
        public void UpdateGrayEnhanceStatus()
        {
            if (this._receiverCard == null)
                return;
            int grayDepth = this.GrayDepth;
            Nova.SampleFrameWork.UI.Wpf.Controls.NovaCheckBox grayEnhance = ExpandHelper.FindFrequencyControl( "GrayEnhance", FreqyencyGroupEnum.VideoFrame ) as NovaCheckBox;
            // Same fields that SaveLowGrayOptime uses: a maximum from bits 4..0 and the low-gray
            // bit. A maximum of 0 means the read failed, so nothing changes.
            var max = this._receiverCard.ConstData.ChipRegisterGroups[1].VRed.GetBitsValue(4, 0);
            var min = this._receiverCard.ConstData.ChipRegisterGroups[0].VRed.GetBitsValue(9, 9);
            if ( max == 0 )
                return;
           if ( grayEnhance != null )
           {
               // Below 16 bits the box is enabled. At 16 it is forced off and disabled only when
               // max - min is exactly 16. Otherwise the box keeps its current state.
               if ( grayDepth < 16 )
               {
                    grayEnhance.IsEnabled = true;
               }
               else if(max - min == 16)
               {
                   this.GrayEnhance = false;
                   grayEnhance.IsEnabled = false;
               }
           }
        }
        /// <summary>
        /// 限制低灰优化时间
        /// </summary>
        public void UpdateLowGrayOptimeStatus()
        {
            if ( this._receiverCard == null )
                return;
            // With a level of 0 nothing changes, as in SaveLowGrayOptime.
            byte level = (byte)this._receiverCard.ConstData.ChipRegisterGroups[1].VRed.GetBitsValue(4, 0);
            byte min = (byte)this._receiverCard.ConstData.ChipRegisterGroups[0].VRed.GetBitsValue(9, 9);
            if ( level == 0 )
                return;
            NovaCheckBox cb = ExpandHelper.FindFrequencyControl("LowGrayOptime", FreqyencyGroupEnum.VideoFrame) as NovaCheckBox;
            if (cb != null)
            {
                // Forces the option off and disables the box when level - min is under 13. For
                // example, 12 - 0 disables it, and 14 - 1 = 13 enables it.
                if (level - min < 13)
                {
                    this.LowGrayOptime = 0;
                    cb.IsEnabled = false;
                }
                else
                    cb.IsEnabled = true;
            }
        }

        /// <summary>
        /// 当接收卡参数改变更新能力
        /// </summary>
        /// <param name="receiver"></param>
        /// <param name="model"></param>
        public void Update( ReceiverCard receiver, AddFrequencyModel model )
        {
            // The chip comes from the globally selected chip, not from the receiver argument. The
            // cast expects that chip to be a Chip_CFD335B_ND.
            this.Chip = (Chip_CFD335B_ND)ChipCommon.ConstValue.NowSelectChipCommon;
            this.FrequencyModel = model;
            this.UpdateReceiverCardToUIParam();
            this.UpdateCapability();
        }
    }
}
