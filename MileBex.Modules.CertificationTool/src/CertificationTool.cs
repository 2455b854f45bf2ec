/*
 * Sets up the certification module after its kernel and communication dependencies load. It
 * registers the view and presentation model types in the Unity container, then attaches the
 * presentation model's view to the main region.
 */
using MileBex.Modules.CertificationTool.SimpleView;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Regions;
using Unity;


namespace MileBex.Modules.CertificationTool
{
    [ModuleDependency("KernelModule")]
    [ModuleDependency("CommunicationModule")]
    public class CertificationTool : IModule
    {
        private readonly IUnityContainer _container;
        private readonly IRegionManager _regionManager;

        public CertificationTool(IUnityContainer container, IRegionManager regionManager)
        {
            _container = container;
            _regionManager = regionManager;
        }

        public void Initialize()
        {
            RegisterViewsAndServices();

            // Registration must come first, because the region calls this factory to resolve the
            // presentation model and take its View.
            _regionManager.RegisterViewWithRegion("MainRegion", () => _container.Resolve<ICertificationPresentationModel>().View);
        }

        protected void RegisterViewsAndServices()
        {
            _container.RegisterType<ICertificationView, CertificationView>();
            _container.RegisterType<ICertificationPresentationModel, CertificationPresentationModel>();
        }
    }
}
