// Stand-in for the InteractiveDataDisplay.WPF chart (not served): a plain line chart. Chart holds
// the plot's width and height in data units; each LineGraph inside draws its points as a
// polyline scaled from that plot area to its own size (y upwards).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace InteractiveDataDisplay.WPF
{
    public class Chart : ContentControl
    {
        public static readonly DependencyProperty PlotWidthProperty = DependencyProperty.RegisterAttached(nameof(PlotWidth), typeof(double), typeof(Chart),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty PlotHeightProperty = DependencyProperty.RegisterAttached(nameof(PlotHeight), typeof(double), typeof(Chart),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Nothing in this stub reads IsAutoFitEnabled, so points are always scaled by PlotWidth
        /// and PlotHeight from zero; the library's chart fits its plot area to the data when
        /// auto-fit is on.
        /// </summary>
        public static readonly DependencyProperty IsAutoFitEnabledProperty = DependencyProperty.Register(nameof(IsAutoFitEnabled), typeof(bool), typeof(Chart));

        public double PlotWidth
        {
            get { return (double)GetValue(PlotWidthProperty); }
            set { SetValue(PlotWidthProperty, value); }
        }

        public double PlotHeight
        {
            get { return (double)GetValue(PlotHeightProperty); }
            set { SetValue(PlotHeightProperty, value); }
        }

        public bool IsAutoFitEnabled
        {
            get { return (bool)GetValue(IsAutoFitEnabledProperty); }
            set { SetValue(IsAutoFitEnabledProperty, value); }
        }
    }

    public class LineGraph : Shape
    {
        List<Point> points = new List<Point>();

        public void Plot(IEnumerable x, IEnumerable y)
        {
            var xs = x.Cast<object>().Select(System.Convert.ToDouble);
            var ys = y.Cast<object>().Select(System.Convert.ToDouble);
            points = xs.Zip(ys, (a, b) => new Point(a, b)).ToList();
            InvalidateVisual();
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                var geometry = new StreamGeometry();
                if (points.Count < 2)
                    return geometry;
                double width = (double)GetValue(Chart.PlotWidthProperty), height = (double)GetValue(Chart.PlotHeightProperty);
                double sx = width > 0 ? ActualWidth / width : 1, sy = height > 0 ? ActualHeight / height : 1;
                using (var context = geometry.Open())
                {
                    context.BeginFigure(new Point(points[0].X * sx, ActualHeight - points[0].Y * sy), false, false);
                    context.PolyLineTo(points.Skip(1).Select(p => new Point(p.X * sx, ActualHeight - p.Y * sy)).ToList(), true, false);
                }
                return geometry;
            }
        }
    }
}
