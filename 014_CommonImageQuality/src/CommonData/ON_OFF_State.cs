/*
 * Shared on/off switches for image processing, bound to views through property-change
 * notifications, with one object exposed through the static Instance field. Every setter raises
 * PropertyChanged after storing its value. Reset writes through Instance rather than through the
 * object it is called on, so calling it from any instance clears the shared state.
 */
using GalaSoft.MvvmLight;

namespace Common.ImageQuality.CommonData
{
    public class ON_OFF_State : ViewModelBase
    {
        private bool isXbitEN;

        public bool IsXbitEN
        {
            get => isXbitEN;
            set {
                isXbitEN = value;
                this.RaisePropertyChanged("IsXbitEN");
            }
        }
        private bool isGrayCoefficientEN;

        public bool IsGrayCoefficientEN
        {
            get => isGrayCoefficientEN;
            set {
                isGrayCoefficientEN = value;
                this.RaisePropertyChanged("IsGrayCoefficientEN");
            }
        }
        private bool bit18Switch;

        public bool Bit18Switch
        {
            get => bit18Switch;
            set {
                bit18Switch = value;
                this.RaisePropertyChanged("Bit18Switch");
            }
        }
        /// <summary>
        /// The setter accepts any int and does not check the 0 to 3 range described below.
        /// </summary>
        private int _colorIndex;

        /// <summary>
        /// 选择颜色 0表示原来全部颜色 1除去了红色 2除去绿色 3除去蓝色
        /// </summary>
        public int ColorIndex
        {
            get => _colorIndex;
            set
            {
                _colorIndex = value;
                this.RaisePropertyChanged("ColorIndex");
            }
        }
        private bool _isRGBShakeAll = false;

        public bool IsRGBShakeAll
        {
            get => _isRGBShakeAll;
            set {
                _isRGBShakeAll = value;
                this.RaisePropertyChanged("IsRGBShakeAll");
            }
        }


        /// <summary>
        /// 复位信息
        /// </summary>
        public void Reset()
        {
            // These writes go through Instance, so each one notifies the views bound to the shared
            // object, not to the caller.
            Instance.Bit18Switch = false;
            Instance.IsGrayCoefficientEN = false;
            Instance.IsXbitEN = false;
            Instance.ColorIndex = 0;
            Instance.IsRGBShakeAll = false;
        }
        /// <summary>
        /// A public mutable static field, so whatever object it currently holds is the one that
        /// Reset changes.
        /// </summary>
        public static ON_OFF_State Instance= new ON_OFF_State();
    }

}
