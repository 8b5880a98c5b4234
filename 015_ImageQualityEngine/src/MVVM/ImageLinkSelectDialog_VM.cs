/*
 * Holds the text and check states for a dialog that picks the image link's bit depth, which its
 * doc comments describe as a 22-bit or 18-bit gamma link. Setting SelectLink compares the choice
 * with CurrentLink. If calibration data already exists for a different link, it shows a warning
 * and changes the confirm button to a clear-and-start label; otherwise it hides the warning and
 * shows the plain start label. CurrentLink must be set before SelectLink, because only
 * SelectLink's setter runs that check. Dispose releases nothing.
 */
using GalaSoft.MvvmLight;
using LangStrResource;
using System.Windows;

namespace ImageQualityEngine.MVVM
{
    /// <summary>
    /// 影像链路模式选择窗口的ViewModel
    /// </summary>
    public class ImageLinkSelectDialog_VM : ViewModelBase, System.IDisposable
    {
        private string context;

        /// <summary>
        /// 说明文本信息
        /// </summary>
        public string Context
        {
            get => context;
            set
            {
                context = value;
                RaisePropertyChanged("Context");
            }
        }

        /// <summary>
        /// A private auto-property serves as the backing store; ConfirmBtnText, ErrorTipText and
        /// ErrorTipTextVisible follow the same pattern.
        /// </summary>
        private string bitStr1 { get; set; }
        /// <summary>
        /// Gamma 22Bit选项上方的文本
        /// </summary>
        public string BitStr1
        {
            get => bitStr1;
            set
            {
                bitStr1 = value;
                RaisePropertyChanged("BitStr1");
            }
        }

        /// <summary>
        /// Gamma 18Bit选项上方的文本
        /// </summary>
        public string bitStr2 { get; set; }
        /// <summary>
        /// The store bitStr2 is itself public, so writing it directly skips the change notification
        /// that BitStr2 raises.
        /// </summary>
        public string BitStr2
        {
            get => bitStr2;
            set
            {
                bitStr2 = value;
                RaisePropertyChanged("BitStr2");
            }
        }


        private string confirmBtnText { get; set; }
        /// <summary>
        /// 影像导入按钮的文本
        /// </summary>
        public string ConfirmBtnText
        {
            get => confirmBtnText;
            set
            {
                confirmBtnText = value;
                RaisePropertyChanged("ConfirmBtnText");
            }
        }

        private string errorTipText { get; set; }
        /// <summary>
        /// 影像导入链路不一致时的提示文本
        /// </summary>
        public string ErrorTipText
        {
            get => errorTipText;
            set
            {
                errorTipText = value;
                RaisePropertyChanged("ErrorTipText");
            }
        }

        private Visibility errorTipTextVisible { get; set; }
        /// <summary>
        /// 影像导入链路不一致时的提示文本是否可见
        /// </summary>
        public Visibility ErrorTipTextVisible
        {
            get => errorTipTextVisible;
            set
            {
                errorTipTextVisible = value;
                RaisePropertyChanged("ErrorTipTextVisible");
            }
        }

        private bool is22bitChecked;
        /// <summary>
        /// Gamma 22Bit链路选项框是否选中
        /// </summary>
        public bool Is22bitChecked
        {
            get => is22bitChecked;
            set
            {
                is22bitChecked = value;
                RaisePropertyChanged("Is22bitChecked");
            }
        }

        private bool is18bitChecked;
        /// <summary>
        /// Gamma 18Bit链路选项框是否选中
        /// </summary>
        public bool Is18bitChecked
        {
            get => is18bitChecked;
            set
            {
                is18bitChecked = value;
                RaisePropertyChanged("Is18bitChecked");
            }
        }

        /// <summary>
        /// Changing CurrentLink alone does not update the warning or the button text; those are
        /// only recalculated when SelectLink is set.
        /// </summary>
        private int currentLink;
        /// <summary>
        /// 当前的链路类型
        /// </summary>
        public int CurrentLink
        {
            get => currentLink;
            set
            {
                currentLink = value;
                RaisePropertyChanged("CurrentLink");
            }
        }

        private int supportLink;
        /// <summary>
        /// 支持的的链路类型
        /// </summary>
        public int SupportLink
        {
            get => supportLink;
            set
            {
                supportLink = value;
                RaisePropertyChanged("SupportLink");
            }
        }

        private int selectLink;
        /// <summary>
        /// 选择的的链路类型
        /// </summary>
        public int SelectLink
        {
            get => selectLink;
            set
            {
                selectLink = value;
                // CurrentLink 0 or below means no existing data, so any selection gets the plain
                // start text. For example, CurrentLink 18 with a selection of 22 shows the warning
                // with 18 in place of {0} and 22 in place of {1}, together with the
                // clear-and-start button.
                if (CurrentLink > 0 && CurrentLink != selectLink)
                {
                    ErrorTipTextVisible = Visibility.Visible;
                    ErrorTipText = string.Format(ModeBase.GetLangStrEx("已存在 {0}bit 标定数据，若要标定 {1}bit 链路需清空所有标定数据", "ImageQuality_ImgagLinkSelectErrorText"), CurrentLink, selectLink);
                    ConfirmBtnText = ModeBase.GetLangStrEx("清空并开始", "ImageQuality_ImageLinkClearAndStart");
                }
                else
                {
                    ErrorTipTextVisible = Visibility.Collapsed;
                    ConfirmBtnText = ModeBase.GetLangStrEx("开始标定", "ImageQuality_ImageStartCollect");
                }
                // SelectLink is announced after the tip and button properties have already been
                // updated and announced.
                RaisePropertyChanged("SelectLink");
            }
        }

        /// <summary>
        /// Empty; the instance holds nothing that needs releasing.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
