using System;
using System.Collections.Generic;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using GalaSoft.MvvmLight;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;
using ProtocalLibComomon;

namespace Nova.PDLayer.Plugins.ChipCommon.MVVM
{
    /// <summary>
    /// The extend (register) page of a DP chip: the register list it shows, the notifications of
    /// the registers it changes, and the settings all DP chips have (external resistor, knee
    /// grade of the constant-current output per colour, failure-LED elimination). A DP chip adds
    /// its own registers, the vendor's current-gain calculation and the bad-point send.
    /// </summary>
    public class UC_DP_ExtendViewModel : ObservableObject, IUCPropertyNotify
    {
        protected ReceiverCard _receiverCard = CommonConstValue.Instance.ReceiverCardInstance;

        protected List<IPackage> listPackage = new List<IPackage>();

        private bool _failureLEDEliminationEn;

        private int _isExternalResistor;

        private int _rConstantCurrentOutputInflectionPointGrade;

        private int _gConstantCurrentOutputInflectionPointGrade;

        private int _bConstantCurrentOutputInflectionPointGrade;

        public Action<List<UCPropertyNotifyModel>> UCPropertyNotify { get; set; }

        public List<Register> RegisterList { get; set; }

        public List<RegisterModel> ListTransfer { get; set; }

        /// <summary>
        /// Failure-LED elimination; a change sends the bad-point parameters of the chip.
        /// </summary>
        public bool FailureLEDEliminationEn
        {
            get { return _failureLEDEliminationEn; }
            set
            {
                if (_failureLEDEliminationEn == value)
                {
                    return;
                }
                _failureLEDEliminationEn = value;
                RaisePropertyChanged("FailureLEDEliminationEn");
                SendBadPointICparam();
            }
        }

        /// <summary>
        /// 1 when the modules drive the current through an external resistor.
        /// </summary>
        public int IsExternalResistor
        {
            get { return _isExternalResistor; }
            set
            {
                _isExternalResistor = value;
                RaisePropertyChanged("IsExternalResistor");
            }
        }

        public int RConstantCurrentOutputInflectionPointGrade
        {
            get { return _rConstantCurrentOutputInflectionPointGrade; }
            set
            {
                _rConstantCurrentOutputInflectionPointGrade = value;
                RaisePropertyChanged("RConstantCurrentOutputInflectionPointGrade");
            }
        }

        public int GConstantCurrentOutputInflectionPointGrade
        {
            get { return _gConstantCurrentOutputInflectionPointGrade; }
            set
            {
                _gConstantCurrentOutputInflectionPointGrade = value;
                RaisePropertyChanged("GConstantCurrentOutputInflectionPointGrade");
            }
        }

        public int BConstantCurrentOutputInflectionPointGrade
        {
            get { return _bConstantCurrentOutputInflectionPointGrade; }
            set
            {
                _bConstantCurrentOutputInflectionPointGrade = value;
                RaisePropertyChanged("BConstantCurrentOutputInflectionPointGrade");
            }
        }

        /// <summary>
        /// The current-gain registers 0x08 and 0x0F for a current and knee grade (the chip
        /// vendor's calculation; the DP chip calls it).
        /// </summary>
        public virtual void CallDllToReg(ref int reg08, ref int reg0f, double gaincacl, byte inflectPointLevel)
        {
        }

        /// <summary>
        /// Sends the chip's bad-point parameters to the cards (the DP chip builds them).
        /// </summary>
        public virtual void SendBadPointICparam()
        {
        }

        /// <summary>
        /// A register of the page changed: the DP chip shows its bits.
        /// </summary>
        public virtual void SetUCPropertyValue(Register register)
        {
        }

        /// <summary>
        /// The page shows its registers again.
        /// </summary>
        public void UpdateDataFromRecvcard()
        {
            RegisterList?.ForEach(SetUCPropertyValue);
        }

        /// <summary>
        /// The page takes a whole register list and shows it.
        /// </summary>
        public void SetAllRegisterToNormalMode(List<Register> registers)
        {
            if (registers == null || registers.Count == 0)
            {
                return;
            }
            RegisterList = registers;
            UpdateDataFromRecvcard();
        }

        /// <summary>
        /// Drops the page's references to the card, its registers and the host's listener.
        /// </summary>
        public void ClearReferences()
        {
            _receiverCard = null;
            RegisterList = null;
            ListTransfer = null;
            UCPropertyNotify = null;
            listPackage?.Clear();
        }
    }
}
