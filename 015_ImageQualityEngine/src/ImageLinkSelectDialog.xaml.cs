/*
 * Modal dialog that asks which image quality engine bit depth to use: the one supported by the
 * bound program's image link, or 18-bit. The constructor fills the view model with the supported
 * bit count, the current link and the prompt text. The radio handler copies the chosen bit count
 * into SelectLink. Enter and OK confirm, while Escape, Cancel and the close button decline, which
 * the caller sees through IsConfirmed and DialogResult.
 */
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using ImageQualityEngine.MVVM;
using System.Windows;
using System.Windows.Input;
using Common.ImageQuality.Enum;

namespace ImageQualityEngine
{
    /// <summary>
    /// 16位选择弹出框
    /// </summary>
    public partial class ImageLinkSelectDialog : Window
    {
        public ImageLink SelectedImageLink { get; private set; } = ImageLink.SPI_4LINK;

        private ImageLinkSelectDialog_VM _viewModel = null;

        public bool IsConfirmed { get; private set; } = false;

        /// <summary>
        /// ImageLinkSelectDialog
        /// </summary>
        public ImageLinkSelectDialog(int currentImgaeLink, int imageLink,ImageLink imageLinkMode)
        {
            this.InitializeComponent();

            this._viewModel = new ImageLinkSelectDialog_VM();
            this.DataContext = this._viewModel;

            // SelectLink and SupportLink both start at the bit count of the program's link, which
            // matches Is22bitChecked being set by default below.
            var supportImageLink = ImageQualityHelper.GetIntImageLinkBit((ImageLink)imageLink);
            this._viewModel.SelectLink = supportImageLink;
            this._viewModel.SupportLink = supportImageLink;

            // In INN mode the current link is reported as 0 whatever value was passed.
            this._viewModel.CurrentLink = imageLinkMode == ImageLink.INN ? 0 : currentImgaeLink;
            this._viewModel.BitStr1 = string.Format(ImageQualityHelper.GetIntImageLinkBit((ImageLink)imageLink) + "bit");
            this._viewModel.BitStr2 = string.Format("18bit");
            this._viewModel.Context = string.Format(LangStrResource.ModeBase.GetLangStrEx("当前绑定的程序支持 {0}bit、{1}bit画质引擎能力，请选择", "ImageQuality_ImageLinkSelectContent"), ImageQualityHelper.GetIntImageLinkBit((ImageLink)imageLink).ToString(), 18);

            this._viewModel.Is22bitChecked = true;

            KeyDown += ImageLinkSelectDialog_KeyDown;
        }
        private void ImageLinkSelectDialog_KeyDown(object sender, KeyEventArgs e)
        {
            if (Key.Return == e.Key)//enter
            {
                ClickOK(null, null);
            }

            if (Key.Escape == e.Key)//esc
            {
                ClickCancel(null, null);
            }
        }


        private void ClickCancel(object sender, MouseButtonEventArgs e)
        {
            this.IsConfirmed = false;
            // Setting DialogResult closes a window shown with ShowDialog; WPF throws if the window
            // was not shown that way.
            this.DialogResult = false;
        }

        private void ClickOK(object sender, MouseButtonEventArgs e)
        {
            this.IsConfirmed = true;
            this.DialogResult = true;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Marks the dialog as declined before closing it.
            ClickCancel(null, null);
            this.Close();
        }

        private void Grid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void BtnRadio_Click(object sender, RoutedEventArgs e)
        {
            // The flags are read in order, so if both were true the 18-bit value would win.
            if (this._viewModel.Is22bitChecked)
            {
                this._viewModel.SelectLink = this._viewModel.SupportLink;
            }
            if (this._viewModel.Is18bitChecked)
            {
                // The 18-bit option stores the bit count that the helper returns for SPI_4LINK.
                this._viewModel.SelectLink = ImageQualityHelper.GetIntImageLinkBit(ImageLink.SPI_4LINK);
            }
        }
    }
}
