/*
 * Registers the statistics views and their presentation models in the Unity container, then adds a
 * view to the CustomTop region for each customization flag that is enabled. Initialize calls the
 * registrations before reading the flags, because each region lambda resolves its presentation
 * model through the container and needs those type mappings in place. The ModuleCustomization
 * singleton decides which of the three views appear.
 */
using System.Windows;
using Microsoft.Practices.Composite.Logging;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Regions;
using Unity;
using MileBex.Modules.Kernel;
using MileBex.Customization;
using MileBex.Modules.Statistics.View;
using MileBex.Modules.Statistics.Subtelegrams;
using MileBex.Modules.Statistics.NetworkStatistics;

namespace MileBex.Modules.Statistics
{
    /// <summary>
    /// The module loader must initialize the module named "KernelModule" before this one.
    /// </summary>
    [ModuleDependency("KernelModule")]
    public class StatisticsModule : IModule
    {
        private readonly IUnityContainer _container;
        private readonly IRegionManager _regionManager;

        public StatisticsModule(IUnityContainer container, IRegionManager regionManager)
        {
            _container = container;
            _regionManager = regionManager;
        }

        public void Initialize()
        {
            RegisterViewsAndServices();
            ModuleCustomization state = ModuleCustomization.Instance;

            // The three flags are independent. If all of them are enabled, the CustomTop region
            // receives three views, added in this order: the extended statistics, the simple
            // network statistics and the subtelegrams.
            if (state.IsEnabled("StatisticsEx"))
                _regionManager.RegisterViewWithRegion(RegionNames.CustomTop, () => _container.Resolve<IStatisticsPresentationModel>().View);

            if (state.IsEnabled("StatisticsSimple"))
                _regionManager.RegisterViewWithRegion(RegionNames.CustomTop, () => _container.Resolve<INetworkStatisticsPresentationModel>().View);

            if (state.IsEnabled("Subtelegrams"))
                _regionManager.RegisterViewWithRegion(RegionNames.CustomTop, () => _container.Resolve<ISubtelegramsPresentationModel>().View);
        }

        protected void RegisterViewsAndServices()
        {
            // None of these calls passes a lifetime manager, so Unity's default transient lifetime
            // applies and every Resolve builds a new view and presentation model.
            _container.RegisterType<IStatisticsView, StatisticsView>();
            _container.RegisterType<IStatisticsPresentationModel, StatisticsPresentationModel>();

            _container.RegisterType<INetworkStatisticsView, NetworkStatisticsView>();
            _container.RegisterType<INetworkStatisticsPresentationModel, NetworkStatisticsPresentationModel>();

            _container.RegisterType<ISubtelegramsView, SubtelegramsView>();
            _container.RegisterType<ISubtelegramsPresentationModel, SubtelegramsPresentationModel>();
        }
    }
}
