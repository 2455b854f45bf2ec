using Microsoft.Practices.Composite.Modularity;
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
            _container.RegisterType<ICommunicationService, CommunicationService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IRemoteManagementService, RemoteManagementService>(new ContainerControlledLifetimeManager());
        }
    }
}
