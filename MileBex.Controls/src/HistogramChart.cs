using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using MileBex.Controls.Analysis;

namespace MileBex.Controls
{
    /// <summary>
    /// Draws the bins of its ItemsSource (a HistogramCollectionView) as bars from 0 up to each
    /// bin's count, Granularity wide, each labelled with its count by a BarPointMarker.
    /// </summary>
    public class HistogramChart : ChartPlotter
    {
        private readonly BarPointMarker _marker = new BarPointMarker { Fill = Brushes.SteelBlue, Pen = new Pen(Brushes.Black, 1) };
        private IEnumerable _itemsSource;
        private double _granularity;

        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                _itemsSource = value;
                InvalidateVisual();
            }
        }

        public void SetGranularity(double granularity)
        {
            _granularity = granularity;
            InvalidateVisual();
        }

        /// <summary>
        /// Bar width in data units; a granularity that is not a positive finite number draws
        /// bars without width.
        /// </summary>
        private double BarWidth
        {
            get { return _granularity > 0 && _granularity < double.PositiveInfinity ? _granularity : 0; }
        }

        private IEnumerable<KeyValuePair<double, int>> Bins
        {
            get { return _itemsSource as IEnumerable<KeyValuePair<double, int>> ?? Enumerable.Empty<KeyValuePair<double, int>>(); }
        }

        protected override Rect GetDataBounds()
        {
            Rect bounds = base.GetDataBounds();
            foreach (KeyValuePair<double, int> bin in Bins)
            {
                bounds.Union(new Point(bin.Key, 0));
                bounds.Union(new Point(bin.Key + BarWidth, bin.Value));
            }
            return bounds;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            foreach (KeyValuePair<double, int> bin in Bins)
            {
                Point top = DataToScreen(new Point(bin.Key, bin.Value));
                _marker.Count = bin.Value;
                _marker.SizeXY = DataToScreen(new Point(bin.Key + BarWidth, 0)) - top;
                _marker.Render(dc, top);
            }
        }
    }
}
