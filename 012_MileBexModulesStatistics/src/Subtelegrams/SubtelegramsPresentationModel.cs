using Microsoft.Research.DynamicDataDisplay;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Controls;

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
}
