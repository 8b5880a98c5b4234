/*
 * A variant of the right-hand image-quality view model whose initialization resets the panel to
 * defaults. Init forwards only the collect model to InitParams and always reports success. Both
 * the constructor and InitParams keep the collection speed-up option hidden. InitParams clears the
 * chart series, rebuilds the colour gamut choices, returns selection to automatic, and puts
 * brightness, colour gamut data and feature switches back to fixed starting values.
 */
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Common.ImageQuality.Interface;
using Common.Public;
using Common.Public.Models;
using ImageQualityEngine.MVVM;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace ImageQualityEngine.MVVM
{
    public class ImageQualityRight_VM_exe : ImageQualityRight_VM
    {
        public override bool Init(CollectModel temp, ObservableCollection<KeyAndValue> extendItemSource)
        {
            InitParams(temp);
            return true;
        }

        public ImageQualityRight_VM_exe()
        {
            IsCollectionSpeedUpVisibility = Visibility.Collapsed;
        }
        #region 函数
        public override void InitParams(CollectModel temp, ObservableCollection<KeyAndValue> keyAndValues = null)
        {

            // The null-conditional calls skip any phase series that was never created.
            PhaseChartValues?.Clear();
            PhaseChartValuesBlue?.Clear();
            PhaseChartValuesGreen?.Clear();


            ColourGamut_ItemSource = InitGolorGamutItemSource();
            // Selects the entry with key 0, or null if the rebuilt list has none.
            SelectColourGamut = ColourGamut_ItemSource.FirstOrDefault(x => x.Key == 0);

            BrightnessBur = false;
            BrightnessBefore = 0d;
            BrightnessAfter = 0d;

            IsEnbleEdit = false;
            IsManualSelect = false;
            IsAdvanceSelect = false;
            // Auto selection is set after manual and advanced are cleared, so the panel ends in
            // automatic mode with editing disabled.
            IsAutoSelect = true;

            LedColorGamutInfo = null;
            ColorGamutGridSource = null;
            ColorCoverage = string.Empty;
            ColorUtilizationRate = string.Empty;
            WhiteDotCoordinate = string.Empty;
            WhiteDotCoordinatePoint = new System.Windows.Point(0, 0);
            WhiteLum = 0;
            WhiteLumStr = "0 nit";
            ColorGamutAddDate = string.Empty;
            IsOpenMagicGray = false;
            IsOpen22bit = false;
            IsOpenGrayscale = false;
            Max_Brightness = 750;
            PeakBrightness = 1500d;
            IsOpenDyEngine = false;
            StrengLevel = 8;
            IsCollectionSpeedUpVisibility = Visibility.Collapsed;
        }




        #endregion
    }
}
