/*
 * Backs one DataGrid row of color gamut measurements: a color name, a luminance and x/y
 * chromaticity, each number with a text brush that starts black. Each change of Lum, Cx or Cy
 * raises property change and then hands the whole row to the RetrunResult callback, if one is set,
 * so the owner can react to edited values.
 */
using GalaSoft.MvvmLight;
using System;
using System.Windows.Media;
// ReSharper disable once CheckNamespace
namespace Common.ImageQuality.CommonData{
    /// <summary>
    /// DataGrid数据源
    /// </summary>
    public class ColorGamutGrid : ViewModelBase
    {
        private string _colorName;

        public string ColorName
        {
            get { return _colorName; }
            set
            {
                if (_colorName == value) return;
                _colorName = value;
                RaisePropertyChanged("ColorName");
            }
        }
        /// <summary>
        /// Optional callback that receives this row after Lum, Cx or Cy changes; null means no
        /// callback is made.
        /// </summary>
        public Action<ColorGamutGrid> RetrunResult = null;
        private double lum;

        public double Lum
        {
            get { return lum; }
            set
            {
                // Unlike Cx and Cy, Lum has no equality check, so assigning the same value still
                // notifies and invokes the callback.
                lum = value;
                RaisePropertyChanged("Lum");
                if (RetrunResult != null)
                {
                    // The field is already updated when the callback runs, so the handler can read
                    // the new value from the row.
                    RetrunResult(this);
                }
            }
        }
        private double cx;

        public double Cx
        {
            get { return cx; }
            set
            {
                // Exact double comparison: an unchanged value returns before any notification or
                // callback.
                if (cx == value) return;
                cx = value;
                RaisePropertyChanged("Cx");
                if (RetrunResult != null)
                {
                    RetrunResult(this);
                }
            }
        }

        private double cy;

        public double Cy
        {
            get { return cy; }
            set
            {
                if (cy == value) return;
                cy = value;
                RaisePropertyChanged("Cy");
                if (RetrunResult != null)
                {
                    RetrunResult(this);
                }
            }
        }

        public Brush CxForeColor
        {
            get { return cxForeColor; }
            set
            {
                cxForeColor = value;
                RaisePropertyChanged("CxForeColor");
            }
        }
        private Brush cxForeColor = Brushes.Black;

        public Brush CyForeColor
        {
            get { return cyForeColor; }
            set
            {
                cyForeColor = value;
                RaisePropertyChanged("CyForeColor");
            }
        }
        private Brush cyForeColor = Brushes.Black;

        public Brush LumForeColor
        {
            get { return lumForeColor; }
            set
            {
                lumForeColor = value;
                RaisePropertyChanged("LumForeColor");
            }
        }
        private Brush lumForeColor = Brushes.Black;
    }
}
