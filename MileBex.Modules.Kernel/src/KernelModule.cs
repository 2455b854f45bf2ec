using Microsoft.Practices.Composite.Modularity;
using MileBex.Modules.Kernel.Operations;
using Microsoft.Practices.Composite.Regions;
using MileBex.Modules.Kernel.Network;
using MileBex.Modules.Kernel.Services;
using Unity;
using Unity.Lifetime;

namespace MileBex.Modules.Kernel
{
    /// <summary>
    /// The program's core: registers the kernel's services; every other module depends on it.
    /// </summary>
    public class KernelModule : IModule
    {
        private readonly IUnityContainer _container;

        public KernelModule(IUnityContainer container)
        {
            _container = container;
        }

        public void Initialize()
        {
            // ContainerControlledLifetimeManager keeps one instance per container, so every module
            // shares the same event log, node list and selection.
            _container.RegisterType<ICommunicationService, CommunicationService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IRemoteManagementService, RemoteManagementService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ITelegramService, TelegramService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<INetworkNodesService, NetworkNodesService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISelectedNodeService, SelectedNodeService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IRenleZoService, RenleZoService>(new ContainerControlledLifetimeManager());
            // Made now, so they follow the kernel's events before any other module's subscriber.
            _container.Resolve<ITelegramService>();
            _container.Resolve<INetworkNodesService>();
            // The node list view is resolved from the container only when the region first shows
            // it.
            _container.Resolve<IRegionManager>().RegisterViewWithRegion("NodeListRegion", () => _container.Resolve<NodeListView>());
            // This is set after the registrations so that operations can resolve the services
            // above.
            Operation.Container = _container;
        }
    }
}
