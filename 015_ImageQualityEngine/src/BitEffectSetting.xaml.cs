using System.Windows;
using Common.ImageQuality.CommonData;
using ImageQualityEngine.MVVM;

namespace ImageQualityEngine
{
    /// <summary>
    /// 22bit effect settings: the plain view over BitEffectSettingVM; OK sends (BtnOk), the left
    /// panel closes the window when the result comes back.
    /// </summary>
    public partial class BitEffectSetting : Window
    {
        public BitEffectSetting(ImageQualityRight_VM imageQualityRight_VM, ModelCommonParam modelCommonParam)
        {
            InitializeComponent();
            DataContext = new BitEffectSettingVM(imageQualityRight_VM, modelCommonParam);
        }
    }
}
