using Microsoft.Research.DynamicDataDisplay;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using MileBex.Modules.Kernel.Services;

namespace MileBex.Modules.Statistics.Subtelegrams
{
  /// <summary>
  /// Same view and model pairing as the statistics view, with a histogram accessor beside the
  /// chart.
  /// </summary>
  public interface ISubtelegramsView
  {
    ISubtelegramsPresentationModel Model
    {
      get;
      set;
    }

    ChartPlotter GetChart();
    HistogramChart GetHistogram();
  }

  public interface ISubtelegramsPresentationModel
  {
    ISubtelegramsView View
    {
      get;
    }
  }

  /// <summary>
  /// Draws each received telegram's sub-telegrams on the view's chart: a box per sub-telegram
  /// over its time, in the row of its number, coloured by its repeater level; redrawn whenever
  /// the kernel's telegram log changes.
  /// </summary>
  public class SubtelegramsPresentationModel : ISubtelegramsPresentationModel
  {
    /// <summary>
    /// Height of a box in rows; the rest of the row parts it from the next.
    /// </summary>
    private const double BoxHeight = 0.8;

    private readonly ObservableCollection<DolphinEvent> eventLog;
    private readonly List<SubtelegramModel> subtelegrams = new List<SubtelegramModel>();
    private readonly HorizontalDateTimeAxis timeAxis = new HorizontalDateTimeAxis();
    private readonly ChartPlotter chart;
    private readonly MarkerPointsGraph graph;

    public SubtelegramsPresentationModel(ISubtelegramsView view, ITelegramService telegramService)
    {
      View = view;
      View.Model = this;
      chart = View.GetChart();
      chart.HorizontalAxis = timeAxis;

      var dataSource = new EnumerableDataSource<SubtelegramModel>(subtelegrams);
      dataSource.SetXMapping(m => timeAxis.ConvertToDouble(m.Timestamp));
      dataSource.SetYMapping(m => m.PosY);
      dataSource.AddMapping(SubtelegramMarker.SizeXYProperty, m => BoxSize(m));
      dataSource.AddMapping(SubtelegramMarker.CountProperty, m => m.Index + 1);
      dataSource.AddMapping(SubtelegramMarker.LevelProperty, m => (int)m.RepeaterLevel);
      dataSource.AddMapping(SubtelegramMarker.TooltipProperty, m => m.Tooltip);
      var marker = new SubtelegramMarker { Fill = Brushes.LightGray, Pen = new Pen(Brushes.Black, 1) };
      graph = chart.AddLineGraph(dataSource, null, marker, null).MarkerGraph;

      eventLog = telegramService.GetEventLog();
      eventLog.CollectionChanged += EventLog_CollectionChanged;
      ShowSubtelegrams();
    }

    public ISubtelegramsView View { get; private set; }

    private void EventLog_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      ShowSubtelegrams();
    }

    private void ShowSubtelegrams()
    {
      subtelegrams.Clear();
      subtelegrams.AddRange(LogStatistics.Subtelegrams(eventLog));
      graph.InvalidateVisual();
      if (subtelegrams.Count == 0)
        return;

      chart.FitToView();
      // room above the top row for its boxes
      Rect visible = chart.Visible;
      chart.Visible = new Rect(visible.X, visible.Y, visible.Width, visible.Height + 1);
    }

    /// <summary>
    /// The box on screen: from its start to its end, BoxHeight rows high.
    /// </summary>
    private Vector BoxSize(SubtelegramModel model)
    {
      Point start = chart.DataToScreen(new Point(timeAxis.ConvertToDouble(model.Timestamp), model.PosY));
      Point end = chart.DataToScreen(new Point(timeAxis.ConvertToDouble(model.TimestampEnd), model.PosY + BoxHeight));
      return new Vector(end.X - start.X, start.Y - end.Y);
    }
  }
}
