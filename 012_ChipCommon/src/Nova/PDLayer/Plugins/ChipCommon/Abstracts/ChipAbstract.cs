using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.Public.Enums;
using Common.SmartSetting.CommonData;
using FourthGenProtocolLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ArrayOfDPChipsSetting;
using Nova.DMLayer.Object.Cabinet;
using Nova.DMLayer.Object.ScanBoard;
using PDLayer.Bin;
using ThirdGenProtocolLib;

namespace Nova.PDLayer.Plugins.ChipCommon.Abstracts
{
    /// <summary>
    /// A driver-chip plug-in: one capability (T) and one register page per frame rate of
    /// FrequencyDefaults, over the receiver card the host made it for (the card being edited when
    /// it is created). The plug-ins override what their chip does differently.
    /// </summary>
    public abstract class ChipAbstract<T> : ObservableObject, IChipCommon where T : class, ICapabilityBase, new()
    {
        /// <summary>
        /// The receiver card the plug-in works on.
        /// </summary>
        protected ReceiverCard _receiverCard = CommonConstValue.Instance.ReceiverCardInstance;

        /// <summary>
        /// The DP coefficients of the card's chip (DP chips only).
        /// </summary>
        protected DPChipsSetting _chipSetting = CommonConstValue.Instance.DPChipsSetting ?? new DPChipsSetting();

        private int _blackfield;

        protected ChipAbstract()
        {
            // A capability tells of a parameter change (CapParamChangeComplete); the chip copies it
            // to its other frame rates.
            Messenger.Default.Register<NotificationMessage<ReceiverParamEnum>>(this, MessengerToken.CapParam_ValueChange, message =>
            {
                if (message.Sender is T capability && CardParam.Contains(capability))
                {
                    SynAllFreParam(message.Content);
                }
            });
        }

        public ChipPluginAttribute ChipPlugin => GetType().GetCustomAttribute<ChipPluginAttribute>();

        public List<T> CardParam { get; set; } = new List<T>();

        public List<RegisterModel> Register { get; set; } = new List<RegisterModel>();

        /// <summary>
        /// The host's register views of the chip.
        /// </summary>
        public RegisterViewList Register3 { get; } = new RegisterViewList();

        public List<AddFrequencyModel> FrequencyDefaults { get; set; } = new List<AddFrequencyModel>();

        public int SelectIndex { get; set; }

        public string ModeName { get; set; }

        public List<object> CodeChipList { get; } = new List<object>();

        /// <summary>
        /// The scan lines of the card's modules.
        /// </summary>
        public uint ScanNum { get; set; }

        /// <summary>
        /// The blank field before a frame's output (the card's BlankOptPreSet).
        /// </summary>
        public virtual int Blackfield
        {
            get { return _blackfield; }
            set
            {
                _blackfield = value;
                RaisePropertyChanged("Blackfield");
                if (_receiverCard != null)
                {
                    _receiverCard.ConstData.CapabilityParam.BlankOptPreSet = (uint)value;
                }
            }
        }

        public virtual float VsFreqVersion => (float)(ChipPlugin?.VsFreqVersion ?? FreVerionEnum.F_Invalid);

        /// <summary>
        /// Makes a capability and a register page (from the card's register groups) for every
        /// frame rate; a chip without frame rates gets 60 Hz.
        /// </summary>
        public virtual void InitParam(TransferState state)
        {
            if (FrequencyDefaults.Count == 0)
            {
                FrequencyDefaults.Add(new AddFrequencyModel { FixedValue = 60 });
            }
            CardParam = new List<T>();
            Register = new List<RegisterModel>();
            FrequencyDefaults.ForEach(AddItem);
            AfterInitParam();
        }

