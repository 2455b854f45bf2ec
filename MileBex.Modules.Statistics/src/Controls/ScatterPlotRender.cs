using System;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Input;
using System.Collections.Specialized;

using System.Diagnostics;

namespace MileBex.Modules.Statistics.Controls {
	/// <summary>
	/// Scatter Plot renderer for WPF
	/// </summary>
	public class ScatterPlotRender : FrameworkElement {
		private const int MAX_DATAPOINTS = 1000;

		public static readonly DependencyProperty autoUpdateProperty = DependencyProperty.Register("autoUpdate", typeof(bool), typeof(ScatterPlotRender), new PropertyMetadata(OnPropertiesChanged));

		public static readonly DependencyProperty MaxTimeSpanProperty = DependencyProperty.Register("MaxTimeSpan", typeof(int), typeof(ScatterPlotRender), new PropertyMetadata(OnPropertiesChanged));

		private Stopwatch stopwatch = new Stopwatch();

		private int graphWidth, graphHeight;
		private double scaleFactorX;
		private DateTime currentTime;
		private int topMargin, leftMargin;
		private Point mousePosition;

		private Point[] drawPoints = new Point[MAX_DATAPOINTS];
		private Brush textBrush = Brushes.Black;
		private Pen gridPen = new Pen(Brushes.LightGray, 1);
		private Pen textPen = new Pen(Brushes.Black, 1);

		/// <summary>
		/// Constructor
		/// </summary>
		public ScatterPlotRender() {
			autoUpdate = true;
		}

		/// <summary>
		/// The minimum point
		/// </summary>
		public static readonly DependencyProperty scaleMinProperty = DependencyProperty.Register("scaleMin", typeof(double), typeof(ScatterPlotRender), new PropertyMetadata(OnPropertiesChanged));

		/// <summary>
		/// The max point
		/// </summary>
		public static readonly DependencyProperty scaleMaxProperty = DependencyProperty.Register("scaleMax", typeof(double), typeof(ScatterPlotRender), new PropertyMetadata(OnPropertiesChanged));

		/// <summary>
		/// The items to draw on the screen
		/// </summary>
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(ICollectionView), typeof(ScatterPlotRender), new PropertyMetadata(DataPropertiesChanged));

		/// <summary>
		/// The function that returns the X point given the source
		/// </summary>
		public static readonly DependencyProperty XConverterProperty = DependencyProperty.Register("XConverter", typeof(IValueConverter), typeof(ScatterPlotRender), new PropertyMetadata(DataPropertiesChanged));

		/// <summary>
		/// The function that returns the Y point given the source
		/// </summary>
		public static readonly DependencyProperty YConverterProperty = DependencyProperty.Register("YConverter", typeof(IValueConverter), typeof(ScatterPlotRender), new PropertyMetadata(DataPropertiesChanged));

		/// <summary>
		/// The brush for the data points
		/// </summary>
		public static readonly DependencyProperty dpBrushProperty = DependencyProperty.Register("dpBrush", typeof(Brush), typeof(ScatterPlotRender), new PropertyMetadata(DataPropertiesChanged));

		/// <summary>
		/// The brush for the derivative points
		/// </summary>
		public static readonly DependencyProperty dlBrushProperty = DependencyProperty.Register("dlBrush", typeof(Brush), typeof(ScatterPlotRender), new PropertyMetadata(DataPropertiesChanged));

