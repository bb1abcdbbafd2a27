/*
 * Base class for the view models. It holds Title, a busy flag tied to EnableControl, and
 * application info, and it wraps Prism navigation. Subclasses must implement the three navigation
 * hooks. TrackEvent and TrackError hand their App Center calls to Task.Run and return at once, so
 * callers never wait on analytics. The constructor gets ApplicationInfo from the Xamarin.Forms
 * DependencyService, so that service must be registered before any view model is created.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using XMusicsLyrics.Dependencies;

namespace XMusicsLyrics.ViewModels
{
    public abstract class ViewModelBase : BindableBase,
                                            INavigationAware,
                                            INavigatedAware,
                                            INavigatingAware,
                                            IDestructible
    {
        private string _title;
        /// <summary>
        ///     ViewModel title
        /// </summary>
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private bool _isBusy;
        /// <summary>
        ///     When the system is busy
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                SetProperty(ref _isBusy, value);

                // EnableControl is assigned on every set, even when SetProperty sees no change.
                // This is why the constructor's IsBusy = false also makes EnableControl true.
                EnableControl = !value;
            }
        }

        private bool _enableControl;
        public bool EnableControl
        {
            get => _enableControl;
            set => SetProperty(ref _enableControl, value);
        }

        private ApplicationInfo _appInfo;
        public ApplicationInfo AppInfo
        {
            get => _appInfo;
            set => SetProperty(ref _appInfo, value);
        }

        protected ViewModelBase(INavigationService navigationService, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            DialogService = pageDialogService;

            // AppInfo is read once per view model instance. Subclasses use it, for example for the
            // display name and store link in LyricsViewModel.
            AppInfo = DependencyService.Get<IApplicationInfoService>().GetApplicationInfo();
            IsBusy = false;
        }

        protected INavigationService NavigationService { get; }

        protected IPageDialogService DialogService { get; }

        #region Methods
        public virtual void Destroy()
        {
        }

        public abstract void OnNavigatedFrom(INavigationParameters parameters);

        public abstract void OnNavigatedTo(INavigationParameters parameters);

        public abstract void OnNavigatingTo(INavigationParameters parameters);

        /// <summary>
        /// Retrieve page path
        /// </summary>
        public string GetNavigationUriPath()
        {
            return NavigationService.GetNavigationUriPath();
        }

        /// <summary>
        /// Navigate back to root page
        /// </summary>
        public async Task GoBackToRootAsync()
        {
            await NavigationService.GoBackToRootAsync();
        }

        /// <summary>
        /// Navigate back to previous page
        /// </summary>
        public async void GoBackAsync()
        {
            await NavigationService.GoBackAsync();
        }

        /// <summary>
        /// Navigate to the specified page
        /// </summary>
        /// <param name="name">Name</param>
        public async Task NavigateToAsync(string name)
        {
            await NavigationService.NavigateAsync(name);
        }

        /// <summary>
        /// Navigate to the specified page
        /// </summary>
        /// <param name="uri">uri</param>
        public async Task NavigateToAsync(Uri uri)
        {
            await NavigationService.NavigateAsync(uri);
        }

        public void TrackEvent(string eventName, System.Collections.Generic.IDictionary<string, string> properties = null)
        {
            // Fire-and-forget: exceptions thrown inside the queued action are not seen by the
            // caller.
            ExcecuteBackground(() =>
            {
                Analytics.TrackEvent(eventName, properties);
            });
        }

        /// <summary>
        /// Track error
        /// </summary>
        public void TrackError(Exception exception, System.Collections.Generic.IDictionary<string, string> properties = null)
        {
            ExcecuteBackground(() =>
            {
                Crashes.TrackError(exception, properties);
            });
        }

        /// <summary>
        /// Runs the action on the thread pool with Task.Run and does not keep the returned Task.
        /// </summary>
        private void ExcecuteBackground(Action action)
        {
            Task.Run(action);
        }
        #endregion
    }
}
