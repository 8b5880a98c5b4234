/*
 * Exposes the display state of the right-hand image-quality view model as bindable properties.
 * Most setters just store a backing field and raise change notification, but several pass values
 * on to other properties or to the hardware. Setting LedColorGamutInfo multiplies the LED gamut's
 * three primaries by 400 to give the original-gamut points. Toggling the overdrive check swaps
 * PeakBrightness, which in turn caps Max_Brightness at half its value. The magic-gray state is
 * read from the shared ON_OFF_State singleton, while setting IsPAMChecked or IsOpenDyEngine sends
 * data to the scan board, with SetPAM doing a read-modify-write of one control byte.
 */
using Common.ImageQuality.CommonData;
using Nova.Base.SplashToWPF;
using ProtocalLibComomon;
using ScanBoardAccessor;
using System;
using System.Collections.Generic;
using System.Windows;

namespace ImageQualityEngine.MVVM
{
    public partial class ImageQualityRight_VM
    {

        /// <summary>
        /// Rows for the automatic gamut grid. Only assigning a new list raises notification; adding
        /// or removing items in the current List raises no change event, so the view will not see
        /// those edits.
        /// </summary>
        public List<ColorGamutGrid> ColorGamutGridSource
        {
            get
            { return colorGamutGridSource; }
            set
            {
                this.colorGamutGridSource = value;
                RaisePropertyChanged("ColorGamutGridSource");
            }
        }

        /// <summary>
        /// Manual-mode counterpart of ColorGamutGridSource, with the same rule that only a new list
        /// notifies.
        /// </summary>
        public List<ColorGamutGrid> ColorGamutGridSource_Manual
        {
            get
            { return colorGamutGridSource_Manual; }
            set
            {
                this.colorGamutGridSource_Manual = value;
                RaisePropertyChanged("ColorGamutGridSource_Manual");
            }
        }
        public LEDColorGamutInfo LedColorGamutInfo
        {
            get { return lEDColorGamutInfo; }
            set
            {
                // The info is stored even when it is null. The original-gamut points are
                // recomputed only when the gamut and all three primaries are non-null; otherwise
                // the previous points remain.
                this.lEDColorGamutInfo = value;
                if (value != null)
                {
                    var gamut = value.LEDColorGamnut;
                    if (gamut != null && gamut.RedPoint != null && gamut.GreenPoint != null && gamut.BluePoint != null)
                    {
                        // Each coordinate is scaled by 400; for example, a red point of (0.64,
                        // 0.33) becomes (256, 132).
                        R_OriginalGamut = new System.Windows.Point(gamut.RedPoint.X * 400, gamut.RedPoint.Y * 400);
                        G_OriginalGamut = new System.Windows.Point(gamut.GreenPoint.X * 400, gamut.GreenPoint.Y * 400);
                        B_OriginalGamut = new System.Windows.Point(gamut.BluePoint.X * 400, gamut.BluePoint.Y * 400);

                        // The original gamut is flagged visible only when both red coordinates are
                        // non-zero. This setter never sets the flag back to false, so once it is
                        // shown it stays shown.
                        if (R_OriginalGamut.X != 0 && R_OriginalGamut.Y != 0)
                            OriginalGamutIsSHow = true;
                    }
                }
                RaisePropertyChanged("LedColorGamutInfo");
            }
        }

        public string ColorCoverage
        {
            get
            { return colorCoverage; }
            set
            {
                this.colorCoverage = value;
                RaisePropertyChanged("ColorCoverage");
            }
        }

        public string ColorUtilizationRate
        {
            get
            { return colorUtilizationRate; }
            set
            {
                this.colorUtilizationRate = value;
                RaisePropertyChanged("ColorUtilizationRate");
            }
        }
        public string WhiteDotCoordinate
        {
            get { return whiteDotCoordinate; }
            set
            {
                this.whiteDotCoordinate = value;
                RaisePropertyChanged("WhiteDotCoordinate");
            }
        }


