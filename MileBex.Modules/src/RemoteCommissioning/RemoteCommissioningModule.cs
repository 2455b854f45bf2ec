/*
 * Plugs the remote commissioning feature into a modular application: when Initialize is called it
 * registers this module's services and views in the Unity container, then attaches views to named
 * regions. RemanView always goes into "RemanRegion", while the commissioner view is placed in
 * "MainRegion" only if the customization switch for it is enabled.
 */
using MileBex.Customization;
using MileBex.Modules.RemoteCommissioning.RemoteCommissioner;
using MileBex.Modules.RemoteManagement.Services;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Regions;
using MileBex.Modules.RemoteManagement;
using Unity;
using Unity.Lifetime;

namespace MileBex.Modules.RemoteCommissioning
{
    [ModuleDependency("KernelModule")]
    [ModuleDependency("CommunicationModule")]
    public class RemoteCommissioningModule : IModule
    {
        private readonly IUnityContainer _container;
        private readonly IRegionManager _regionManager;
        public RemoteCommissioningModule(IUnityContainer container, IRegionManager regionManager)
        {
            _container = container;
            _regionManager = regionManager;
        }

        public void Initialize()
        {
            // Runs before the region registrations so the factories passed to them find the view
            // and presentation model types registered when they resolve them.
            RegisterViewsAndServices();

            // The remote-management log is not gated.
            _regionManager.RegisterViewWithRegion("RemanRegion", () => _container.Resolve<RemanView>());

            var customize = ModuleCustomization.Instance;
            // When this switch is off, no commissioner view is registered with any region, and the
            // presentation model is never resolved here.
            if (customize.IsEnabled("RemoteCommissioningModule.RemoteCommissioningView"))
            {
                _regionManager.RegisterViewWithRegion("MainRegion", () =>
                        _container.Resolve<IRemoteCommissionerPresentationModel>().View);
            }

        }

        /// <summary>
        /// Registers the views and services implemented in this module to the container.
        /// </summary>
        protected void RegisterViewsAndServices()
        {

            // Both services use ContainerControlledLifetimeManager, so every resolve shares one
            // instance; the view and presentation model below have no lifetime manager and get a
            // new instance per resolve.
            _container.RegisterType<Services.IRecomLogService, RecomLogService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<Services.IRecomXMLService, Services.RecomXMLService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IRemoteCommissionerView, RemoteCommissionerView>();
            _container.RegisterType<IRemoteCommissionerPresentationModel, RemoteCommissionerPresentationModel>();
        }
    }
}
