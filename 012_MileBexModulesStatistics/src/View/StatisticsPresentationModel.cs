using Microsoft.Research.DynamicDataDisplay;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Controls;

namespace MileBex.Modules.Statistics.View
{
  public interface IStatisticsView
  {
    IStatisticsPresentationModel Model
    {
      get;
      set;
    }

    /// <summary>
    /// StatisticsView returns null here, so callers must handle a missing chart.
    /// </summary>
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
}
