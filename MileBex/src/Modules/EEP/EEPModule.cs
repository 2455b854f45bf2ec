/*
 * A composite-application module that loads after the kernel and communication modules. It maps
 * the EEP XML service as one shared instance, along with the view and presentation model types,
 * and creates the service at startup. When customization enables EEPBrowser, that region gets a
 * view built on demand.
 */
using MileBex.Customization;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Regions;
using Unity;
using Unity.Lifetime;
using System;

namespace MileBex.Modules.EEP
{
	[ModuleDependency("KernelModule"), ModuleDependency("CommunicationModule")]
	public class EEPModule : IModule
	{
		private readonly IUnityContainer container;

		private readonly IRegionManager regionManager;

		public EEPModule(IUnityContainer container, IRegionManager regionManager)
		{
			this.container = container;
			this.regionManager = regionManager;
		}

		public void Initialize()
		{
			// Registration must come first, since the container cannot build an interface before
			// its mapping exists.
			this.RegisterViewsAndServices();
			// Made now, so it follows received telegrams and sets the nodes' profiles on teach-in.
			this.container.Resolve<Services.IEEPXMLService>();
			ModuleCustomization instance = ModuleCustomization.Instance;
			if (instance.IsEnabled("EEPBrowser"))
			{
				RegionManagerExtensions.RegisterViewWithRegion(this.regionManager, "EEPBrowser", new Func<object>(this.GetEEPView));
			}
		}

		protected void RegisterViewsAndServices()
		{
			// ContainerControlledLifetimeManager keeps one instance, so every later resolve
			// returns the object created in Initialize.
			this.container.RegisterType<Services.IEEPXMLService, Services.EEPXMLService>(new ContainerControlledLifetimeManager());
			this.container.RegisterType<EEPViewer.IEEPView, EEPViewer.EEPView>();
			this.container.RegisterType<EEPViewer.IEEPViewPresentationModel, EEPViewer.EEPViewPresentationModel>();
		}

		private object GetEEPView()
		{
			// Each call resolves a new presentation model and returns its View.
			return this.container.Resolve<EEPViewer.IEEPViewPresentationModel>().View;
		}
	}
}
