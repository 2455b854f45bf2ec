/*
 * Draws a chart point marker as a bar whose top-left corner sits at the plotted point, sized from
 * SizeXY, with Count printed as a label above it. Render reads both dependency properties on each
 * call, so changes show on the next render.
 */
using Microsoft.Research.DynamicDataDisplay.PointMarkers;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace MileBex.Controls.Analysis
{
    public class BarPointMarker : ShapePointMarker
    {
        public static readonly DependencyProperty SizeXYProperty =
          DependencyProperty.Register("SizeXY", typeof(Vector), typeof(BarPointMarker), new FrameworkPropertyMetadata(new Vector(1, 1)));

        public Vector SizeXY
        {
            get { return (Vector)GetValue(SizeXYProperty); }
            set { SetValue(SizeXYProperty, value); }
        }

        public static readonly DependencyProperty CountProperty =
            DependencyProperty.Register("Count", typeof(int), typeof(BarPointMarker), new FrameworkPropertyMetadata(1));

        public int Count
        {
            get { return (int)GetValue(CountProperty); }
            set { SetValue(CountProperty, value); }
        }

        public override void Render(DrawingContext dc, Point screenPoint)
        {
            // Height never drops below 2; a SizeXY.Y of 0.5 or -3 gives 2, while 7 stays 7.
            double height = 2;
            if (SizeXY.Y >= 2)
            {
                height = SizeXY.Y;
            }
            
            // Width is the absolute value of SizeXY.X, so -4 gives 4.
            double width = SizeXY.X >= 0 ? SizeXY.X : -SizeXY.X;

            dc.DrawRectangle(Fill, Pen, new Rect(screenPoint.X, screenPoint.Y, width, height));

            // Place the label a third of the way across the bar and 15 units above its top;
            // screenPoint is a local copy of the struct, so the caller's point is unchanged.
            screenPoint.X += width / 3;
            screenPoint.Y -= 15;

            dc.DrawText(new FormattedText(Count.ToString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Verdana"), 10, Brushes.Black), screenPoint);
        }

    }
}
