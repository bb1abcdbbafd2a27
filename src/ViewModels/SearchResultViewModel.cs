/*
 * Lists lyric search results and opens the chosen one in the lyrics page. OnNavigatedTo takes the
 * results passed under ResultParameter and sets the shared App.Provider from the first result.
 * LyricsViewModel later reads App.Provider to pick its HTML parser. The other-server command
 * searches the SongLyrics site with App.Query. When it finds results, it replaces the list and
 * switches App.Provider to SongLyrics. OtherServerVisible shows that button only while the current
 * results come from a provider other than SongLyrics.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using XMusicsLyrics.Helpers;
using XMusicsLyrics.Model;
using XMusicsLyrics.Parsers;
using XMusicsLyrics.Strings;
using XMusicsLyrics.WebRequest;

namespace XMusicsLyrics.ViewModels
{
    /// <summary>
    ///     Result ViewModel for displaying result(s) of application's search request
    /// </summary>
    public class SearchResultViewModel : ViewModelBase
    {
        #region Constructor
        public SearchResultViewModel(INavigationService navigationService, IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
            Title = AppResources.Result;
            
            UseOtherServerCommand = new DelegateCommand(OnUseOtherServerCommand);
            ListViewItemSelectedCommand = new DelegateCommand<LyricInfo>(OnListViewItemSelectedCommand);
        }
        #endregion

        /// <summary>
        /// Navigation parameter key for the incoming results; its value is the text
        /// "ResultParameter".
        /// </summary>
        public static string ResultParameter = nameof(ResultParameter);

        public DelegateCommand<LyricInfo> ListViewItemSelectedCommand { get; set; }

        public DelegateCommand UseOtherServerCommand { get; set; }

        #region Property
        private bool _otherServerVisible;
        public bool OtherServerVisible
        {
            get => _otherServerVisible;
            set => SetProperty(ref _otherServerVisible, value);
        }

        private ObservableCollection<LyricInfo> _searchResults;
        /// <summary>
        ///     lyric search results
        /// </summary>
        public ObservableCollection<LyricInfo> SearchResults
        {
            get => _searchResults;
            set => SetProperty(ref _searchResults, value);
        }
        #endregion

        private async void OnListViewItemSelectedCommand(LyricInfo obj)
        {
            // The selected LyricInfo is passed under LyricsViewModel.Lyrics, the key that
            // LyricsViewModel.OnNavigatedTo looks up.
            var navigationParams = new NavigationParameters {{LyricsViewModel.Lyrics, obj}};

            await NavigationService.NavigateAsync(nameof(Views.LyricsView), navigationParams);
        }

        /// <summary>
        ///     Searches lyric using SongLyrics as a service provider
        /// </summary>
        private void OnUseOtherServerCommand()
        {
            // Setting IsBusy also disables controls through EnableControl until the completion
            // handler clears it.
            IsBusy = true;

            var objWebRequester = new AppWebRequest(App.BaseUrlSearchSongLyrics);
            objWebRequester.Completed += ObjWebRequester_Completed;
            objWebRequester.InitializeObjectRequest();
            // Sends the shared App.Query along with fixed form fields for the site's search.
            objWebRequester.Parameters.Add("searchW", App.Query);
            objWebRequester.Parameters.Add("section", "search");
            objWebRequester.Parameters.Add("submit", "Search");
            objWebRequester.MakeRequest();
        }

        private void ObjWebRequester_Completed(object sender, AppWebRequestEventArgs args)
        {
            try
            {
                // An error is logged and shown as a dialog, and the existing results stay as they
                // were.
                if (args?.Error != null)
                {
                    TrackError(args.Error, new Dictionary<string, string>
                    {
                        [nameof(SearchResultViewModel)] = nameof(ObjWebRequester_Completed)
                    });
                     
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                        DialogMessenger.DisplayUnexpectedError(DialogService);
                    });
                    return;
                }
                
                // if nothing returned in the result
                if (args == null) return;

                // The HTML is parsed on the calling thread, so only the property updates are
                // posted to the UI thread.
                var arrLyrics = HtmlPageParser.ParseHtmlPageResultSongLyrics(args.HtmlPage);

                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;

                    // A null or empty result leaves the earlier results, their provider and the
                    // other-server button in place, so LyricsViewModel reads them with their parser.
                    if (arrLyrics != null && arrLyrics.Count > 0)
                    {
                        // Switching the provider here makes lyrics opened from these results use
                        // the SongLyrics parser.
                        App.Provider = LyricProvider.SongLyrics;
                        OtherServerVisible = false;
                        SetDataSource(arrLyrics);
                    }
                });
            }
            catch (Exception e)
            {
                TrackError(e, new Dictionary<string, string>
                {
                    [nameof(SearchResultViewModel)] = nameof(ObjWebRequester_Completed)
                });

                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;
                    DialogMessenger.DisplayUnexpectedError(DialogService);
                });
            }
        }

        /// <summary>
        ///     Sets data source of the search results
        /// </summary>
        private void SetDataSource(IEnumerable<LyricInfo> list)
        {
            // Replaces the whole collection, so the binding gets one change notification for the
            // new list.
            SearchResults = new ObservableCollection<LyricInfo>(list);
        }

        #region NavigationAware
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Reset on every visit; it is cleared again below if the current provider is already
            // SongLyrics.
            OtherServerVisible = true;

            if (parameters.ContainsKey(ResultParameter))
            {
                var collection = parameters[ResultParameter] as IEnumerable<LyricInfo>;
                // An array is used as is; any other sequence is copied once so it is not
                // enumerated twice.
                var lyricInfos = collection as LyricInfo[] ?? collection.ToArray();
                if (lyricInfos.Any())
                {
                    // The first result decides the provider for the whole list. For example,
                    // results from AZLyrics set App.Provider to AZLyrics and leave the
                    // other-server button visible.
                    App.Provider = lyricInfos.First().Provider;
                }
                SetDataSource(lyricInfos);
            }

            // This check uses App.Provider even when no results were passed, so a provider left
            // from an earlier search also hides the button.
            if (App.Provider == LyricProvider.SongLyrics)
            {
                OtherServerVisible = false;
            }
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
        }
        #endregion
    }
}
