// Stand-in for DynamicDataDisplay's graphs and data sources (the library is served by no registry).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Common;
using Microsoft.Research.DynamicDataDisplay.PointMarkers.Shapes;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// A graph of the points of its data source, drawn over the whole plotter.
    /// </summary>
    public abstract class PointsGraphBase : FrameworkElement
    {
        private IPointDataSource _dataSource;

        protected PointsGraphBase()
        {
            IsHitTestVisible = false;
        }

        public IPointDataSource DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                InvalidateVisual();
            }
        }

        internal Rect GetDataBounds()
        {
            Rect bounds = Rect.Empty;
            if (_dataSource != null)
                foreach (Point point in _dataSource.GetPoints())
                    bounds.Union(point);
            return bounds;
        }

        protected List<Point> GetScreenPoints()
        {
            var plotter = Parent as ChartPlotter;
            if (plotter == null || _dataSource == null)
                return new List<Point>();
            return _dataSource.GetPoints().Select(plotter.DataToScreen).ToList();
        }
    }

    /// <summary>
    /// Joins the points with lines and names the line at the top right.
    /// </summary>
    public class LineGraph : PointsGraphBase
    {
        public Pen LinePen { get; set; }

        public PenDescription Description { get; set; }

        protected override void OnRender(DrawingContext dc)
        {
            if (LinePen == null)
                return;
            List<Point> points = GetScreenPoints();
            if (points.Count > 1)
            {
                var geometry = new StreamGeometry();
                using (StreamGeometryContext context = geometry.Open())
                {
                    context.BeginFigure(points[0], false, false);
                    context.PolyLineTo(points.Skip(1).ToList(), true, false);
                }
                dc.DrawGeometry(null, LinePen, geometry);
            }
            if (Description != null)
            {
                dc.DrawLine(LinePen, new Point(ActualWidth - 80, 10), new Point(ActualWidth - 60, 10));
                AxisGrid.DrawLabel(dc, Description.Description, new Point(ActualWidth - 55, 3), TextAlignment.Left);
            }
        }
    }

    /// <summary>
    /// Draws its marker at every point.
    /// </summary>
    public class MarkerPointsGraph : PointsGraphBase
    {
        public PointMarker Marker { get; set; }

        protected override void OnRender(DrawingContext dc)
        {
            var plotter = Parent as ChartPlotter;
            if (Marker == null || plotter == null || DataSource == null)
                return;
            // the marker takes the properties mapped from each point's item before it draws it
            foreach (Point point in DataSource.GetPoints(Marker))
                Marker.Render(dc, plotter.DataToScreen(point));
        }
    }

    /// <summary>
    /// The line and the marker graph AddLineGraph puts on the plotter for one data source.
    /// </summary>
    public class LineAndMarker<T>
    {
        public LineGraph LineGraph { get; set; }

        public T MarkerGraph { get; set; }
    }

    /// <summary>
    /// The name a line graph shows for its line.
    /// </summary>
    public class PenDescription
    {
        public PenDescription(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Common
{
    /// <summary>
    /// Gives the data points a graph draws.
    /// </summary>
    public interface IPointDataSource
    {
        /// <summary>
        /// The points; before each, the target's properties mapped from its item are set.
        /// </summary>
        IEnumerable<Point> GetPoints(DependencyObject target = null);
    }
}

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    /// <summary>
    /// Maps every item of a sequence to a point through the X and Y mappings.
    /// </summary>
    public class EnumerableDataSource<T> : IPointDataSource
    {
        private readonly IEnumerable<T> _data;
        private Func<T, double> _xMapping;
        private Func<T, double> _yMapping;
        private readonly List<KeyValuePair<DependencyProperty, Func<T, object>>> _mappings = new List<KeyValuePair<DependencyProperty, Func<T, object>>>();

        public EnumerableDataSource(IEnumerable<T> data)
        {
            _data = data;
        }

        public void SetXMapping(Func<T, double> xMapping)
        {
            _xMapping = xMapping;
        }

        public void SetYMapping(Func<T, double> yMapping)
        {
            _yMapping = yMapping;
        }

        /// <summary>
        /// Maps every item to a value of property, which GetPoints sets on its target.
        /// </summary>
        public void AddMapping(DependencyProperty property, Func<T, object> mapping)
        {
            _mappings.Add(new KeyValuePair<DependencyProperty, Func<T, object>>(property, mapping));
        }

        public IEnumerable<Point> GetPoints(DependencyObject target = null)
        {
            foreach (T item in _data)
            {
                if (target != null)
                    foreach (KeyValuePair<DependencyProperty, Func<T, object>> mapping in _mappings)
                        target.SetValue(mapping.Key, mapping.Value(item));
                yield return new Point(_xMapping(item), _yMapping(item));
            }
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.PointMarkers.Shapes
{
    /// <summary>
    /// Draws one data point at its screen position.
    /// </summary>
    public abstract class PointMarker : DependencyObject
    {
        public abstract void Render(DrawingContext dc, Point screenPoint);
    }
}

namespace Microsoft.Research.DynamicDataDisplay.PointMarkers
{
    /// <summary>
    /// A point marker drawn as a shape with Fill and an outline Pen.
    /// </summary>
    public abstract class ShapePointMarker : Shapes.PointMarker
    {
        public Brush Fill { get; set; }

        public Pen Pen { get; set; }
    }

    /// <summary>
    /// A dot 5 pixels across centred on the point.
    /// </summary>
    public class CirclePointMarker : ShapePointMarker
    {
        public override void Render(DrawingContext dc, Point screenPoint)
        {
            dc.DrawEllipse(Fill, Pen, screenPoint, 2.5, 2.5);
        }
    }
}