        /// <summary>
        /// Adds a frame rate: its register page, a copy of the card's register groups, and its
        /// capability over them.
        /// </summary>
        public void AddItem(AddFrequencyModel frequency)
        {
            var model = new RegisterModel();
            var groups = _receiverCard?.ConstData?.ChipRegisterGroups;
            for (int i = 0; groups != null && i < groups.Length; i++)
            {
                model.AddRegister(CreateRegister(model, i, (ushort)groups[i].Red, (ushort)groups[i].Green, (ushort)groups[i].Blue, (ushort)groups[i].VRed));
            }
            Register.Add(model);
            var capability = new T();
            CardParam.Add(capability);
            capability.Init(this, model.Registers, frequency, true);
        }

        public virtual void AfterInitParam()
        {
            ScanNum = (uint)(_receiverCard?.ConstData?.CabinetConstructionInfo?.ModuleInfos?.FirstOrDefault()?.ScanType ?? 0);
        }

        /// <summary>
        /// Recomputes every frame rate: its page parameters to the card, then its capability at
        /// its rate.
        /// </summary>
        public virtual void UpdateAllPreinstallsParams()
        {
            for (int i = 0; i < CardParam.Count && i < FrequencyDefaults.Count; i++)
            {
                var capability = CardParam[i] as Chip_CapabilityBaseV2_1;
                capability?.SaveUIParamToReceiverCard();
                capability?.UpdateCapability(FrequencyDefaults[i].FixedValue);
            }
        }

        /// <summary>
        /// The register pages' extend views (gains and the other register settings) read the
        /// card again.
        /// </summary>
        public void UpdateGrainSync()
        {
            Register.ForEach(model => (model.UC_Resister?.DataContext as IUCPropertyNotify)?.UpdateDataFromRecvcard());
        }

        /// <summary>
        /// The register page of frame rate index (the selected one when not given) to the card's
        /// register groups.
        /// </summary>
        public void SaveRegisterDataToReceiver(ReceiverCard card, int index = -1)
        {
            index = index < 0 ? SelectIndex : index;
            if (index < Register.Count)
            {
                Chip_CapabilityBaseV2_1.CopyRegistersToCard(Register[index].Registers, card);
            }
        }

        /// <summary>
        /// The card takes the register page of frame rate index (the selected one when not
        /// given), as SaveRegisterDataToReceiver.
        /// </summary>
        public void SyncRegisterDataToReceiver(ReceiverCard card, int index = -1)
        {
            SaveRegisterDataToReceiver(card, index);
        }

        /// <summary>
        /// A package of the chip as the host sends it (the plug-ins build theirs whole).
        /// </summary>
        public TPackage GetPackage<TPackage>(TPackage package)
        {
            return package;
        }

        /// <summary>
        /// Whether a card area is there and holds at least minLength bytes.
        /// </summary>
        public bool IsCheckArgument(byte[] data, int minLength)
        {
            return data != null && data.Length >= minLength;
        }

        /// <summary>
        /// Register idx of a page (Index counts from 1).
        /// </summary>
        public Register CreateRegister(RegisterModel model, int idx, ushort r, ushort g, ushort b, ushort v)
        {
            return new Register { Index = idx + 1, R = r, G = g, B = b, V = v };
        }

        /// <summary>
        /// The register page of the selected frame rate, made from the card's register groups.
        /// </summary>
        public virtual RegisterModel GetDefaultRegister()
        {
            var model = new RegisterModel();
            var source = Register.Count > SelectIndex ? Register[SelectIndex].Registers : new List<Register>();
            source.ForEach(reg => model.AddRegister(CreateRegister(model, reg.Index - 1, (ushort)reg.R, (ushort)reg.G, (ushort)reg.B, (ushort)reg.V)));
            return model;
        }

        protected virtual void ClearCardParamReferences()
        {
            CardParam?.Clear();
        }

        protected virtual void ClearRegisterVMReferences()
        {
            Register?.Clear();
        }

        public virtual void SynAllFreParam(ReceiverParamEnum paramEnum)
        {
        }

