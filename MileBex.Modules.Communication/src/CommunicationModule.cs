using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Regions;
using MileBex.Infrastructure;
using MileBex.Modules.Communication.Connections;
using Unity;

namespace MileBex.Modules.Communication
{
    /// <summary>
    /// The connections bar: lists the gateway ports and opens and closes the chosen one; shown in
    /// the shell's main toolbar.
    /// </summary>
    [ModuleDependency("KernelModule")]
    public class CommunicationModule : IModule
    {
        private readonly IUnityContainer _container;
        private readonly IRegionManager _regionManager;

        public CommunicationModule(IUnityContainer container, IRegionManager regionManager)
        {
            _container = container;
            _regionManager = regionManager;
        }

        /// <summary>
        /// The types are registered before the toolbar region asks for the view, because the
        /// region's factory resolves the presentation model when it first builds it.
        /// </summary>
        public void Initialize()
        {
            RegisterViewsAndServices();

            _regionManager.RegisterViewWithRegion(RegionNames.MainToolBarRegion, () => _container.Resolve<IConnectionsPresentationModel>().View);
        }

        protected void RegisterViewsAndServices()
        {
            // No lifetime manager is given, so each resolve returns a new instance.
            _container.RegisterType<IConnectionsView, ConnectionsView>();
            _container.RegisterType<IConnectionsPresentationModel, ConnectionsPresentationModel>();
        }
    }
}
