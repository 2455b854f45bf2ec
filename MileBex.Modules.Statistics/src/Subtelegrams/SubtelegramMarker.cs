/*
 * Draws one chart point as a filled box whose bottom-left corner sits on the data point, with
 * Count printed inside the box and the Tooltip text just below it. The box colour comes from
 * Level, and the box size comes from SizeXY in screen units. All four values are dependency
 * properties, so each marker can be set or bound on its own, and Render reads their current values
 * each time it draws.
 */
using System.Windows;  
using System.Windows.Media; 
using Microsoft.Research.DynamicDataDisplay.PointMarkers;
using System;
using Microsoft.Research.DynamicDataDisplay;



namespace MileBex.Modules.Statistics.Subtelegrams
{
    /// <summary>
    /// Subtelegram Marker
    /// </summary>
    public class SubtelegramMarker : ShapePointMarker
    {
        /// <summary>
        /// SizeXY DependencyProperty
        /// </summary>
        public static readonly DependencyProperty SizeXYProperty =
            DependencyProperty.Register("SizeXY", typeof(Vector), typeof(SubtelegramMarker),
            new FrameworkPropertyMetadata(new Vector(1, 1)));

        /// <summary>
        /// Count DependencyProperty
        /// </summary>
        public static readonly DependencyProperty CountProperty =
          DependencyProperty.Register("Count", typeof(int), typeof(SubtelegramMarker),
          new FrameworkPropertyMetadata(1));

        /// <summary>
        /// Level DependencyProperty
        /// </summary>
        public static readonly DependencyProperty LevelProperty =
          DependencyProperty.Register("Level", typeof(int), typeof(SubtelegramMarker),
          new FrameworkPropertyMetadata(1));

        /// <summary>
        /// Tooltip DependencyProperty
        /// </summary>
        public static readonly DependencyProperty TooltipProperty =
          DependencyProperty.Register("Tooltip", typeof(string), typeof(SubtelegramMarker),
          new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// SizeXY
        /// </summary>
        public Vector SizeXY
        {
            // With the default SizeXY of (1, 1), Render raises the height to its minimum and draws
            // a 1 by 2 box.
            get { return (Vector)GetValue(SizeXYProperty); }
            set { SetValue(SizeXYProperty, value); }
        }

        /// <summary>
        /// Count
        /// </summary>
        public int Count
        {
            get { return (int)GetValue(CountProperty); }
            set { SetValue(CountProperty, value); }
        }

        /// <summary>
        /// Level
        /// </summary>
        public int Level
        {
            get { return (int)GetValue(LevelProperty); }
            set { SetValue(LevelProperty, value); }
        }

        /// <summary>
        /// Tooltip
        /// </summary>
        public string Tooltip
        {
            get { return (string)GetValue(TooltipProperty); }
            set { SetValue(TooltipProperty, value); }
        }

        /// <summary>
        /// Draw
        /// </summary>
        /// <param name="dc"></param>
        /// <param name="screenPoint"></param>
        public override void Render(System.Windows.Media.DrawingContext dc, Point screenPoint)
        {  
            // The height is never below 2. A negative width is mirrored to positive, so the box
            // always extends right from the point; for example, (-40, 1) gives a box 40 wide and 2
            // high.
            double sizeY = Math.Max(SizeXY.Y, 2); 
            double sizeX = (SizeXY.X < 0) ? -SizeXY.X : SizeXY.X;

            // take brush from Marker
            Brush brush = this.Fill;
            // Only levels 0, 1 and 2 choose a fixed colour. Any other level keeps the marker's own
            // Fill.
            switch (Level)
            {
                case 0:
                    brush = Brushes.LightGreen;
                    break;
                case 1:
                    brush = Brushes.Orange;
                    break;
                case 2:
                    brush = Brushes.Red;
                    break;
            }

            // paint rectangle
            dc.DrawRectangle(brush, Pen, new Rect(screenPoint.X, screenPoint.Y - sizeY, sizeX, sizeY));

            // draw number
            Point tooltipPoint = screenPoint;
            // The count's font size is the smaller side of the box, capped at 30. For example, a
            // box 40 wide and 100 high gives 40, which is capped to 30.
            double size = ((sizeX < sizeY) ? sizeX : sizeY);
                if (size > 30)
                    size = 30;
            screenPoint.X += size / 8;
            // This puts the text's top edge (sizeY - size) / 2 below the box top, which centres
            // the text vertically. With sizeY 100 and size 30, Y moves up by 65, leaving 35 above
            // the text and 35 below it. The earlier X shift of 30/8 = 3.75 adds a small left
            // inset.
            screenPoint.Y -= (sizeY - (sizeY - size) / 2);

            dc.DrawText(new FormattedText(Count.ToString(), System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface("Arial"), size, Brushes.Black), screenPoint);

            // draw Tooltip
            size = size / 2;
            // tooltipPoint still holds the original bottom-left point because Point is a value type.
            // The tooltip goes just below the box at half the count's font size.
            tooltipPoint.X += size / 8;
            // With a count font of 30, the tooltip font is 15, and the text starts 1.875 right of
            // the point and 1.5 below it.
            tooltipPoint.Y += size / 10 ;

            dc.DrawText(new FormattedText(Tooltip, System.Globalization.CultureInfo.CurrentCulture,
                            System.Windows.FlowDirection.LeftToRight, new Typeface("Arial"), size, Brushes.Black),
                        tooltipPoint);

        }
    }
}