        /// <summary>
        /// Puts the first six registers of the first page into the card's 0x02 area (512 bytes).
        /// </summary>
        public virtual void IReplace02Address(ref byte[] data, bool isSmartMode = false)
        {
            if (data == null || data.Length < 512 || Register.Count == 0)
            {
                return;
            }
            ChipRegisterHelper.RegisterTo02Address(ref data, Register, System.Math.Min(6, Register[0].Registers.Count));
        }

        public virtual void IReplacecbbAddress(byte[] data, bool isSmartMode = false)
        {
        }

        /// <summary>
        /// The card areas of the fourth-generation tags the package builder writes, as its third-
        /// generation branches write the same bytes: 0xa2 and 0xa9 the frame-rate slots (at their
        /// offset from 0x37000000), 0x1c the current page at 0x1b000000.
        /// </summary>
        private static readonly Dictionary<uint, uint> _tagAreas = new Dictionary<uint, uint> { { 0xa2, 0x37000000 }, { 0xa9, 0x37000000 }, { 0x1c, 0x1b000000 } };

        /// <summary>
        /// The register pages of all frame rates as packages for the card, of the kind asked for
        /// (the connection mode's, or as Blocks).
        /// </summary>
        public virtual List<TSource> GetPackages<TSource>()
        {
            var packages = ChipRegisterHelper.GetSpecialNormalGroupPackages2_1(Register.Select(model => model.Registers).ToArray(), this, new List<ProtocalLibComomon.IPackage>());
            return (typeof(TSource) == typeof(Block) ? packages.Select(ToBlock) : packages).OfType<TSource>().ToList();
        }

        private static object ToBlock(ProtocalLibComomon.IPackage package)
        {
            return package switch
            {
                PackageRequestV4 request => new Block { Data = request.DataFour, RegisterAddr = _tagAreas[request.TagAddr] + (uint)request.Offset, SleepTime = request.SleepTime },
                PackageRequestV3 request => new Block { Data = request.DataThree, RegisterAddr = request.ScanboardAddr, SleepTime = request.SleepTime },
                _ => null,
            };
        }

        /// <summary>
        /// Takes the chip's data back from a card read (the 2.1 layout).
        /// </summary>
        public virtual void AnalysisChipRelatedData(CabinetConvertHelper.RecviverCardReadParam readParam, ref ReceiverCard card)
        {
            AnalysisChipRelatedDataV2_1(readParam, ref card);
        }

        /// <summary>
        /// Takes the first page's registers back from a card read (the offsets IReplace02Address
        /// writes).
        /// </summary>
        public virtual void AnalysisChipRelatedDataV2_1(CabinetConvertHelper.RecviverCardReadParam readParam, ref ReceiverCard card)
        {
            if (readParam?.Address200Data == null || readParam.Address200Data.Length < 512 || Register.Count == 0)
            {
                return;
            }
            ChipRegisterHelper.AnalysisChipRelatedDataToRegister(readParam, Register, System.Math.Min(6, Register[0].Registers.Count));
        }

        public virtual bool FilledModuleInfoToScanBoardProperty()
        {
            return _receiverCard != null;
        }

        public virtual bool UpdateScanBoardParamAfterScanSetting(AutoSetStepParam param)
        {
            return _receiverCard != null;
        }

        public virtual bool UpdateScanBoardParamAfterDistributionFinish(AutoSetStepParam param)
        {
            return _receiverCard != null;
        }

        public virtual void UpdateScanParamBeforeReturnScanSetting(ReceiverCard card)
        {
        }

        /// <summary>
        /// The height of the RGB strips the smart-setting wizard shows; false when the chip sets none.
        /// </summary>
        public virtual bool GetAutoStepRGBShowHeight(out int height)
        {
            height = 0;
            return false;
        }

        public virtual bool IsSupportScanType(AutoSetStepParam param)
        {
            return param != null;
        }
    }

    /// <summary>
    /// A plug-in of the 2.x frame-rate scheme.
    /// </summary>
    public abstract class ChipAbstract2<T> : ChipAbstract<T> where T : class, ICapabilityBase, new()
    {
    }
}
