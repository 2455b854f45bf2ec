/*
 * Registers the GP viewer's XML service, view and presentation model with the Unity container when
 * the module initializes. If the GPModule.GPView customization key is enabled, it also adds the
 * view to MainRegion. The module depends on KernelModule and CommunicationModule.
 */
using MileBex.Customization;
using MileBex.Modules.GP.GPViewer;
using MileBex.Modules.GP.Services;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Regions;
using Unity;
using Unity.Lifetime;

namespace MileBex.Modules.GP
{
    [ModuleDependency("KernelModule")]
    [ModuleDependency("CommunicationModule")]
    public class GPModule : IModule
    {
        private readonly IUnityContainer _container;
        private readonly IRegionManager _regionManager;


        public GPModule(IUnityContainer container, IRegionManager regionManager)
        {
            _container = container;
            _regionManager = regionManager;
        }


        public void Initialize()
        {
            // Types are registered before the customization check, so they can be resolved whether
            // or not the view is placed in the region.
            RegisterViewsAndServices();

            var cmod = ModuleCustomization.Instance;

            if (cmod.IsEnabled("GPModule.GPView"))
                _regionManager.RegisterViewWithRegion("MainRegion", () => _container.Resolve<IGPViewPresentationModel>().View);
        }

        protected void RegisterViewsAndServices()
        {
            // The container-controlled lifetime gives one shared IGPXMLService per container,
            // while the view and the model get a new instance on each resolve.
            _container.RegisterType<IGPXMLService, GPXMLService>(new ContainerControlledLifetimeManager());

            _container.RegisterType<IGPView, GPView>();
            _container.RegisterType<IGPViewPresentationModel, GPViewPresentationModel>();
        }
    }
}
