/*
 * Registers the GP send view and its presentation model with the Unity container. It then adds the
 * resolved model's View to "MainRegion", but only when customization enables
 * "GPSendModule.GPSendView". It declares dependencies on the communication and kernel modules, so
 * they are loaded first.
 */
using System.Windows;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Regions;
using Microsoft.Practices.Unity;
using MileBex.Customization;
using MileBex.Modules.GPSend.GPViewer;

namespace MileBex.Modules.GPSend
{
    [ModuleDependency("CommunicationModule")]
    [ModuleDependency("KernelModule")]
    public class GPSendModule : IModule
    {
        private readonly IUnityContainer _container;
        private readonly IRegionManager _regionManager;

        public GPSendModule(IUnityContainer container, IRegionManager regionManager)
        {
            _container = container;
            _regionManager = regionManager;
        }

        #region IModule Members
        public void Initialize()
        {
            // Must run first, because the region's view factory resolves
            // IGPSendViewPresentationModel and needs that mapping in place.
            RegisterViewsAndServices();

            ModuleCustomization customization = ModuleCustomization.Instance;
            if (customization.IsEnabled("GPSendModule.GPSendView"))
                _regionManager.RegisterViewWithRegion("MainRegion", () => _container.Resolve<IGPSendViewPresentationModel>().View);

        }
        #endregion

        protected void RegisterViewsAndServices()
        {
            // With no lifetime manager, each Resolve creates a new instance.
            _container.RegisterType<IGPSendView, GPSendView>();
            _container.RegisterType<IGPSendViewPresentationModel, GPSendViewPresentationModel>();
        }
    }
}