        public System.Windows.Point WhiteDotCoordinatePoint 
        {
            get { return whiteDotCoordinatePoint; }
            set
            {
                this.whiteDotCoordinatePoint = value;
                RaisePropertyChanged("WhiteDotCoordinatePoint");
            }
        }

        public double WhiteLum
        {
            get { return whiteLum; }
            set
            {
                this.whiteLum = value;
                RaisePropertyChanged("WhiteLum");
            }
        }

        /// <summary>
        /// Holds text separate from WhiteLum; setting either one does not update the other.
        /// </summary>
        public string WhiteLumStr
        {
            get { return whiteLumStr; }
            set
            {
                this.whiteLumStr = value;
                RaisePropertyChanged("WhiteLumStr");
            }
        }

        public string ColorGamutAddDate
        {
            get { return colorGamutaddDate; }
            set
            {
                this.colorGamutaddDate = value;
                RaisePropertyChanged("ColorGamutAddDate");
            }
        }


        public string GrayAddDate
        {
            get { return grayAddDate; }
            set
            {
                this.grayAddDate = value;
                RaisePropertyChanged("GrayAddDate");
            }
        }
        public string IsColorTempreture
        {
            get
            {
                // A null value and false both give the not-calibrated text; only true gives the
                // calibrated text.
                if (!IsColorTempreture2.HasValue)
                    return LangStrResource.ModeBase.GetLangStrEx("未标定", "img_Nostandardization");
                else
                {
                    if (IsColorTempreture2 == false)
                    {
                        return LangStrResource.ModeBase.GetLangStrEx("未标定", "img_Nostandardization");
                    }
                    else
                        return LangStrResource.ModeBase.GetLangStrEx("已标定", "img_standardization");
                }

            }
            set
            {
                this.isColorTempreture = value;
            }
        }

        public bool? IsColorTempreture2
        {
            get { return isColorTempreture2; }
            set
            {
                this.isColorTempreture2 = value;

                // Raises notification for the string property IsColorTempreture rather than for
                // this one, so text bound to the derived label refreshes whenever the nullable
                // flag changes.
                RaisePropertyChanged("IsColorTempreture");
            }
        }


        public string IsBrightTime
        {
            get { return isBrightTime; }
            set
            {
                this.isBrightTime = value;
                RaisePropertyChanged("IsBrightTime");
            }
        }

        public bool IsShowWhitePoint
        {
            get { return isShowWhitePoint; }
            set
            {
                this.isShowWhitePoint = value;
                RaisePropertyChanged("IsShowWhitePoint");
            }
        }


        public System.Windows.Point R_TargetGamut
        {
            get { return r_TargetGamut; }
            set
            {
                r_TargetGamut = value;
                RaisePropertyChanged("R_TargetGamut");
            }
        }

        public System.Windows.Point G_TargetGamut
        {
            get { return g_TargetGamut; }
            set
            {
                g_TargetGamut = value;
                RaisePropertyChanged("G_TargetGamut");
            }
        }

        public System.Windows.Point B_TargetGamut
        {
            get { return b_TargetGamut; }
            set
            {
                b_TargetGamut = value;
                RaisePropertyChanged("B_TargetGamut");
            }
        }

        public System.Windows.Point R_OriginalGamut
        {
            get { return r_OriginalGamut; }
            set
            {
                r_OriginalGamut = value;
                RaisePropertyChanged("R_OriginalGamut");
            }
        }

        public System.Windows.Point G_OriginalGamut
        {
            get { return g_OriginalGamut; }
            set
            {
                g_OriginalGamut = value;
                RaisePropertyChanged("G_OriginalGamut");
            }
        }

        public System.Windows.Point B_OriginalGamut
        {
            get { return b_OriginalGamut; }
            set
            {
                b_OriginalGamut = value;
                RaisePropertyChanged("B_OriginalGamut");
            }
        }

        public bool IsBrightnessOverDiveChecked
        {
            get
            {
                return _isBrightnessOverDiveChecked;
            }
            set
            {
                _isBrightnessOverDiveChecked = value;
                // Checked selects BrightnessBefore and unchecked selects BrightnessAfter.
                // Assigning through PeakBrightness also resets Max_Brightness; for example, 1000
                // gives a peak of 1000 and a maximum of 500.
                if (value)
                {
                    this.PeakBrightness = BrightnessBefore;
                }
                else
                {
                    this.PeakBrightness = BrightnessAfter;
                }
                RaisePropertyChanged("IsBrightnessOverDiveChecked");
            }
        }

