using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ChipCommon.Enums;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.Public.Enums;
using Common.Public.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;

namespace Nova.PDLayer.Plugins.ChipCommon.Abstracts
{
    /// <summary>
    /// The parameters of one frame rate of a 2.1-scheme chip, over its register page and the
    /// receiver card; the chip's capability class adds its own.
    /// </summary>
    public class Chip_CapabilityBaseV2_1 : ChipViewModelBase, ICapabilityBase
    {
        private KeyAndValue _dclkClock;

        private int _refreshRate;

        private decimal _brightEfficiency;

        private int _dclkPhase;

        private int _dclkDuty;

        protected ReceiverCard _receiverCard = CommonConstValue.Instance.ReceiverCardInstance;

        public List<Register> Registers { get; set; }

        public AddFrequencyModel FrequencyModel { get; set; }

        public ObservableCollection<KeyAndValue> DclkClock_ItemSourse { get; set; } = new ObservableCollection<KeyAndValue>();

        public ObservableCollection<KeyAndValue> DclkPhase_ItemSourse { get; set; } = new ObservableCollection<KeyAndValue>();

        /// <summary>
        /// The DCLK: Key is its unit cycle (the card's DclkUnitCycle).
        /// </summary>
        public virtual KeyAndValue DclkClock
        {
            get { return _dclkClock; }
            set
            {
                _dclkClock = value;
                RaisePropertyChanged("DclkClock");
                SaveDclkFreq();
            }
        }

        public int RefreshRate
        {
            get { return _refreshRate; }
            set
            {
                _refreshRate = value;
                RaisePropertyChanged("RefreshRate");
            }
        }

        public decimal BrightEfficiency
        {
            get { return _brightEfficiency; }
            set
            {
                _brightEfficiency = value;
                RaisePropertyChanged("BrightEfficiency");
            }
        }

        /// <summary>
        /// The DCLK phase (unit cycles; the card's DclkPhase).
        /// </summary>
        public int DclkPhase
        {
            get { return _dclkPhase; }
            set
            {
                _dclkPhase = value;
                RaisePropertyChanged("DclkPhase");
            }
        }

        /// <summary>
        /// The high share of the DCLK (%; the card's DclkHighRatio).
        /// </summary>
        public int DclkDuty
        {
            get { return _dclkDuty; }
            set
            {
                _dclkDuty = value;
                RaisePropertyChanged("DclkDuty");
            }
        }

        public double BlankTime { get; set; }

        public double BalnkStartTimecbb { get; set; }

        public double RowChangPointEndLabCbb { get; set; }

        public double RowCtrlEndCbb { get; set; }

        /// <summary>
        /// Empty points of line 1 in 4-point columns.
        /// </summary>
        public virtual int Line1Col4Empty { get; set; }

        public virtual void Init(object chip, List<Register> regs, AddFrequencyModel frequencyModel, bool isFirst = true)
        {
            Registers = regs;
            FrequencyModel = frequencyModel;
        }

        /// <summary>
        /// The DCLKs of the 125 MHz clock: one per unit cycle from 64 down to 4 (key the unit
        /// cycle, value the frequency in MHz to two decimals), a frequency listed once; the card's
        /// DCLK selected.
        /// </summary>
        public virtual void InitDclkItemList()
        {
            var items = Enumerable.Range(4, 61).Reverse().Select(cycle => new KeyAndValue { Key = cycle, Value = (125f / cycle).ToString("f2") }).GroupBy(item => item.Value).Select(group => group.First());
            DclkClock_ItemSourse = new ObservableCollection<KeyAndValue>(items.Select(item => { item.DispalyName = item.Value + " MHz"; return item; }));
            SelectCardDclk();
        }

        /// <summary>
        /// The DCLK phases of the selected DCLK: 0 up to its unit cycle, in unit cycles.
        /// </summary>
        public void InitDclkPhaseItemList()
        {
            var cycle = DclkClock?.Key ?? 0;
            DclkPhase_ItemSourse = new ObservableCollection<KeyAndValue>(Enumerable.Range(0, cycle).Select(phase => new KeyAndValue { Key = phase, Value = phase, DispalyName = phase.ToString() }));
            RaisePropertyChanged("DclkPhase_ItemSourse");
        }

        /// <summary>
        /// The selected DCLK to the card.
        /// </summary>
        public void SaveDclkFreq()
        {
            if (_receiverCard != null && DclkClock != null)
            {
                _receiverCard.ConstData.CapabilityParam.DclkUnitCycle = (uint)DclkClock.Key;
            }
        }

        /// <summary>
        /// The DCLK phase to the card.
        /// </summary>
        protected void SaveDclkPhase()
        {
            if (_receiverCard != null)
            {
                _receiverCard.ConstData.CapabilityParam.DclkPhase = (uint)DclkPhase;
            }
        }

