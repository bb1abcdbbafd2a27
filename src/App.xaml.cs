/*
 * Starts the Prism-based Xamarin.Forms application. It registers the pages and the lyric manager
 * with the container, then navigates to the home view nested inside the main page and a navigation
 * page. On start it starts App Center analytics, crash reporting and push, and turns each received
 * push into a local notification. It also holds app-wide static state that other code reads
 * directly: the chosen provider, the current query and the base addresses of the lyric and
 * suggestion services.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Push;
using Plugin.LocalNotifications;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using System;
using System.Collections.Generic;
using XMusicsLyrics.Dependencies;
using XMusicsLyrics.Model;
using XMusicsLyrics.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace XMusicsLyrics
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Chains to the other constructor with a null initializer, so no platform-specific
        /// registrations are added. It also hooks domain-wide unhandled exceptions to report them
        /// to crash tracking and the console.
        /// </summary>
        public App() : this(null)
        {
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                // ExceptionObject need not be an Exception, so ex can be null, and the message
                // then falls back to the event args' own text.
                Exception ex = e.ExceptionObject as Exception;
                string errorMessage = String.Format("Domain Exception from  {0}: {1}", s.GetType(), (ex != null ? ex.ToString() : e.ToString()));
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    {"App" , "App"}
                });
                Console.WriteLine(errorMessage);

            };
        }
        public App(IPlatformInitializer initializer) : base(initializer) { }

        protected override void OnStart()
        {

            // Handle when your app starts
            if (!AppCenter.Configured)
            {
                // The handler is attached only while App Center is not yet configured, so a later
                // OnStart after configuration does not subscribe it a second time.
                Push.PushNotificationReceived += Push_PushNotificationReceived;
            }
            // Handle when your app starts
            AppCenter.Start("android={Your App Secret}",
                    typeof(Analytics), typeof(Crashes), typeof(Push));

            base.OnStart();
        }

        private void Push_PushNotificationReceived(object sender, PushNotificationReceivedEventArgs e)
        {
            // Add the notification message and title to the message
            var summary = $"Push notification received:" +
                                $"\n\tNotification title: {e.Title}" +
                                $"\n\tMessage: {e.Message}";

            // If there is custom data associated with the notification,
            // print the entries
            if (e.CustomData != null)
            {
                summary += "\n\tCustom data:\n";
                foreach (var key in e.CustomData.Keys)
                {
                    summary += $"\t\t{key} : {e.CustomData[key]}\n";
                }
            }

            // The local notification carries only the push title and message, so custom data
            // entries never reach the user.
            CrossLocalNotifications.Current.Show(e.Title, e.Message);

        }

        /// <summary>
        /// Hides Application.Current behind a cast, so it yields null when the running application
        /// is not a PrismApplication.
        /// </summary>
        public static PrismApplication Current
        {
            get => Application.Current as PrismApplication;
        }
        /// <summary>
        /// Shared static state with no synchronization: any page can read or replace the provider,
        /// and the last write wins.
        /// </summary>
        public static LyricProvider Provider { get; set; }

        public static string Query { get; set; }

        public static string BaseUrlAzLyrics = "https://www.azlyrics.com/";
        public static string BaseUrlSearchAzLyrics = "https://search.azlyrics.com/search.php?";

        public static string BaseUrlSearchPhoneLyrics = "https://phonelyrics.com/data/search.php";
        public static string BaseurlLinkPhoneLyrics = "https://phonelyrics.com";

        public static string BaseUrlSongLyrics = "http://www.songlyrics.com/";
        public static string BaseUrlSearchSongLyrics = "http://www.songlyrics.com/index.php?";

        /// <summary>
        /// The typed text is appended to this address.
        /// </summary>
        public static string BaseUrlSuggest = "http://suggestqueries.google.com/complete/search?client=firefox&output=json&q=";

        /// <summary>
        /// Pages are registered under their class names, which are the segments the navigation path
        /// in OnInitialized uses.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<MainPage>();
            containerRegistry.RegisterForNavigation<HomeView>();
            containerRegistry.RegisterForNavigation<SearchResultView>();
            containerRegistry.RegisterForNavigation<LyricsView>();
            containerRegistry.RegisterForNavigation<LibraryView>();
            containerRegistry.RegisterForNavigation<SettingsView>();
            containerRegistry.RegisterForNavigation<AboutView>();
            containerRegistry.Register<ILyricManager, LyricManager>();
        }

        /// <summary>
        /// Because this is async void, an exception from navigation is not observed by any caller.
        /// </summary>
        protected override async void OnInitialized()
        {
            
            InitializeComponent();

            // Each segment must match a registered name: MainPage hosts a NavigationPage whose
            // root is HomeView.
            await NavigationService.NavigateAsync("MainPage/NavigationPage/HomeView");
        }
    }
}
