using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Helper;

namespace Chip_MBI5756_ND_Pro.ViewModel
{
    /// <summary>
    /// The chip's extend page: the blanking (shadow elimination) and gradient transition times the
    /// calculator reads (register groups 10 and 11, bits 9..0) and the failure-LED detection
    /// switch (group 0, bit 13, which the 0x02 area's byte 425 follows). A change is handed to the
    /// host's register editor through UCPropertyNotify, for all three colours.
    /// </summary>
    public class UC_MBI5756_ND_ExtendViewModel : ViewModelBase, IUCPropertyNotify
    {
        private const int BlankLabrIndex = 10;
        private const int GradientTransitionIndex = 11;
        private const int FailureLEDIndex = 0;

        private readonly GetBadPointHelper _getBadPointHelper = new GetBadPointHelper();
        private int _blankLabr;
        private int _gradientTransitionOptimizationTime;
        private bool _failureLEDEliminationEn;
        private RelayCommand _btnSettingConfig;

        public System.Action<List<UCPropertyNotifyModel>> UCPropertyNotify { get; set; }

        public List<Register> RegisterList { get; set; } = new List<Register>();

        public List<RegisterModel> ListTransfer { get; set; }

        /// <summary>
        /// 消影时间 (register value: 0 means 3 units, else value + 1)
        /// </summary>
        public int BlankLabr
        {
            get { return _blankLabr; }
            set
            {
                if (_blankLabr == value)
                {
                    return;
                }
                _blankLabr = value;
                Notify(BlankLabrIndex, 9, 0, value);
            }
        }

        /// <summary>
        /// 渐变过渡优化时间
        /// </summary>
        public int GradientTransitionOptimizationTime
        {
            get { return _gradientTransitionOptimizationTime; }
            set
            {
                if (_gradientTransitionOptimizationTime == value)
                {
                    return;
                }
                _gradientTransitionOptimizationTime = value;
                Notify(GradientTransitionIndex, 9, 0, value);
            }
        }

        /// <summary>
        /// 开路侦测 (去坏点) switch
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
                Notify(FailureLEDIndex, 13, 13, value ? 1 : 0);
            }
        }

        /// <summary>
        /// Sends the dead-pixel detection configuration (ChipHelper.GetBadPoint) to the card.
        /// </summary>
        public RelayCommand BtnSettingConfig
        {
            get { return _btnSettingConfig ?? (_btnSettingConfig = new RelayCommand(() => _getBadPointHelper.OnButtonSetConfig(ChipHelper.GetBadPoint()))); }
        }

        /// <summary>
        /// Hands the register change to the host's register editor and tells the page.
        /// </summary>
        private void Notify(int index, int startBit, int endBit, int value, [CallerMemberName] string propertyName = null)
        {
            UCPropertyNotify?.Invoke(new List<UCPropertyNotifyModel>
            {
                new UCPropertyNotifyModel { Index = index, RGBType = RGBType.RGB, StartBitIndex = startBit, EndBitIndex = endBit, Value = value }
            });
            RaisePropertyChanged(propertyName);
        }

        public void SetUCPropertyValue(Register register)
        {
            if (register == null || register.Index < 1)
            {
                return;
            }
            switch (register.Index - 1)
            {
                case FailureLEDIndex:
                    FailureLEDEliminationEn = register.R.GetBitsValue(13, 13) == 1;
                    break;
                case BlankLabrIndex:
                    BlankLabr = (int)register.R.GetBitsValue(9, 0);
                    break;
                case GradientTransitionIndex:
                    GradientTransitionOptimizationTime = (int)register.R.GetBitsValue(9, 0);
                    break;
            }
        }

        public void UpdateDataFromRecvcard()
        {
            RegisterList?.ForEach(SetUCPropertyValue);
        }

        public void SetAllRegisterToNormalMode(List<Register> registers)
        {
            if (registers == null || registers.Count == 0)
            {
                return;
            }
            RegisterList = registers;
            UpdateDataFromRecvcard();
        }

        public void ClearReferences()
        {
            RegisterList = null;
            ListTransfer = null;
            UCPropertyNotify = null;
        }
    }
}