        public bool IsPAMChecked
        {
            get
            { return isPAMChecked; }
            set
            {
                this.isPAMChecked = value;
                // The card is written only while the PAM control is visible; otherwise the setter
                // only stores the value.
                if (this.IsPAMVisibility == Visibility.Visible)
                {
                    // The finally block closes the wait window even if SetPAM throws. The
                    // exception still propagates, so the field is already updated but IsPAMChecked
                    // is not raised.
                    try
                    {
                        Nova.Base.SplashToWPF.Splasher.Status = LangStrResource.ModeBase.GetLangStrEx("开始发送...", "Sending");
                        Splasher.Show(typeof(WaitWindow), true);
                        SetPAM(value);
                    }
                    finally
                    {
                        Splasher.Close();

                    }

                }
                RaisePropertyChanged("IsPAMChecked");
            }
        }

        /// <summary>
        /// MG is on while both switches its box sends (22bit+ and grayscale) are on, as the card's
        /// read-back sets them; the box's handler sets and sends them, so the setter keeps only the
        /// box's state.
        /// </summary>
        public bool IsOpenMagicGray
        {
            get => Common.ImageQuality.CommonData.ON_OFF_State.Instance.IsXbitEN && Common.ImageQuality.CommonData.ON_OFF_State.Instance.IsGrayCoefficientEN;
            set => isOpenMagicGray = value;
        }

        /// <summary>
        /// Re-raises IsOpenMagicGray for whichever ON_OFF_State property changed, because its
        /// getter combines two of that object's flags.
        /// </summary>
        private void OnOffStateChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("IsOpenMagicGray");
        }

        public bool IsOpen22bit
        {
            get => isOpen22bit;
            set
            {
                isOpen22bit = value;
                // This can switch IsXbitEN on but never off.
                if (!Common.ImageQuality.CommonData.ON_OFF_State.Instance.IsXbitEN)
                    Common.ImageQuality.CommonData.ON_OFF_State.Instance.IsXbitEN = value;
                RaisePropertyChanged("IsOpen22bit");
            }
        }

        public bool IsOpenGrayscale
        {
            get => isOpenGrayscale;
            set
            {
                isOpenGrayscale = value;
                // This follows the same one-way rule as IsOpen22bit: unchecking the box leaves
                // IsGrayCoefficientEN on if it was already on.
                if (!Common.ImageQuality.CommonData.ON_OFF_State.Instance.IsGrayCoefficientEN)
                    Common.ImageQuality.CommonData.ON_OFF_State.Instance.IsGrayCoefficientEN = value;
                RaisePropertyChanged("IsOpenGrayscale");
            }
        }


        public int Max_Brightness
        {
            get { return max_Brightness; }
            set
            {
                try
                {
                    // Values below the peak, converted to int, are kept; equal or larger values
                    // are clamped to it. With a peak of 800.4, Convert.ToInt32 gives 800, so
                    // setting 900 stores 800 and setting 500 stores 500.
                    if (value < Convert.ToInt32(peakBrightness))
                    {
                         
                    }
                    else
                    {
                        value = Convert.ToInt32(peakBrightness);
                    }

                    max_Brightness = value;
                    RaisePropertyChanged("Max_Brightness");
                }
                catch (Exception)
                {
                    // If the conversion throws, for example an OverflowException for a NaN or
                    // out-of-range peak, the field keeps its old value. The notification is still
                    // raised so that bindings re-read that value.
                    RaisePropertyChanged("Max_Brightness");
                }
            }
        }

