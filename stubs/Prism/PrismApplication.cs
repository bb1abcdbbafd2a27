// Stand-in for Prism (not served here): the application base that sets up Unity and navigation.
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Unity;
using Xamarin.Forms;

namespace Prism
{
    /// <summary>Lets the platform project register its own types.</summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }
}

namespace Prism.Unity
{
    /// <summary>
    /// A Xamarin.Forms application with a Unity container: its constructor registers the
    /// navigation and dialog services, lets the platform and then the app register, and calls
    /// <see cref="OnInitialized"/>.
    /// </summary>
    public abstract class PrismApplication : Application
    {
        protected PrismApplication(IPlatformInitializer initializer = null)
        {
            var container = new UnityContainer();
            var registry = new UnityContainerRegistry(container);
            container.RegisterInstance<IPageDialogService>(new PageDialogService(this));
            NavigationService = new PageNavigationService(new PageNavigator(this, container, registry.Routes), null);
            initializer?.RegisterTypes(registry);
            RegisterTypes(registry);
            OnInitialized();
        }

        /// <summary>Navigation that starts from <see cref="Application.MainPage"/>.</summary>
        protected INavigationService NavigationService { get; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}
