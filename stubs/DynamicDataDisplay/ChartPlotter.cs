// Stand-in for Microsoft Research's DynamicDataDisplay chart library (served by no registry).
// Written from its callers in this program: the plotter with its header, axis grid, date axis,
// line and marker graphs, cursor, data sources and point markers; it draws plainly with WPF.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Common;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;

[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay")]
[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay.Charts")]

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// Chart area: maps the Visible data rectangle onto Output (the area right of the value labels
    /// and above the time labels); its children draw through DataToScreen.
    /// </summary>
    public class ChartPlotter : Grid
    {
        private const double LabelWidth = 50;
        private const double LabelHeight = 20;
        private Rect _visible = new Rect(0, 0, 1, 1);
        private FrameworkElement _horizontalAxis;

        public ChartPlotter()
        {
            Background = Brushes.White;
            ClipToBounds = true;
            AxisGrid = new AxisGrid();
            Children.Add(AxisGrid);
        }

        public AxisGrid AxisGrid { get; private set; }

        /// <summary>
        /// Draws the labels under Output; without one the axis grid labels the numbers.
        /// </summary>
        public FrameworkElement HorizontalAxis
        {
            get { return _horizontalAxis; }
            set
            {
                if (_horizontalAxis != null)
                    Children.Remove(_horizontalAxis);
                _horizontalAxis = value;
                if (value != null)
                    Children.Add(value);
            }
        }

        /// <summary>
        /// The data rectangle shown, Y upwards.
        /// </summary>
        public Rect Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                InvalidateVisual();
                foreach (UIElement child in Children)
                    child.InvalidateVisual();
            }
        }

        public Rect Output
        {
            get { return new Rect(LabelWidth, 0, Math.Max(0, ActualWidth - LabelWidth), Math.Max(0, ActualHeight - LabelHeight)); }
        }

        public Point DataToScreen(Point data)
        {
            Rect output = Output;
            return new Point(output.Left + (data.X - _visible.Left) / _visible.Width * output.Width,
                output.Bottom - (data.Y - _visible.Top) / _visible.Height * output.Height);
        }

        public Point ScreenToData(Point screen)
        {
            Rect output = Output;
            return new Point(_visible.Left + (screen.X - output.Left) / output.Width * _visible.Width,
                _visible.Top + (output.Bottom - screen.Y) / output.Height * _visible.Height);
        }

        public LineAndMarker<MarkerPointsGraph> AddLineGraph(IPointDataSource dataSource, Pen linePen, ShapePointMarker marker, PenDescription description)
        {
            var graph = new LineAndMarker<MarkerPointsGraph>
            {
                LineGraph = new LineGraph { DataSource = dataSource, LinePen = linePen, Description = description },
                MarkerGraph = new MarkerPointsGraph { DataSource = dataSource, Marker = marker }
            };
            Children.Add(graph.LineGraph);
            Children.Add(graph.MarkerGraph);
            FitToView();
            return graph;
        }

        /// <summary>
        /// Shows all data with a twentieth to spare on each side; a flat extent is widened to 1.
        /// </summary>
        public void FitToView()
        {
            Rect bounds = GetDataBounds();
            if (bounds.IsEmpty)
                return;
            if (bounds.Width == 0)
                bounds = new Rect(bounds.X - 0.5, bounds.Y, 1, bounds.Height);
            if (bounds.Height == 0)
                bounds = new Rect(bounds.X, bounds.Y - 0.5, bounds.Width, 1);
            bounds.Inflate(bounds.Width / 20, bounds.Height / 20);
            Visible = bounds;
        }

        protected virtual Rect GetDataBounds()
        {
            Rect bounds = Rect.Empty;
            foreach (UIElement child in Children)
            {
                var graph = child as PointsGraphBase;
                if (graph != null)
                    bounds.Union(graph.GetDataBounds());
            }
            return bounds;
        }
    }

    /// <summary>
    /// Title shown at the top of the plotter.
    /// </summary>
    public class Header : ContentControl
    {
        public Header()
        {
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Top;
            FontWeight = FontWeights.Bold;
        }
    }

    /// <summary>
    /// Grid lines at round values, the value labels left of Output and, without a horizontal axis,
    /// the X labels under it.
    /// </summary>
    public class AxisGrid : FrameworkElement
    {
        private bool _drawVerticalMinorTicks = true;

        public AxisGrid()
        {
            IsHitTestVisible = false;
        }

        public bool DrawVerticalMinorTicks
        {
            get { return _drawVerticalMinorTicks; }
            set
            {
                _drawVerticalMinorTicks = value;
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            var plotter = Parent as ChartPlotter;
            if (plotter == null)
                return;
            Rect visible = plotter.Visible;
            Rect output = plotter.Output;
            Pen major = new Pen(Brushes.LightGray, 1);
            double step = TickStep(visible.Width);
            if (DrawVerticalMinorTicks)
                foreach (double x in Ticks(visible.Left, visible.Right, step / 5))
                    VerticalLine(dc, new Pen(Brushes.WhiteSmoke, 1), plotter.DataToScreen(new Point(x, 0)).X, output);
            foreach (double x in Ticks(visible.Left, visible.Right, step))
            {
                double screenX = plotter.DataToScreen(new Point(x, 0)).X;
                VerticalLine(dc, major, screenX, output);
                if (plotter.HorizontalAxis == null)
                    DrawLabel(dc, x.ToString("G6", CultureInfo.CurrentCulture), new Point(screenX, output.Bottom + 2), TextAlignment.Center);
            }
            foreach (double y in Ticks(visible.Top, visible.Bottom, TickStep(visible.Height)))
            {
                double screenY = plotter.DataToScreen(new Point(0, y)).Y;
                dc.DrawLine(major, new Point(output.Left, screenY), new Point(output.Right, screenY));
                DrawLabel(dc, y.ToString("G6", CultureInfo.CurrentCulture), new Point(output.Left - 3, screenY - 6), TextAlignment.Right);
            }
            dc.DrawRectangle(null, new Pen(Brushes.Gray, 1), output);
        }

        private static void VerticalLine(DrawingContext dc, Pen pen, double x, Rect output)
        {
            dc.DrawLine(pen, new Point(x, output.Top), new Point(x, output.Bottom));
        }

        internal static void DrawLabel(DrawingContext dc, string text, Point origin, TextAlignment alignment)
        {
            var formatted = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Verdana"), 10, Brushes.Black);
            formatted.TextAlignment = alignment;
            dc.DrawText(formatted, origin);
        }

        /// <summary>
        /// About a fifth of range, rounded to 1, 2 or 5 times a power of ten.
        /// </summary>
        internal static double TickStep(double range)
        {
            double raw = range / 5;
            double power = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double factor = raw / power;
            return (factor < 2 ? 1 : factor < 5 ? 2 : 5) * power;
        }

        internal static IEnumerable<double> Ticks(double from, double to, double step)
        {
            if (!(step > 0 && step < double.PositiveInfinity))
                yield break;
            double first = Math.Ceiling(from / step) * step;
            for (int i = 0; i < 100 && first + i * step <= to; i++)
                yield return first + i * step;
        }
    }
}
