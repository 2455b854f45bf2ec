/*
 * Feeds a view the received telegrams' dBm over time as a bindable collection view and rebuilds it
 * on every change to the kernel's telegram log. The constructor links view and model both ways,
 * subscribes to the log that the telegram service returns, then builds the first collection. Each
 * later change swaps in a fresh ListCollectionView and raises PropertyChanged.
 */
using Microsoft.Research.DynamicDataDisplay;
using MileBex.Modules.Kernel.Protocol;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Data;
using MileBex.Infrastructure.ViewModel;
using MileBex.Modules.Kernel.Services;

namespace MileBex.Modules.Statistics.NetworkStatistics
{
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

  /// <summary>
  /// Gives the view the received telegrams' dBm over time (Values, TimeValues for its
  /// converters), renewed whenever the kernel's telegram log changes.
  /// </summary>
  public class NetworkStatisticsPresentationModel : BaseViewModel, INetworkStatisticsPresentationModel
  {
    private readonly ObservableCollection<DolphinEvent> eventLog;
    private ICollectionView values;

    public NetworkStatisticsPresentationModel(INetworkStatisticsView view, ITelegramService telegramService)
    {
      View = view;
      // Hands this model back to the view, so the view can reach it before the constructor ends.
      View.Model = this;
      eventLog = telegramService.GetEventLog();
      // The subscription is made before the first build, so a change that arrives during
      // construction is still handled.
      eventLog.CollectionChanged += EventLog_CollectionChanged;
      Values = new ListCollectionView(LogStatistics.DbmOverTime(eventLog));
    }

    public INetworkStatisticsView View { get; private set; }

    public ICollectionView Values
    {
      get { return values; }
      private set
      {
        values = value;
        // Bindings must be told because the whole instance is replaced, not edited in place.
        OnPropertyChanged("Values");
      }
    }

    /// <summary>
    /// Any change to the log, whether an add, a remove or a reset, rebuilds the full series from
    /// the whole log.
    /// </summary>
    private void EventLog_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      Values = new ListCollectionView(LogStatistics.DbmOverTime(eventLog));
    }
  }
}
