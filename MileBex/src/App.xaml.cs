using System.Windows;
using Unity;
using Unity.Lifetime;

namespace MileBex
{
    /// <summary>
    /// The start: builds the container, shows the shell and initializes the modules.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            IUnityContainer container = Bootstrapper.CreateContainer();
            container.RegisterType<IShellView, Shell>(new ContainerControlledLifetimeManager());

            ShellPresenter presenter = container.Resolve<ShellPresenter>();
            presenter.View.ShowView();

            ModuleLoader.InitializeModules(container, Bootstrapper.Modules);
        }
    }
}
