using Microsoft.Research.DynamicDataDisplay;
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.Statistics.NetworkStatistics
{
  /// <summary>
  /// Paired with INetworkStatisticsPresentationModel: the view holds the model, and the model
  /// exposes the view.
  /// </summary>
  public interface INetworkStatisticsView
  {
    INetworkStatisticsPresentationModel Model
    {
      get;
      set;
    }

    ChartPlotter GetChart();
  }

  public interface INetworkStatisticsPresentationModel
  {
    INetworkStatisticsView View
    {
      get;
    }
  }
}