        /// <summary>
        /// The DCLK duty to the card, and its high time: the unit cycle times the duty (a unit
        /// cycle of 10 at 40 % gives 4).
        /// </summary>
        protected void SaveDclkHighRatio()
        {
            if (_receiverCard == null)
            {
                return;
            }
            var capability = _receiverCard.ConstData.CapabilityParam;
            capability.DclkHighRatio = (uint)DclkDuty;
            capability.DclkHigh = (uint)(capability.DclkUnitCycle * (long)DclkDuty / 100f);
        }

        /// <summary>
        /// The head of the frame rate's block on the card (8 bytes): the frame period in 8 ns
        /// ticks (125 000 000 / rate), 24 bits low byte first, then the 2.1 mark (ReadScanBoardParamHelper.AutoFre2_1Mark).
        /// </summary>
        public byte[] CbbHeadToArray(float fre)
        {
            var ticks = (int)(125000000 / (fre > 0 ? fre : 60));
            return new byte[] { (byte)ticks, (byte)(ticks >> 8), (byte)(ticks >> 16), ReadScanBoardParamHelper.AutoFre2_1Mark, 0, 0, 0, 0 };
        }

        /// <summary>
        /// Drops the capability's references to its page and frame rate.
        /// </summary>
        public void ClearReferences()
        {
            Registers = null;
            FrequencyModel = null;
        }

        public virtual void SaveUIParamToReceiverCard()
        {
            SaveDclkFreq();
        }

        /// <summary>
        /// Selects the card's DCLK.
        /// </summary>
        public virtual void UpdateReceiverCardToUIParam()
        {
            SelectCardDclk();
        }

        private void SelectCardDclk()
        {
            var dclk = DclkClock_ItemSourse?.FirstOrDefault(item => item.Key == (_receiverCard?.ConstData.CapabilityParam.DclkUnitCycle ?? 0));
            if (dclk != null && dclk != DclkClock)
            {
                DclkClock = dclk;
            }
        }

        public virtual void UpdateCapability(float vsfreq = -1)
        {
        }

        public virtual void RegisterUpdateCapability(float vsfreq = -1)
        {
        }

        /// <summary>
        /// The scan count less one (of the first module) into bits startBit..endBit of R, G and B
        /// of register index.
        /// </summary>
        public virtual void SetScanCountToRegister(List<Register> registers, ushort index = 0, byte startBit = 5, byte endBit = 0)
        {
            var modules = _receiverCard?.ConstData?.CabinetConstructionInfo?.ModuleInfos;
            if (registers == null || registers.Count <= index || modules == null || modules.Length == 0)
            {
                return;
            }
            var value = (uint)modules[0].ScanType.GetValueOrDefault() - 1;
            registers[index].R = registers[index].R.SetBitsValue(startBit, endBit, value);
            registers[index].G = registers[index].G.SetBitsValue(startBit, endBit, value);
            registers[index].B = registers[index].B.SetBitsValue(startBit, endBit, value);
        }

        public virtual AddFrequencyModel GetFrequencyModel()
        {
            return FrequencyModel;
        }

        public virtual void SetControlStatus()
        {
        }

        public virtual void SetControlRed()
        {
        }

        public virtual void SetControlEnable()
        {
        }

        public virtual void UpdateLanguage()
        {
        }

        /// <summary>
        /// The state of the page's parameter controls: enabled, status and the red marks (none
        /// while sending: no page is shown then).
        /// </summary>
        public void SetParamStatus()
        {
            if (CommonConstValue.Instance.IsSending) return;
            SetControlEnable();
            SetControlStatus();
            SetControlRed();
        }

        /// <summary>
        /// The ranges of the decode parameters on the host's page (a chip that limits them sets
        /// them).
        /// </summary>
        public virtual void UpdateDecodeParamRange()
        {
        }

        /// <summary>
        /// The register page to the card's register groups.
        /// </summary>
        public void SyncRegisterData()
        {
            CopyRegistersToCard(Registers, _receiverCard);
        }

        /// <summary>
        /// A register page to the card's register groups (R, G, B and V to Red, Green, Blue and
        /// VRed).
        /// </summary>
        internal static void CopyRegistersToCard(List<Register> registers, ReceiverCard card)
        {
            var groups = card?.ConstData?.ChipRegisterGroups;
            for (int i = 0; registers != null && groups != null && i < registers.Count && i < groups.Length; i++)
            {
                groups[i].Red = registers[i].R;
                groups[i].Green = registers[i].G;
                groups[i].Blue = registers[i].B;
                groups[i].VRed = registers[i].V;
            }
        }

        protected bool IsItemSourceNullOrEmpty<TItem>(IEnumerable<TItem> items)
        {
            return items == null || !items.Any();
        }

        /// <summary>
        /// Tells the chip that a parameter changed, so it copies it to its other frame rates.
        /// </summary>
        public void CapParamChangeComplete(ReceiverParamEnum param, MessengerToken token)
        {
            Messenger.Default.Send(new NotificationMessage<ReceiverParamEnum>(this, param, token.ToString()), token);
        }
    }
}
