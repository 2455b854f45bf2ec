/*
 * Shows a list of timestamped values as a line chart over a date axis, a histogram of the values,
 * and labels with their range, count and average. The two-argument constructor stores the list and
 * caption, builds the XAML tree, then UpdateList computes the statistics and builds the histogram
 * view, and UpdatePlotter feeds the same list to the line chart. Step holds the histogram bin
 * width and raises PropertyChanged so a binding can edit it. One click handler re-bins the
 * histogram with the current Step. The wait cursor set during construction is cleared once the
 * window has loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;

namespace MileBex.Controls.Analysis
{
  /// <summary>
  /// Interaktionslogik für AnalysisWindow.xaml
  /// </summary>
  public partial class AnalysisWindow : Window, INotifyPropertyChanged
  {
    public Microsoft.Research.DynamicDataDisplay.ChartPlotter GetChart()
    {
      return plotter;
    }

    public int MaxTimeSpan
    {
      get { return _maxTimeSpan; }
      set { _maxTimeSpan = value; }
    }

    IValueConverter _xConverter;
    public IValueConverter XConverter
    {
      get { return _xConverter; }
      set { _xConverter = value; }
    }

    IValueConverter _yConverter;
    public IValueConverter YConverter
    {
      get { return _yConverter; }
      set { _yConverter = value; }
    }

    ICollectionView _itemsCollection;
    public ICollectionView ItemsCollection
    {
      get { return _itemsCollection; }
      set { _itemsCollection = value; }
    }

    public object XConverterParameter;
    public object YConverterParameter;


    IEnumerable _itemsSource;
    public IEnumerable ItemsSource
    {
      get { return _itemsSource; }
      set { _itemsSource = value; }
    }


    public int _maxTimeSpan = 30 * 1000;


    List<TimeValue> diagramList = new List<TimeValue>();

    Microsoft.Research.DynamicDataDisplay.LineAndMarker<Microsoft.Research.DynamicDataDisplay.MarkerPointsGraph> _dataGraph = null;
    Microsoft.Research.DynamicDataDisplay.Charts.Navigation.CursorCoordinateGraph axisCursor = null;

    /// <summary>
    ///     Initializes a new instance of the AnalysisWindow class.
    /// </summary>
    public AnalysisWindow()
    {
      InitializeComponent();
    }

    public HistogramCollectionView<TimeValue> Histogram { get; set; }

    /// <summary>
    ///     Initializes a new instance of the AnalysisWindow class.
    /// </summary>
    public AnalysisWindow(string caption, List<TimeValue> diagramList)
    {
      // The list and caption must be set before UpdateList and UpdatePlotter read them. UpdateList
      // needs the named controls that InitializeComponent creates, and it also creates Histogram,
      // which the lines after it use.
      this.diagramList = diagramList;
      this.Caption = caption;
      DataContext = this;
      InitializeComponent();
      // This overrides the cursor for the whole application until Window_Loaded resets it.
      Mouse.OverrideCursor = Cursors.Wait;
      UpdateList();
      UpdatePlotter();
      Histogram.Granularity = this.step;
      Histogram.Refresh();
      histogramChart.SetGranularity(this.step);
      histogramChart.FitToView();
    }

    double step;

    public double Step
    {
      get
      {
        return step;
      }
      set
      {
        step = value;
        // The setter raises the change so a bound editor shows the computed step. Code that writes
        // the field directly raises nothing.
        OnPropertyChanged("Step");
      }
    }

    void UpdateList()
    {
      // The extreme starting values let the first row replace all four bounds. With an empty list
      // they stay as they are and appear in the labels.
      double min = double.PositiveInfinity;
      double max = double.NegativeInfinity;
      DateTime minT = DateTime.MaxValue;
      DateTime maxT = DateTime.MinValue;
      int cnt = 0;
      double avg = 0.0;

      foreach (var row in this.diagramList)
      {
        var d = row.Value;
        var t = row.Timestamp;
        if (min > d) min = d;
        if (max < d) max = d;
        if (minT > t) minT = t;
        if (maxT < t) maxT = t;
        // Running mean, so no sum is kept: values 2 and 4 give avg 2 with cnt 1, then (2 * 1 + 4)
        // / 2 = 3.
        avg = (avg * cnt + d) / (++cnt);
      }

      // A tenth of the spread, so min -5 and max 15 give a step of 2 and min 1000 and max 1010 a
      // step of 1. The step is 0 when all values are equal and -infinity when the list is empty.
      Step = (max - min) / 10;
      Histogram = new HistogramCollectionView<TimeValue>(this.diagramList);
      Histogram.Granularity = Step;
      // The histogram bins rows by Value only, not by time.
      Histogram.SetXMapping(o => o.Value);
      histogramChart.ItemsSource = Histogram;
      labelValue.Content = string.Format("{0:0.00} ... {1:0.00}", min, max);
      labelTime.Content = string.Format("{0} ... {1}", minT, maxT);
      labelCount.Content = string.Format("{0}", cnt);
      labelAvg.Content = string.Format("{0}", avg);
    }

    public string Caption { get; set; }

    void UpdatePlotter()
    {
      var plotter = this.GetChart();
      chartHeader.Content = Caption;
      var ds = new EnumerableDataSource<TimeValue>(diagramList);

      var dateAxis = plotter.HorizontalAxis as Microsoft.Research.DynamicDataDisplay.Charts.HorizontalDateTimeAxis;
      // X values are timestamps converted through the plotter's horizontal axis, which this cast
      // expects to be a date-time axis.
      ds.SetXMapping(row => dateAxis.ConvertToDouble(row.Timestamp));
      ds.SetYMapping(row => row.Value);

      // The first call adds the graph. Later calls only swap the data source on both the line and
      // its markers, so no second graph is added. Point markers are left out above 512 rows.
      if (_dataGraph == null)
      {
        _dataGraph = plotter.AddLineGraph(ds, new Pen(Brushes.Orange, 1.0), diagramList.Count > 512 ? null : new CirclePointMarker { Fill = new SolidColorBrush(Color.FromRgb(0x00, 0x32, 0x74)) }, new Microsoft.Research.DynamicDataDisplay.PenDescription("Data"));
      }
      else
      {
        _dataGraph.LineGraph.DataSource = ds;
        _dataGraph.MarkerGraph.DataSource = ds;
      }
      // The cursor readout is added only once. It shows the date and value under the mouse in the
      // current culture.
      if (axisCursor == null)
      {
        axisCursor = new Microsoft.Research.DynamicDataDisplay.Charts.Navigation.CursorCoordinateGraph();
        axisCursor.XTextMapping = (x => dateAxis.ConvertFromDouble(x).ToString(System.Globalization.CultureInfo.CurrentCulture));
        axisCursor.YTextMapping = (y => y.ToString(System.Globalization.CultureInfo.CurrentCulture));
        plotter.Children.Add(axisCursor);
      }
      plotter.AxisGrid.DrawVerticalMinorTicks = false;
    }

    private void ToolBar_Loaded(object sender, RoutedEventArgs e)
    {
      ToolBar toolBar = sender as ToolBar;
      // Collapses the overflow part of the toolbar template, looked up by name. If the template
      // has no such part, nothing changes.
      var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
      if (overflowGrid != null)
      {
        overflowGrid.Visibility = Visibility.Collapsed;
      }
    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion


    public void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
      // Applies the current Step, possibly edited through a binding, as the bin width. Refresh
      // regroups the rows, and the chart is given the same width before fitting.
      Histogram.Granularity = this.step;
      Histogram.Refresh();
      histogramChart.SetGranularity(this.step);
      histogramChart.FitToView();
    }

    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
      // Rescales both charts to show all their data.
      this.GetChart().FitToView();
      histogramChart.FitToView();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      Mouse.OverrideCursor = null;
    }
  }
}
