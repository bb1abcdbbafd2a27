/*
 * Runs the search page. The Query text and IsBusy decide whether SearchCommand can run, and a
 * search posts the query to the phone-lyrics search address. The completion handler parses the
 * returned HTML with the parser chosen by App.Provider. With results it navigates to
 * SearchResultView; with none it offers an action sheet that retries the stored App.Query against
 * AZLyrics through the same handler. KeyDownCommand separately sends the typed text to the
 * suggestion address and fills Suggestions from the reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using XMusicsLyrics.Helpers;
using XMusicsLyrics.Model;
using XMusicsLyrics.Parsers;
using XMusicsLyrics.Strings;
using XMusicsLyrics.WebRequest;

namespace XMusicsLyrics.ViewModels
{
    public class HomeViewModel : ViewModelBase
    {
        /// <summary>
        /// Reused for every search; its Completed handler is attached once in the constructor.
        /// </summary>
        private readonly AppWebRequest _mobjRequester;
        private DelegateCommand<string> _keyDownCommand;
        private List<string> _marrSuggestions;
        /// <summary>
        /// Created on the first key press and then reused with a new URL each time.
        /// </summary>
        private AppWebRequest _mobjSuggestionsRequester;
        private string _query;
        

        public HomeViewModel(INavigationService navigationService, IPageDialogService pageDialogService) : base(navigationService,
            pageDialogService)
        {
            Title = AppResources.Home;
            // CanSearchCommand is checked again only when RaiseCanExecuteChanged is called, which
            // happens on Query edits, busy changes and navigation back to the page.
            SearchCommand = new DelegateCommand(OnSearchCommand, CanSearchCommand);
            // Main request
            _mobjRequester = new AppWebRequest(App.BaseUrlSearchSongLyrics);
            // Searches use the phone-lyrics address, which matches the provider OnSearchCommand
            // sets before each request.
            _mobjRequester = new AppWebRequest(App.BaseUrlSearchPhoneLyrics);
            _mobjRequester.Completed += MobjRequester_Completed;
        }

        public List<string> Suggestions
        {
            get => _marrSuggestions;
            set => SetProperty(ref _marrSuggestions, value);
        }

        /// <summary>
        /// Created on first access and cached; keystrokes are ignored unless the device reports
        /// internet access.
        /// </summary>
        public DelegateCommand<string> KeyDownCommand => _keyDownCommand ?? (_keyDownCommand = new DelegateCommand<string>((value) =>
        {
            if (Xamarin.Essentials.Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // The typed text is appended URL-encoded.
                var url = App.BaseUrlSuggest + System.Net.WebUtility.UrlEncode(value);
                // The Completed handler is attached only when the requester is created, so
                // repeated key presses do not stack subscriptions.
                if (_mobjSuggestionsRequester == null)
                {
                    _mobjSuggestionsRequester = new AppWebRequest(url);
                    _mobjSuggestionsRequester.Completed += MobjSuggestionsRequester_Completed;
                }
                else
                    _mobjSuggestionsRequester.SetUrl(url);

                // Every key press sends a fresh request, and each reply that completes overwrites
                // Suggestions.
                _mobjSuggestionsRequester.InitializeObjectRequest();
                _mobjSuggestionsRequester.MakeRequest();
            }
        }));

        public DelegateCommand SearchCommand { get; set; }

        public string Query
        {
            get => _query;
            set
            {
                // SetProperty returns true only when the value changed, so the command is
                // re-queried only on real edits.
                if (SetProperty(ref _query, value))
                    SearchCommand?.RaiseCanExecuteChanged();
            }
        }


        private void MobjRequester_Completed(object sender, AppWebRequestEventArgs args)
        {     
            try
            {
                // Completed may be raised off the UI thread, so parsing, dialogs and navigation
                // are queued onto the main thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Busy is cleared and the command re-queried before the alert, so the user can
                    // search again after dismissing it.
                    if (args?.Error != null)
                    {
                        IsBusy = false;
                        SearchCommand.RaiseCanExecuteChanged();
                        await DialogService.DisplayAlertAsync(AppResources.Error, "An error occured. Please contact the support", AppResources.Close);
                    }
                    else if (args != null)
                    {
                        List<LyricInfo> searchResult = null;
                        // The provider is set by OnSearchCommand to PhoneLyrics and by the retry
                        // button to AZLyrics, so the parser always matches the server that
                        // answered.
                        if (App.Provider == LyricProvider.SongLyrics)
                            searchResult = HtmlPageParser.ParseHtmlPageResultSongLyrics(args.HtmlPage);
                        else if (App.Provider == LyricProvider.AZLyrics)
                            searchResult = HtmlPageParser.ParseHtmlPageResultAzLyrics(args.HtmlPage);
                        else
                            searchResult = HtmlPageParser.ParseHtmlPageResultPhoneLyrics(args.HtmlPage);

                        IsBusy = false;
                        // A null or empty result list leads to the action sheet instead of
                        // navigation.
                        if (searchResult != null && searchResult.Count > 0)
                        {
                            var navParam = new NavigationParameters
                            {
                                {SearchResultViewModel.ResultParameter, searchResult}
                            };
                            await NavigationService.NavigateAsync("SearchResultView", navParam);
                        }
                        else
                        {
                            IsBusy = false;
                            var cancelButton = ActionSheetButton.CreateCancelButton(AppResources.Ok, () => { });
                        
                            // The provider is switched before sending, so this same handler parses
                            // the reply with the AZLyrics parser; a new requester is built for
                            // each retry and posts the query kept in App.Query.
                            var otherSite = ActionSheetButton.CreateButton(AppResources.UseOtherServer, () =>
                            {
                                App.Provider = LyricProvider.AZLyrics;
                                var requester = new AppWebRequest(App.BaseUrlSearchAzLyrics);
                                requester.Completed += MobjRequester_Completed;
                                requester.InitializeObjectRequest();
                                requester.Parameters.Add("query", App.Query);
                                requester.SetMethod(HttpMethod.Post);
                                requester.MakeRequest();
                                // Set after the request is sent; SearchCommand stays disabled
                                // until the completion handler clears it.
                                IsBusy = true;
                            });
                            await DialogService.DisplayActionSheetAsync("The search have no result.", new IActionSheetButton[] {cancelButton, otherSite});                       
                        }
                        // Re-queried after IsBusy changes; in the no-result branch this runs only
                        // after the action sheet returns.
                        SearchCommand.RaiseCanExecuteChanged();
                    }                  
                });
            }
            catch (Exception e)
            {
                TrackError(e, new Dictionary<string, string>()
                {
                    {nameof(HomeViewModel), nameof(MobjRequester_Completed)}
                });
            }
        }

        /// <summary>
        /// Example: a Query of "  " gives false, and "abc" gives false while a request is pending
        /// and true once IsBusy is cleared.
        /// </summary>
        private bool CanSearchCommand()
        {
            return !string.IsNullOrWhiteSpace(Query) && IsBusy == false;
        }
 
        private async void OnSearchCommand()
        {
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    if ((string.IsNullOrEmpty(Query)))
                    {
                        await DialogService.DisplayAlertAsync(AppResources.Oups, AppResources.EmptyQuery, AppResources.Ok);
                    }
                    else
                    {
                        // App.Query keeps the text for the AZLyrics retry, and the provider is
                        // reset so that each new search starts on the phone-lyrics server.
                        App.Query = Query;
                        App.Provider = LyricProvider.PhoneLyrics;
                        _mobjRequester.InitializeObjectRequest();
                        _mobjRequester.InitializeObjectRequest();
                        _mobjRequester.Parameters.Add("query", App.Query);
                        _mobjRequester.SetMethod(HttpMethod.Post);
                        _mobjRequester.MakeRequest();
                        // IsBusy is set first so that the following re-query disables the button
                        // until a reply arrives.
                        IsBusy = true;
                        SearchCommand.RaiseCanExecuteChanged();
                    }
                }
                else
                {
                    // The offline alert is queued on the main thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DialogService.DisplayAlertAsync(AppResources.InternetConnection, AppResources.NotConnected + Environment.NewLine + AppResources.EnsureConnection, AppResources.Ok);
                    });
                }
            }
            catch (Exception e)
            {
                TrackError(e, new Dictionary<string, string>()
                {
                    {nameof(HomeViewModel), nameof(OnSearchCommand)}
                });
            }
        }

        private void MobjSuggestionsRequester_Completed(object sender, AppWebRequestEventArgs args)
        {
            try
            {
                var suggestFactory = new Factory();
                // Factory turns the raw reply into an object whose Terms are copied to a list, and
                // that list is assigned on the main thread so bound views update there.
                var suggest = suggestFactory.Create(args.HtmlPage);

                Device.BeginInvokeOnMainThread(() => {
                    Suggestions = suggest.Terms.ToList();
                });
            } catch (Exception ex)
            {
                // Failures in parsing the reply go to TrackError, and Suggestions keeps its
                // previous value.
                TrackError(ex, new Dictionary<string, string>()
                {
                    {nameof(HomeViewModel), nameof(MobjSuggestionsRequester_Completed)}
                });
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Re-queried on return from the results page, so the button reflects the current Query
            // and IsBusy.
            SearchCommand?.RaiseCanExecuteChanged();
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}
