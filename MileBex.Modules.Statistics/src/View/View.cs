/*
 * Holds the code-behind of the statistics view and two converters that turn a Telegram into chart
 * values. The view keeps its presentation model as its DataContext, so markup bindings resolve
 * against that model, and it gives the model its ChannelHistogram element. TestXConvert yields a
 * telegram's Timestamp and TestYConvert yields its dBm as a double. Both converters work one way
 * only, and ConvertBack always returns null.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;
using System.Globalization;
using MileBex.Modules.Kernel.Services;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Controls;
using MileBex.Modules.Kernel;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Common;
using Microsoft.Research.DynamicDataDisplay.PointMarkers.Shapes;
using MileBex.Infrastructure;

namespace MileBex.Modules.Statistics.View
{
  /// <summary>
  /// Interaction logic for View.xaml
  /// </summary>
  public partial class StatisticsView : UserControl, IStatisticsView
  {
    public StatisticsView()
    {
      InitializeComponent();
    }

    public IStatisticsPresentationModel Model
    {
      // The cast uses as, so this gives null whenever the DataContext holds anything that is not
      // an IStatisticsPresentationModel.
      get { return DataContext as IStatisticsPresentationModel; }
      set { DataContext = value; }
    }

    public ChartPlotter GetChart()
    {
      return null;
    }

    public HistogramChart GetHistogram()
    {
      return ChannelHistogram;
    }

    /// <summary>
    /// Hides the toolbar's overflow part, which is looked up by the template name OverflowGrid. A
    /// template without that part is left as it is.
    /// </summary>
    private void ToolBar_Loaded(object sender, RoutedEventArgs e)
    {
      ToolBar toolBar = sender as ToolBar;
      FrameworkElement overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
      if (overflowGrid != null)
      {
        overflowGrid.Visibility = Visibility.Collapsed;
      }
    }
  }

  public class TestXConvert : IValueConverter
  {
    public TestXConvert() { }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Any value that is not a Telegram gives null.
      if (value is Telegram)
        return ((Telegram)value).Timestamp;

      return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return null;
    }
  }

  public class TestYConvert : IValueConverter
  {
    public TestYConvert() { }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // dBm is cast to double before boxing, so the result is always a boxed double, whatever
      // numeric type dBm has.
      if (value is Telegram)
        return (double)((Telegram)value).dBm;

      return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return null;
    }
  }

}
