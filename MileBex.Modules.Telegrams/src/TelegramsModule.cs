using System.Windows.Controls;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Regions;
using MileBex.Infrastructure;
using MileBex.Modules.Telegrams.Interfaces;
using MileBex.Modules.Telegrams.TelegramGateway;
using MileBex.Modules.Telegrams.TelegramLog;
using Unity;

namespace MileBex.Modules.Telegrams
{
    /// <summary>
    /// Shows the telegram log and, beside it, the telegram gateway in the shell's telegram region.
    /// </summary>
    [ModuleDependency("KernelModule")]
    [ModuleDependency("CommunicationModule")]
    public class TelegramsModule : IModule
    {
        private readonly IUnityContainer _container;
        private readonly IRegionManager _regionManager;

        public TelegramsModule(IUnityContainer container, IRegionManager regionManager)
        {
            _container = container;
            _regionManager = regionManager;
        }

        /// <summary>
        /// The views are made when the shell's region takes them, each in a tab of its own.
        /// </summary>
        public void Initialize()
        {
            RegisterViewsAndServices();

            _regionManager.RegisterViewWithRegion(RegionNames.TelegramRegion, () => new TabItem { Header = "Telegram Log", Content = _container.Resolve<ITelegramLogPresentationModel>().View });
            _regionManager.RegisterViewWithRegion(RegionNames.TelegramRegion, () => new TabItem { Header = "Telegram Gateway", Content = _container.Resolve<ITelegramGatewayPresentationModel>().View });
        }

        protected void RegisterViewsAndServices()
        {
            _container.RegisterType<ITelegramLogView, TelegramLogView>();
            _container.RegisterType<ITelegramLogPresentationModel, TelegramLogPresentationModel>();
            _container.RegisterType<ITelegramGatewayView, TelegramGatewayView>();
            _container.RegisterType<ITelegramGatewayPresentationModel, TelegramGatewayPresentationModel>();
        }
    }
}