        public double PeakBrightness
        {
            get { return peakBrightness; }
            set
            {
                peakBrightness = value;
                RaisePropertyChanged("PeakBrightness");
                // Peak notification is raised first, then the maximum is reset to half the peak.
                // The cast truncates, so a peak of 1001 gives 500, which then passes the clamp
                // because it is below the peak.
                this.Max_Brightness = (int)(value / 2);
            }
        }
        public bool IsBrightnessOverDiveEnable
        {
            get
            {
                return _isBrightnessOverDiveEnable;
            }

            set
            {
                _isBrightnessOverDiveEnable = value;
                RaisePropertyChanged("IsBrightnessOverDiveEnable");
            }
        }


        public bool IsOpenDyEngine
        {
            get => isOpenDyEngine;
            set
            {
                isOpenDyEngine = value;

                // Every assignment, including one that repeats the current value, calls
                // SendDyEngine before notifying.
                this.SendDyEngine(isOpenDyEngine);
                RaisePropertyChanged("IsOpenDyEngine");
            }
        }

        public int StrengLevel
        {
            get => strengLevel;
            set
            {
                strengLevel = value;
                RaisePropertyChanged("StrengLevel");
            }
        }

        public int ColorTemptureValue
        {
            get => colorTemptureValue;
            set
            {
                colorTemptureValue = value;
                RaisePropertyChanged("ColorTemptureValue");
            }
        }
        public bool ColorTemptureEnable
        {
            get => colorTemptureEnable;
            set
            {
                colorTemptureEnable = value;
                RaisePropertyChanged("ColorTemptureEnable");
            }
        }


        private void SetPAM(bool isEnable)
        {
            // Reads one unit from the control address of the first selected device, with a 30000
            // timeout. The index throws if no device is selected. The byte read back becomes the
            // base of the read-modify-write below.
            var ret_data = SendScanBoardParameters.Instance.Accessor.ReadData(new ThirdGenProtocolLib.PackageRequestV3
            {
                Length = 0x01,
                ScanboardAddr = 0x1b000004,
            }, false, Singleton.NormalSingleton<BRARARIO.ControllerMode.Equipment.SelectedEquipmentManager>.Instance.SelectedEquipmentList[0], 30000);

            // OR with 0x02 sets bit 1 and AND with 0xFD clears only that bit, so every other bit
            // of the control byte is written back unchanged.
            byte data_or = (byte)((ret_data.Data[0] | 0x02));
            byte data_and = (byte)(ret_data.Data[0] & 0xFD);
            byte[] Udpip_Dynamic;
            byte[] Udpport_Dynamic;
            byte[] Cotrol_Data;
            // Enabling first calls SendIPParams and then prepares fixed one-byte values for the
            // two parameter registers; disabling prepares single zero bytes for both.
            if (isEnable)
            {
                SendIPParams();
                Udpip_Dynamic = new byte[] { 0xE0 };
                Udpport_Dynamic = new byte[] { 0x05 };
                Cotrol_Data = new byte[] { data_or };
            }
            else
            {
                Udpip_Dynamic = new byte[0x01];
                Udpport_Dynamic = new byte[0x01];
                Cotrol_Data = new byte[] { (byte)data_and };
            }

            // Writes happen only in the ControllerNetworkLite and ControllerOriginalPackage modes.
            // In any other mode nothing is sent, although the read has already happened and, when
            // enabling, SendIPParams has already run.
            switch (Singleton.NormalSingleton<BRARARIO.ControllerMode.Equipment.SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode)
            {
                case BRARARIO.ControllerMode.EquipmentConnectionMode.ControllerNetworkLite:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.ControllerOriginalPackage:
                    {
                        SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3 { ScanboardAddr = 0x0200017C, DataThree = Udpip_Dynamic },
                true, null, true, 30000, false);

                        SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3 { ScanboardAddr = 0x020001EC, DataThree = Udpport_Dynamic },
                    true, null, true, 30000, false);

                        // The control byte is written last, after the two parameter registers have
                        // been sent.
                        SendScanBoardParameters.Instance.Accessor.SendData(new ThirdGenProtocolLib.PackageRequestV3 { ScanboardAddr = 0x1b000004, DataThree = Cotrol_Data },
              true, null, true, 30000, false);
                        break;
                    }
                default:
                    break;
            }

        }
    }
}
