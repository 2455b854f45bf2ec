using System;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Regions;
using Microsoft.Practices.Composite.Regions;
using MileBex.Modules.Kernel;
using MileBex.Modules.Communication;
using MileBex.Modules.Telegrams;
using MileBex.Modules.EEP;
using MileBex.Modules.GP;
using MileBex.Modules.RemoteCommissioning;
using MileBex.Modules.Statistics;
using MileBex.Modules.CertificationTool;
using Unity;
using Unity.Lifetime;

namespace MileBex
{
    /// <summary>
    /// The program's container and module list, kept apart from the WPF application class.
    /// </summary>
    public static class Bootstrapper
    {
        /// <summary>
        /// The program's modules; ModuleLoader initializes them in ModuleDependency order.
        /// </summary>
        public static readonly Type[] Modules =
        {
            typeof(KernelModule),
            typeof(CommunicationModule),
            typeof(TelegramsModule),
            typeof(EEPModule),
            typeof(GPModule),
            typeof(RemoteCommissioningModule),
            typeof(StatisticsModule),
            typeof(CertificationTool)
        };

        /// <summary>
        /// The container with the event aggregator and the region manager every module asks for.
        /// </summary>
        public static IUnityContainer CreateContainer()
        {
            IUnityContainer container = new UnityContainer();
            container.RegisterInstance<IUnityContainer>(container);
            container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            container.RegisterType<IRegionManager, RegionManager>(new ContainerControlledLifetimeManager());
            return container;
        }
    }
}
