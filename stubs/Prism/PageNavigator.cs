// Stand-in for Prism (not served here): builds pages for routes, places them and tells their view models.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Unity;
using Unity.Resolution;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>The <see cref="INavigationService"/> of one page (null: the application's).</summary>
    internal sealed class PageNavigationService : INavigationService
    {
        private readonly PageNavigator _navigator;
        private readonly Page _page;

        internal PageNavigationService(PageNavigator navigator, Page page) => (_navigator, _page) = (navigator, page);

        public Task NavigateAsync(string name) => NavigateAsync(name, null);

        public Task NavigateAsync(string name, INavigationParameters parameters) =>
            Run(name, () => _navigator.NavigateAsync(_page, name, parameters ?? new NavigationParameters()));

        public Task NavigateAsync(Uri uri) =>
            NavigateAsync(uri.IsAbsoluteUri ? "/" + Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/') : uri.OriginalString);

        public Task GoBackAsync() => Run("back", () => _navigator.GoBackAsync(_page, false));

        public Task GoBackToRootAsync() => Run("back to root", () => _navigator.GoBackAsync(_page, true));

        public string GetNavigationUriPath() => _navigator.GetNavigationUriPath();

        /// <summary>Like Prism, a failed navigation does not throw to the caller; it is reported on standard error.</summary>
        private static async Task Run(string what, Func<Task> navigation)
        {
            try
            {
                await navigation();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"Prism stand-in: navigation '{what}' failed: {e}");
            }
        }
    }

    /// <summary>The navigation shared by all the services of one application.</summary>
    internal sealed class PageNavigator
    {
        private readonly Application _application;
        private readonly IUnityContainer _container;
        private readonly IDictionary<string, Type> _routes;
        private readonly ConditionalWeakTable<Page, object> _viewModels = new ConditionalWeakTable<Page, object>();

        internal PageNavigator(Application application, IUnityContainer container, IDictionary<string, Type> routes) =>
            (_application, _container, _routes) = (application, container, routes);

        internal async Task NavigateAsync(Page owner, string route, INavigationParameters parameters)
        {
            // Segments are split on '/' only and each is looked up as a route name. A segment with
            // a query such as "HomeView?id=1" therefore fails here, whereas Prism reads it as a
            // page name with parameters.
            var names = route.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var from = owner ?? _application.MainPage;
            var created = new List<Page>();
            if (route.StartsWith("/") || from == null || from is FlyoutPage)
            {
                // A new MainPage, or a new Detail of the owner's MasterDetailPage.
                var flyout = route.StartsWith("/") ? null : from as FlyoutPage;
                var page = await BuildAsync(names, created);
                var old = flyout == null ? _application.MainPage : flyout.Detail;
                await ChangeAsync(created, parameters, old, old, flyout, () =>
                {
                    if (flyout == null)
                        _application.MainPage = page;
                    else
                        flyout.Detail = page;
                    return Task.CompletedTask;
                });
            }
            else if ((from as NavigationPage ?? from.Parent as NavigationPage) is NavigationPage stack)
            {
                foreach (var name in names)
                    Create(PageType(name), created);
                await ChangeAsync(created, parameters, stack.CurrentPage, null, null, async () =>
                {
                    foreach (var page in created)
                        await stack.PushAsync(page, false);
                });
            }
            else
            {
                throw new NotSupportedException($"No NavigationPage or MasterDetailPage to navigate from {from.GetType().Name}.");
            }
        }

        /// <summary>Pops the top page (or all but the root) of the owner's NavigationPage; its Popped events tell the view models.</summary>
        internal async Task GoBackAsync(Page owner, bool toRoot)
        {
            var stack = StackOf(owner ?? _application.MainPage);
            if (stack?.StackDepth > 1)
                await (toRoot ? stack.PopToRootAsync(false) : stack.PopAsync(false));
        }

        internal string GetNavigationUriPath()
        {
            var names = new List<string>();
            for (var page = _application.MainPage; page != null; page = (page as FlyoutPage)?.Detail)
            {
                names.Add(page.GetType().Name);
                if (page is NavigationPage stack)
                    names.AddRange(stack.Navigation.NavigationStack.Select(p => p.GetType().Name));
            }
            return "/" + string.Join("/", names);
        }

        /// <summary>The page shown inside <paramref name="page"/>, or null.</summary>
        internal static Page ShownChild(Page page, bool menuWhenPresented) =>
            page is FlyoutPage flyout ? (menuWhenPresented && flyout.IsPresented ? flyout.Flyout : flyout.Detail)
            : (page as NavigationPage)?.CurrentPage;

        /// <summary>A NavigationPage gets the next page as its root and the rest pushed; a MasterDetailPage the rest as Detail.</summary>
        private async Task<Page> BuildAsync(IList<string> names, List<Page> created)
        {
            var type = PageType(names[0]);
            if (names.Count > 1 && typeof(NavigationPage).IsAssignableFrom(type))
            {
                var index = created.Count;
                var root = Create(PageType(names[1]), created);
                var stack = (NavigationPage)Create(type, created, root);
                created.Remove(stack);
                created.Insert(index, stack);
                foreach (var name in names.Skip(2))
                    await stack.PushAsync(Create(PageType(name), created), false);
                return stack;
            }
            var page = Create(type, created);
            if (names.Count > 1)
            {
                if (!(page is FlyoutPage flyout))
                    throw new NotSupportedException($"'{names[1]}' cannot follow '{names[0]}'.");
                flyout.Detail = await BuildAsync(names.Skip(1).ToList(), created);
            }
            return page;
        }

        /// <summary>Makes a page with its view model, and watches a NavigationPage's own pops.</summary>
        private Page Create(Type type, List<Page> created, params object[] arguments)
        {
            var page = (Page)Activator.CreateInstance(type, arguments);
            var viewModelType = ViewModelTypeOf(type);
            if (viewModelType != null)
            {
                var viewModel = _container.Resolve(viewModelType,
                    new DependencyOverride<INavigationService>(new PageNavigationService(this, page)));
                _viewModels.Add(page, viewModel);
                page.BindingContext = viewModel;
            }
            if (page is NavigationPage stack)
            {
                stack.Popped += OnPopped;
                stack.PoppedToRoot += OnPoppedToRoot;
            }
            created.Add(page);
            return page;
        }

        /// <summary>NavigatingTo (new pages), the change, NavigatedFrom (pages shown before), Destroy (removed tree), NavigatedTo.</summary>
        private async Task ChangeAsync(List<Page> created, INavigationParameters parameters, Page covered,
            Page removed, FlyoutPage target, Func<Task> change)
        {
            // Only the last page built gets the caller's parameters, and every other new page gets
            // an empty set. In Prism, each page of a deep link receives the parameters.
            INavigationParameters For(Page page) => page == created.Last() ? parameters : new NavigationParameters();
            foreach (var page in created)
                Tell<INavigatingAware>(page, a => a.OnNavigatingTo(For(page)));
            var leaving = new List<Page>();
            for (var page = covered; page != null; page = ShownChild(page, false))
                leaving.Add(page);
            await change();
            // Pages being left get an empty parameter set here. Prism passes them the navigation's
            // parameters.
            foreach (var page in leaving)
                Tell<INavigatedAware>(page, a => a.OnNavigatedFrom(new NavigationParameters()));
            Destroy(removed);
            foreach (var page in created)
                Tell<INavigatedAware>(page, a => a.OnNavigatedTo(For(page)));
            foreach (var flyout in created.OfType<FlyoutPage>().Append(target))
            {
                if (flyout is IMasterDetailPageOptions options && flyout.IsPresented != options.IsPresentedAfterNavigation)
                    flyout.IsPresented = options.IsPresentedAfterNavigation;
            }
        }

        /// <summary>Hears every pop of a NavigationPage made here, the platform's back button included.</summary>
        private void OnPopped(object sender, NavigationEventArgs e)
        {
            Tell<INavigatedAware>(e.Page, a => a.OnNavigatedFrom(new NavigationParameters()));
            Destroy(e.Page);
            Tell<INavigatedAware>(((NavigationPage)sender).CurrentPage, a => a.OnNavigatedTo(new NavigationParameters()));
        }

        private void OnPoppedToRoot(object sender, NavigationEventArgs e)
        {
            var popped = ((PoppedToRootEventArgs)e).PoppedPages.Reverse().ToList();
            Tell<INavigatedAware>(popped.FirstOrDefault(), a => a.OnNavigatedFrom(new NavigationParameters()));
            popped.ForEach(Destroy);
            Tell<INavigatedAware>(((NavigationPage)sender).CurrentPage, a => a.OnNavigatedTo(new NavigationParameters()));
        }

        /// <summary>Destroys the view models of a page and all pages inside it, innermost and topmost first.</summary>
        private void Destroy(Page page)
        {
            if (page == null)
                return;
            var inside = page is FlyoutPage flyout ? new[] { flyout.Flyout, flyout.Detail }
                : page is NavigationPage stack ? stack.Navigation.NavigationStack.ToArray() : new Page[0];
            foreach (var child in inside.Reverse())
                Destroy(child);
            Tell<IDestructible>(page, d => d.Destroy());
            if (page is NavigationPage watched)
            {
                watched.Popped -= OnPopped;
                watched.PoppedToRoot -= OnPoppedToRoot;
            }
        }

        /// <summary>Calls the view model given to the page here (pages from XAML have none).</summary>
        private void Tell<T>(Page page, Action<T> action) where T : class
        {
            if (page != null && _viewModels.TryGetValue(page, out var viewModel) && viewModel is T target)
                action(target);
        }

        private static NavigationPage StackOf(Page page) =>
            page is FlyoutPage flyout ? StackOf(flyout.Detail) : page as NavigationPage ?? page?.Parent as NavigationPage;

        private Type PageType(string name) =>
            _routes.TryGetValue(name, out var type) ? type
            : throw new InvalidOperationException($"'{name}' is not registered for navigation.");

        /// <summary>X.Views.HomeView -> X.ViewModels.HomeViewModel, X.Views.MainPage -> X.ViewModels.MainPageViewModel.</summary>
        private static Type ViewModelTypeOf(Type pageType)
        {
            var space = pageType.Namespace ?? "";
            if (space != "Views" && !space.EndsWith(".Views"))
                return null;
            var name = pageType.Name + (pageType.Name.EndsWith("View") ? "Model" : "ViewModel");
            return pageType.Assembly.GetType(space.Substring(0, space.Length - "Views".Length) + "ViewModels." + name);
        }
    }
}
