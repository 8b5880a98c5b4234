/*
 * Bindable image-quality parameters. Each setter stores its value and then raises PropertyChanged
 * with the property name, so views bound to this object pick up the change. Notifications are
 * raised even when the new value equals the old one. IsCheckAirspace is the exception: it stores
 * its value without raising anything, so bound views see a change only when they read it again.
 */
using GalaSoft.MvvmLight;

namespace Common.ImageQuality.CommonData
{
  public class  ModelCommonParam: ViewModelBase
    {
        #region
        /// <summary>
        /// Starts at 2, so a new instance reports GrayCoefficient 2 before anything sets it.
        /// </summary>
        private int grayCoefficient=2;

        public int GrayCoefficient
        {
            get { return grayCoefficient; }
            set {
                grayCoefficient = value;
                // The field is stored before the notification is raised, so handlers that read
                // GrayCoefficient see the new value.
                this.RaisePropertyChanged("GrayCoefficient");
            }
        }
        private int grayNumber=0;

        public int GrayNumber
        {
            get { return grayNumber; }
            set {
                grayNumber = value;
                this.RaisePropertyChanged("GrayNumber");
            }
        }
        private int phaseJitterR=0;
        public int PhaseJitterR
        {
            get { return phaseJitterR; }
            set {
                 phaseJitterR = value;
                this.RaisePropertyChanged("PhaseJitterR");
            }
        }

        /// <summary>
        /// The default phases are 0, 21 and 42 for R, G and B, which spaces them 21 apart.
        /// </summary>
        private int phaseJitterG=21;
        public int PhaseJitterG
        {
            get { return phaseJitterG; }
            set {
                phaseJitterG = value;
                this.RaisePropertyChanged("PhaseJitterG");
            }
        }
        private int phaseJitterB=42;

        public int PhaseJitterB
        {
            get { return phaseJitterB; }
            set {
                phaseJitterB = value;
                this.RaisePropertyChanged("PhaseJitterB");
            }
        }
        private bool isCheckAirspace=false;

        public bool IsCheckAirspace
        {
            get { return isCheckAirspace; }
            set {
                // No notification is raised here.
                isCheckAirspace = value;
            }
        }
        /// <summary>
        /// Defaults to true, while IsCheckAirspace defaults to false.
        /// </summary>
        private bool phaseJitter=true;

        public bool PhaseJitter
        {
            get { return phaseJitter; }
            set {
                phaseJitter = value;
                this.RaisePropertyChanged("PhaseJitter");
            }
        }


        #endregion
    }
}
