// Stand-in for DynamicDataDisplay's date axis and cursor (the library is served by no registry).
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    /// <summary>
    /// Horizontal axis for times: a time is the double of its days since 1.1.0001; the labels
    /// under the plotter show the times of round values.
    /// </summary>
    public class HorizontalDateTimeAxis : FrameworkElement
    {
        public HorizontalDateTimeAxis()
        {
            VerticalAlignment = VerticalAlignment.Bottom;
            Height = 20;
            IsHitTestVisible = false;
        }

        public double ConvertToDouble(DateTime dateTime)
        {
            return (double)dateTime.Ticks / TimeSpan.TicksPerDay;
        }

        /// <summary>
        /// Values outside the DateTime range give its nearest end.
        /// </summary>
        public DateTime ConvertFromDouble(double value)
        {
            double ticks = Math.Max(DateTime.MinValue.Ticks, Math.Min(DateTime.MaxValue.Ticks, value * TimeSpan.TicksPerDay));
            return new DateTime((long)ticks);
        }

        protected override void OnRender(DrawingContext dc)
        {
            var plotter = Parent as ChartPlotter;
            if (plotter == null)
                return;
            Rect visible = plotter.Visible;
            string format = visible.Width < 1 ? "T" : "g";
            foreach (double x in AxisGrid.Ticks(visible.Left, visible.Right, AxisGrid.TickStep(visible.Width)))
            {
                double screenX = plotter.DataToScreen(new Point(x, 0)).X;
                dc.DrawLine(new Pen(Brushes.Black, 1), new Point(screenX, 0), new Point(screenX, 4));
                AxisGrid.DrawLabel(dc, ConvertFromDouble(x).ToString(format), new Point(screenX, 4), TextAlignment.Center);
            }
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Charts.Navigation
{
    /// <summary>
    /// Crosshair at the mouse over the plotter's Output, labelled with the data coordinates
    /// through XTextMapping and YTextMapping.
    /// </summary>
    public class CursorCoordinateGraph : FrameworkElement
    {
        private Point? _position;

        public CursorCoordinateGraph()
        {
            IsHitTestVisible = false;
        }

        public Func<double, string> XTextMapping { get; set; }

        public Func<double, string> YTextMapping { get; set; }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            var oldPlotter = oldParent as ChartPlotter;
            if (oldPlotter != null)
            {
                oldPlotter.MouseMove -= OnMouseMove;
                oldPlotter.MouseLeave -= OnMouseLeave;
            }
            var plotter = VisualTreeHelper.GetParent(this) as ChartPlotter;
            if (plotter != null)
            {
                plotter.MouseMove += OnMouseMove;
                plotter.MouseLeave += OnMouseLeave;
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            _position = e.GetPosition(this);
            InvalidateVisual();
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            _position = null;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            var plotter = Parent as ChartPlotter;
            if (plotter == null || _position == null || !plotter.Output.Contains(_position.Value))
                return;
            Point screen = _position.Value;
            Rect output = plotter.Output;
            Point data = plotter.ScreenToData(screen);
            var pen = new Pen(Brushes.DimGray, 1) { DashStyle = DashStyles.Dash };
            dc.DrawLine(pen, new Point(output.Left, screen.Y), new Point(output.Right, screen.Y));
            dc.DrawLine(pen, new Point(screen.X, output.Top), new Point(screen.X, output.Bottom));
            if (XTextMapping != null)
                AxisGrid.DrawLabel(dc, XTextMapping(data.X), new Point(screen.X + 3, output.Bottom - 14), TextAlignment.Left);
            if (YTextMapping != null)
                AxisGrid.DrawLabel(dc, YTextMapping(data.Y), new Point(output.Left + 3, screen.Y - 14), TextAlignment.Left);
        }
    }
}
