/*
 * Builds the items of the main navigation menu: three primary entries (Home, Library, Settings)
 * and one secondary entry (About). Every entry shares the single NavigateCommand and carries its
 * own Prism navigation path as the command parameter. When an entry is chosen, the command passes
 * that path to the navigation service on the UI thread. The navigation hooks are empty, so the
 * menu is built once in the constructor and never refreshed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using XMusicsLyrics.Model;
using XMusicsLyrics.Strings;

namespace XMusicsLyrics.ViewModels
{
    public class MainPageViewModel : ViewModelBase
    {
        public DelegateCommand<string> NavigateCommand { get; }

        public MainPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
            Title = AppResources.MainPage;

            NavigateCommand = new DelegateCommand<string>(OnNavigateCommandExecuted);

            IList<NavigationItem> primary = new List<NavigationItem>
            {
                new NavigationItem
                {
                    // Each entry holds the same command instance and differs only in
                    // CommandParameter, Text and Image.
                    NavigateCommand = NavigateCommand,
                    CommandParameter = $"{nameof(NavigationPage)}/{nameof(Views.HomeView)}",
                    Text = AppResources.Home,
                    Image = "home.png"
                },
                new NavigationItem
                {
                    NavigateCommand = NavigateCommand,
                    CommandParameter = $"{nameof(NavigationPage)}/{nameof(Views.LibraryView)}",
                    Text = AppResources.Library,
                    Image = "library.png"
                },
                new NavigationItem
                {
                    NavigateCommand = NavigateCommand,
                    CommandParameter = $"{nameof(NavigationPage)}/{nameof(Views.SettingsView)}",
                    Text = AppResources.Settings,
                    Image = "settings.png"
                },
            };
            // Primary items are built as a list first and copied into an ObservableCollection for
            // binding.
            PrimaryItems = new ObservableCollection<NavigationItem>(primary);

            SecondaryItems = new ObservableCollection<NavigationItem>
            {
                new NavigationItem
                {
                    NavigateCommand = NavigateCommand,
                    CommandParameter = $"{nameof(NavigationPage)}/{nameof(Views.AboutView)}",
                    Text = AppResources.About,
                    Image = "info.png"
                },
            };
        }

        #region Property
        private ObservableCollection<NavigationItem> _primaryItems;

        public ObservableCollection<NavigationItem> PrimaryItems
        {
            get => _primaryItems;
            set => SetProperty(ref _primaryItems, value);
        }

        private ObservableCollection<NavigationItem> _secondaryItems;
        public ObservableCollection<NavigationItem> SecondaryItems
        {
            get => _secondaryItems;
            set => SetProperty(ref _secondaryItems, value);
        }
        #endregion

        #region Methods
        private void OnNavigateCommandExecuted(string path)
        {
            // Navigation is posted to the UI thread. Paths such as "NavigationPage/HomeView" are
            // Prism paths that place the view inside a NavigationPage.
            Device.BeginInvokeOnMainThread(async () => await NavigationService.NavigateAsync(path));
        }
        #endregion

        #region NavigationAware
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
        }
        #endregion
    }
}
