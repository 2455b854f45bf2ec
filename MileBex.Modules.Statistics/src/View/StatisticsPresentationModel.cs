/*
 * Keeps the view's histogram chart showing how the dBm values of the kernel's telegram log are
 * spread. The constructor wires view and model to each other, subscribes to the shared log and
 * draws once. After that, every change to the log redraws the chart through ShowHistogram.
 */
using Microsoft.Research.DynamicDataDisplay;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Controls;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using MileBex.Controls.Analysis;
using MileBex.Modules.Kernel.Services;

namespace MileBex.Modules.Statistics.View
{
  public interface IStatisticsView
  {
    IStatisticsPresentationModel Model
    {
      get;
      set;
    }

    ChartPlotter GetChart();
    HistogramChart GetHistogram();
  }

  public interface IStatisticsPresentationModel
  {
    IStatisticsView View
    {
      get;
    }
  }

  /// <summary>
  /// Shows the histogram of the received telegrams' dBm in the view's ChannelHistogram and
  /// redraws it whenever the kernel's telegram log changes.
  /// </summary>
  public class StatisticsPresentationModel : IStatisticsPresentationModel
  {
    private readonly ObservableCollection<DolphinEvent> eventLog;

    public StatisticsPresentationModel(IStatisticsView view, ITelegramService telegramService)
    {
      View = view;
      View.Model = this;
      eventLog = telegramService.GetEventLog();
      eventLog.CollectionChanged += EventLog_CollectionChanged;
      ShowHistogram();
    }

    public IStatisticsView View { get; private set; }

    private void EventLog_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      ShowHistogram();
    }

    /// <summary>
    /// Each call builds a new histogram from the whole log. It sets the chart's granularity from
    /// that histogram before making it the ItemsSource, then fits the chart's visible range to the
    /// new data.
    /// </summary>
    private void ShowHistogram()
    {
      HistogramCollectionView<Telegram> histogram = LogStatistics.DbmHistogram(eventLog);
      HistogramChart chart = View.GetHistogram();
      chart.SetGranularity(histogram.Granularity);
      chart.ItemsSource = histogram;
      chart.FitToView();
    }
  }
}