		/// <summary>
		/// Mouse move event handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ScatterPlotRender_MouseMove(object sender, MouseEventArgs e) {
			mousePosition = e.GetPosition(this);
			InvalidateVisual();
		}

		/// <summary>
		/// automatic update of the plot
		/// </summary>
		public bool autoUpdate {
			get { return (bool)GetValue(autoUpdateProperty); }
			set { SetValue(autoUpdateProperty, value); }
		}

		/// <summary>
		/// The maximum time span dependency property
		/// </summary>
		public int MaxTimeSpan {
			get { return (int)GetValue(MaxTimeSpanProperty); }
			set { SetValue(MaxTimeSpanProperty, value); }
		}

		/// <summary>
		/// The minimum scale point
		/// </summary>
		public double scaleMin {
			get { return (double)GetValue(scaleMinProperty); }
			set { SetValue(scaleMinProperty, value); }
		}

		/// <summary>
		/// The maximum scale
		/// </summary>
		public double scaleMax {
			get { return (double)GetValue(scaleMaxProperty); }
			set { SetValue(scaleMaxProperty, value); }
		}

		/// <summary>
		/// Simple properties
		/// </summary>
		/// <param name="d"></param>
		/// <param name="e"></param>
		private static void OnPropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((ScatterPlotRender)d).InvalidateVisual();
		}

		/// <summary>
		/// Function to convert between source data and X value
		/// </summary>
		public IValueConverter XConverter {
			get { return (IValueConverter)GetValue(XConverterProperty); }
			set { SetValue(XConverterProperty, value); }
		}

		/// <summary>
		/// function to convert between source and Y value
		/// </summary>
		public IValueConverter YConverter {
			get { return (IValueConverter)GetValue(YConverterProperty); }
			set { SetValue(YConverterProperty, value); }
		}

		/// <summary>
		/// The brush for data points
		/// </summary>
		public Brush dpBrush {
			get { return (Brush)GetValue(dpBrushProperty); }
			set { SetValue(dpBrushProperty, value); }
		}

		/// <summary>
		/// The brush for derivative points
		/// </summary>
		public Brush dlBrush {
			get { return (Brush)GetValue(dlBrushProperty); }
			set { SetValue(dlBrushProperty, value); }
		}

		/// <summary>
		/// The collection to plot
		/// </summary>
		public ICollectionView ItemsSource {
			get { return (ICollectionView)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		/// <summary>
		/// Data property changed, just call the other method
		/// </summary>
		/// <param name="d"></param>
		/// <param name="e"></param>
		private static void DataPropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			(d as ScatterPlotRender).DataPropertiesChanged(e);
		}

		/// <summary>
		/// Run whenever the data has changed
		/// </summary>
		/// <param name="e"></param>
		private void DataPropertiesChanged(DependencyPropertyChangedEventArgs e) {
			/*
			 * IF we got new data, make sure we're not
			 * receiving notifications from the old collection
			 */
			if(e.OldValue != null)
				if(e.Property.Name == "ItemsSource") {
					ICollectionView oldView = e.OldValue as ICollectionView;
					// Detaching the old collection stops a replaced source from invalidating this
					// element.
					oldView.CollectionChanged -= OnCollectionChanged;
				}

			/* 
			 * When we get a new collection, make sure
			 * to get change notificatioons from the new collection
			 */
			if(e.NewValue != null)
				if(e.Property.Name == "ItemsSource") {
					ICollectionView newView = e.NewValue as ICollectionView;
					newView.CollectionChanged += OnCollectionChanged;
				}

			// reset the stop watch so that we don't render too quickly
			stopwatch.Reset();
			// Restarting here means collection changes within 500 ms of a data property change
			// cause no redraw.
			stopwatch.Start();
			// Update!
			InvalidateVisual();
		}

		/// <summary>
		/// When the collection has changed (new data)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args) {
			if(autoUpdate) {
				if(Visibility == System.Windows.Visibility.Visible) {
					// we have some new data, because by default
					// this only renders once, we force the rendering here
					if(stopwatch.ElapsedMilliseconds > 500) {
						InvalidateVisual();
						stopwatch.Reset();
						stopwatch.Start();
					}
				}
			}
		}

		/// <summary>
		/// The rendering code
		/// </summary>
		/// <param name="dc"></param>
		protected override void OnRender(DrawingContext dc) {
			// Assigning a default goes through DataPropertiesChanged, which restarts the throttle
			// and queues another render.
			if(dlBrush == null) dlBrush = Brushes.Orange;
			if(dpBrush == null) dpBrush = Brushes.Blue;

			if(ItemsSource == null) return;

			Point velMid = new Point(0, 0);
			Point velMax = new Point(0, 0);
			Point velMax2 = new Point(0, 0);
			double unitTime = 0;
			int i = 0;
			FormattedText ftext = null;
			double maxTimeSpan = MaxTimeSpan;
			double startX;

			// The 40 px taken off matches leftMargin, which is kept for value labels. The 20 px at
			// the bottom holds the time labels.
			graphWidth = (int)this.RenderSize.Width - 40;
			// Pixels per millisecond, since MaxTimeSpan is compared with TotalMilliseconds.
			// Example: width 440 gives graphWidth 400, and a 10000 ms span gives 0.04.
			scaleFactorX = graphWidth / maxTimeSpan;
			graphHeight = (int)this.RenderSize.Height - 20;
			topMargin = 5;
			leftMargin = 40;

			// The newest item is assumed to be last in the view. Moving to it changes the view's
			// current position, which the loop below leaves before the first item. An empty view
			// has no current item, so only "No Data" is drawn.
			ItemsSource.MoveCurrentToLast();
			if(ItemsSource.CurrentItem == null) {
				ftext = new FormattedText("No Data", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Times New Roman"), 11, textBrush);
				ftext.TextAlignment = TextAlignment.Left;
				dc.DrawText(ftext, new Point(leftMargin + 5, 0));
				return;
			}


			// The buffer is reused across renders, so the previous render's points are cleared
			// first.
			for(i = 0; i < MAX_DATAPOINTS; i++) {
				drawPoints[i].X = 0;
				drawPoints[i].Y = 0;
			}

			dc.PushClip(new RectangleGeometry(new Rect(RenderSize)));
			currentTime = (DateTime)XConverter.Convert(ItemsSource.CurrentItem, typeof(DateTime), null, null);
			// Walks backwards from the newest item. It stops at MAX_DATAPOINTS, at the start of
			// the view, or once an item's age reaches MaxTimeSpan. The age is tested before the
			// next item is read, so the first item older than the window is still stored.
			for(i = 0; i < MAX_DATAPOINTS && unitTime < maxTimeSpan && !ItemsSource.IsCurrentBeforeFirst && ItemsSource.CurrentItem != null; i++) {
				double yvalue = (double)YConverter.Convert(ItemsSource.CurrentItem, typeof(double), null, null);
				unitTime = (currentTime - (DateTime)XConverter.Convert(ItemsSource.CurrentItem, typeof(DateTime), null, null)).TotalMilliseconds;

				// Maps scaleMin to the bottom (graphHeight + topMargin) and scaleMax to topMargin.
				// Example: range 0 to 10, height 100, value 5 gives 55. scaleMax must differ from
				// scaleMin.
				drawPoints[i].Y = graphHeight - (yvalue - scaleMin) / (scaleMax - scaleMin) * graphHeight + topMargin;
				// Age 0 lands on the right edge (graphWidth + leftMargin) and age MaxTimeSpan
				// lands on leftMargin.
				drawPoints[i].X = (MaxTimeSpan - unitTime) * scaleFactorX + leftMargin;

				ItemsSource.MoveCurrentToPrevious();
			}
			int pointCount = i;

			// Shifts the plot left when the data spans less than the window, so the oldest point
			// lands on the left margin. Example: graphWidth 400, 0.04 px/ms and oldest age 5000 ms
			// give startX 200. A full window clamps it to 0.
			startX = graphWidth - unitTime * scaleFactorX;
			if(startX < 0)
				startX = 0;

			dc.Pop();
			dc.PushClip(new RectangleGeometry(new Rect(leftMargin, topMargin - 2, graphWidth, RenderSize.Height)));

			// Tick spacing is the number of milliseconds covering about 100 px, rounded to a
			// multiple of 10000 ms, with a minimum of 10000. Example: 0.04 px/ms gives 2500, which
			// rounds to 0 and becomes 10000.
			long displayRange = (long)(100 / scaleFactorX);
			displayRange = (long)(Math.Round(displayRange / 10000.0) * 10000.0);
			if(displayRange == 0)
				displayRange = 10000;
			// Converts to DateTime ticks (10000 per ms), so the first tick time is currentTime
			// floored to a whole interval.
			long roundUnits = displayRange * 10000;
			DateTime dt = new DateTime(currentTime.Ticks / roundUnits * roundUnits);

			dt = dt.AddMilliseconds(maxTimeSpan);
			// Starts one window past the floored time and steps back over twice the window plus
			// two ticks. The clip hides ticks outside the plot.
			for(i = 0; i < maxTimeSpan / displayRange * 2 + 2; i++) {

				velMid.X = velMax.X = velMax2.X = (MaxTimeSpan - (currentTime - dt).TotalMilliseconds) * scaleFactorX + leftMargin - startX;
				velMid.Y = RenderSize.Height - 15;
				velMax.Y = RenderSize.Height - 10;

				dc.DrawLine(textPen, velMid, velMax);
				// velMax2.Y is still 0 here, so each grid line runs from the tick to the top edge.
				dc.DrawLine(gridPen, velMid, velMax2);

				// Shows minutes, seconds and milliseconds only; hours are omitted.
				ftext = new FormattedText(dt.ToString("mm:ss:fff"), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Times New Roman"), 10, textBrush);
				ftext.TextAlignment = TextAlignment.Center;
				dc.DrawText(ftext, velMax);

				dt = dt.Subtract(new TimeSpan(roundUnits));
			}
			velMax.Y = velMid.Y = (graphHeight + 10) / 2.0;
			velMax.X = leftMargin;
			velMid.X = leftMargin + graphWidth;

			dc.DrawLine(gridPen, velMax, velMid);

			drawPoints[0].X = drawPoints[0].X - startX;
			velMax = drawPoints[0];
			for(i = 1; i < pointCount; i++) {
				drawPoints[i].X = drawPoints[i].X - startX;
				velMid = drawPoints[i];
				// Each bar reaches left from its point by the gap to its newer neighbour, less 1
				// px. It runs down to the time axis. Example: neighbour at 240 and point at 230
				// give a bar from 219 to 230. The newest point gets no bar.
				velMax2.X = (velMid.X + velMid.X - velMax.X - 1);
				velMax2.Y = RenderSize.Height - 15;
				dc.DrawRectangle(dpBrush, null, new Rect(velMid, velMax2));
				velMax = velMid;

				// Stops after the first bar at or left of x = 0, since older bars would be clipped
				// anyway.
				if(drawPoints[i].X <= 0) break;
			}

			// Removes the plot clip so the axis labels can be drawn in the left margin.
			dc.Pop();
			ftext = new FormattedText(((scaleMax + scaleMin) / 2).ToString("#0.0####"), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Times New Roman"), 10, textBrush);
			ftext.TextAlignment = TextAlignment.Right;
			velMid.Y = graphHeight / 2.0 - 2;
			velMid.X = leftMargin - 3;
			dc.DrawText(ftext, velMid);

			// top value of the axis
			ftext = new FormattedText(scaleMax.ToString("#0.0####"), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Times New Roman"), 10, textBrush);
			ftext.TextAlignment = TextAlignment.Right;
			velMid.Y = 0;
			dc.DrawText(ftext, velMid);

			velMid.Y = graphHeight;
			ftext = new FormattedText(scaleMin.ToString("#0.0####"), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Times New Roman"), 10, textBrush);
			ftext.TextAlignment = TextAlignment.Right;
			dc.DrawText(ftext, velMid);


			velMid.Y = 0;
			velMid.X = leftMargin;
			velMax.X = leftMargin;
			velMax.Y = graphHeight + topMargin;
			dc.DrawLine(textPen, velMid, velMax);

			velMid.X = RenderSize.Width;
			velMid.Y = velMax.Y;
			dc.DrawLine(textPen, velMid, velMax);
		}
	}
}
