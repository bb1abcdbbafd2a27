/*
 * Shows one song's lyrics, either read from a saved file or downloaded from a web page, and lets
 * the user save, share, copy or email them. OnNavigatedTo reads a LyricInfo from the navigation
 * parameters and picks the path. For a local item it loads the text through ILyricManager. For a
 * remote item it starts an AppWebRequest, and ObjWebRequest_Completed parses the returned HTML
 * with the parser chosen by the shared App.Provider value. Each command acts on the current
 * LyricText. The screen is kept on from OnNavigatingTo until OnNavigatedFrom.
 */
using System;
using System.Collections.Generic;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using XMusicsLyrics.Dependencies;
using XMusicsLyrics.Helpers;
using XMusicsLyrics.Model;
using XMusicsLyrics.Parsers;
using XMusicsLyrics.Settings;
using XMusicsLyrics.Strings;
using XMusicsLyrics.WebRequest;

namespace XMusicsLyrics.ViewModels
{
    public class LyricsViewModel : ViewModelBase
    {
        private readonly ILyricManager _lyricManager;
        private readonly IToastService _toastService;
        /// <summary>
        /// Set from the remote item's title in OnNavigatedTo and used as the file name when the
        /// save command runs.
        /// </summary>
        private string _filename;

        #region Consts
        /// <summary>
        /// Key under which callers pass the selected LyricInfo; SearchResultViewModel uses it when
        /// opening this page.
        /// </summary>
        public static string Lyrics { get; internal set; } = "Lyrics";
        #endregion 

        public LyricsViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ILyricManager lyricManager) : base(navigationService, pageDialogService)
        {
            _lyricManager = lyricManager;

            SaveCommand = new DelegateCommand(OnSaveCommand);
            ShareCommand = new DelegateCommand(OnShareCommand);
            CopyCommand = new DelegateCommand(OnCopyCommand);
            SendCommand = new DelegateCommand(OnSendCommand);
            // The toast service comes from the Xamarin.Forms DependencyService, not from
            // constructor injection like the other services.
            _toastService = DependencyService.Get<IToastService>();
        }

        #region DelegateCommand
        public DelegateCommand SaveCommand { get; set; }

        public DelegateCommand CopyCommand { get; set; }

        public DelegateCommand ShareCommand { get; set; }

        public DelegateCommand SendCommand { get; set; }

        #endregion

        #region Property
        private bool _mblnIsLocal;
        public bool IsLocal
        {
            get => _mblnIsLocal;
            set
            {
                SetProperty(ref _mblnIsLocal, value);
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        private double _mdblTextFontSize;
        public double TextFontSize
        {
            get => _mdblTextFontSize;
            set => SetProperty(ref _mdblTextFontSize, value);
        }

        private string _mstrLyricText;
        public string LyricText
        {
            get => _mstrLyricText;
            set => SetProperty(ref _mstrLyricText, value);
        }

        private IList<ToolbarItem> _toolbarItems = new List<ToolbarItem>();
        public IList<ToolbarItem> ToolbarItems
        {
            get => _toolbarItems;
            set => SetProperty(ref _toolbarItems, value);
        }

        #endregion

        #region Methods
        private async void OnSendCommand()
        {
            // Two line breaks are put before the lyrics, so the body starts with two empty lines.
            string strContent = string.Concat(Environment.NewLine, Environment.NewLine, LyricText);
            
            var message = new EmailMessage
            {
                Subject = AppInfo.DisplayName + " - " + AppResources.Lyrics,
                Body = strContent,
            };
            // Failures while opening the mail composer are reported through TrackError and are not
            // passed on to the caller.
            try
            {
                await Email.ComposeAsync(message);
            }
            catch (Exception e)
            {
                TrackError(e, new Dictionary<string, string>
                {
                    [nameof(LyricsViewModel)] = nameof(OnSendCommand)
                });
            }
        }
        private async void OnCopyCommand()
        {
            await Clipboard.SetTextAsync(LyricText);

            _toastService.Show(AppResources.Copied, ToastType.Short);

            // quick vibrate when lyrics copied successfully
            Vibration.Vibrate(TimeSpan.FromMilliseconds(100));
        }
        private async void OnShareCommand()
        {
            // The share request includes the store link of the app along with the lyric text.
            await Share.RequestAsync(new ShareTextRequest
            {
                Subject = AppInfo.DisplayName,
                Text =  LyricText,
                Title = AppInfo.DisplayName,
                Uri = AppInfo.StoreUrl
            });
        }
        private void OnSaveCommand()
        {
            // The save command is added to the toolbar only for remote items, so _filename has
            // been set by OnNavigatedTo before this runs.
            _lyricManager.SaveFile(_filename, LyricText);

            _toastService.Show(AppResources.Saved, ToastType.Short);

            // quick vibrate when lyrics saved successfully
            Vibration.Vibrate(TimeSpan.FromMilliseconds(100));
        }
        /// <summary>
        /// Runs when the web request started in OnNavigatedTo finishes. It may run off the UI
        /// thread, so every change to a bound property goes through Device.BeginInvokeOnMainThread.
        /// </summary>
        private void ObjWebRequest_Completed(object sender, AppWebRequestEventArgs args)
        {
            try
            {
                // if nothing returned in the result
                if (args == null)
                {
                    // A null result is treated as an error with no exception attached.
                    OnRequestError(null);
                    return;
                }

                if (args.Error != null)
                {
                    OnRequestError(args);
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // App.Provider is set by SearchResultViewModel, and the parser must match
                        // the site the link came from. For example, AZLyrics uses
                        // ParseTextFromHtmlAzLyrics, and an unknown provider shows the
                        // contact-support message in place of lyrics.
                        switch (App.Provider)
                        {
                            case LyricProvider.SongLyrics:
                                LyricText = HtmlPageParser.ParseTextFromHtmlSongLyrics(args.HtmlPage);
                                break;
                            case LyricProvider.AZLyrics:
                                LyricText = HtmlPageParser.ParseTextFromHtmlAzLyrics(args.HtmlPage);
                                break;
                            case LyricProvider.PhoneLyrics:
                                LyricText = HtmlPageParser.ParseTextFromHtmlPhoneLyrics(args.HtmlPage);
                                break;
                            default:
                                LyricText = AppResources.ErrorContactSupport;
                                break;
                        }
                        IsBusy = false;
                        IsLocal = false;
                    });
                }
            }
            catch (Exception e)
            {
                TrackError(e, new Dictionary<string, string>
                {
                    [nameof(LyricsViewModel)] = nameof(ObjWebRequest_Completed)
                });
            }

            // This runs on every path through the handler, including after an error or a caught
            // exception, so the busy state is always cleared.
            Device.BeginInvokeOnMainThread(() =>
            {
                IsBusy = false;
            });
        }

        /// <summary>
        /// On lyrics request error
        /// </summary>
        private void OnRequestError(AppWebRequestEventArgs args)
        {
            // When args is null, TrackError receives a null exception and only the properties
            // identify the call site.
            TrackError(args?.Error, new Dictionary<string, string>
            {
                [nameof(LyricsViewModel)] = nameof(OnRequestError)
            });

            Device.BeginInvokeOnMainThread(() =>
            {
                IsBusy = false;
                DialogMessenger.DisplayUnexpectedError(DialogService);
            });
        }
        #endregion

        #region NavigationAware
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            DeviceDisplay.KeepScreenOn = false;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            TextFontSize = AppSettings.FontSize;

            var toolbarItems = new List<ToolbarItem>
            {
                new ToolbarItem {Command = ShareCommand, Order = ToolbarItemOrder.Secondary,Text = AppResources.Share},
                new ToolbarItem {Command = CopyCommand, Order = ToolbarItemOrder.Secondary,Text = AppResources.CopyToClipboard},
                new ToolbarItem {Command = SendCommand, Order = ToolbarItemOrder.Secondary,Text = AppResources.SendToFriends},
            };
            // If the key is missing or its value is not a LyricInfo, the page keeps only the three
            // secondary toolbar items and loads no text.
            if (parameters.ContainsKey(Lyrics))
            {
                if (parameters[Lyrics] is LyricInfo info)
                {
                    Title = info.Title;
                    if (info.IsLocal)
                    {
                        LyricText = _lyricManager.ReadFile(info.Path);

                        // Titles of saved items may span lines. For example, a title "Artist",
                        // line break, "Song" is shown as "Artist Song".
                        if (info.Title.Contains(Environment.NewLine))
                        {
                            Title = info.Title.Replace(Environment.NewLine, " ");
                        }
                        IsLocal = true;
                    }
                    else
                    {
                        // Save is inserted at index 0 as the only primary item, and only remote
                        // lyrics get it.
                        toolbarItems.Insert(0, new ToolbarItem
                        {
                            Command = SaveCommand,
                            Order = ToolbarItemOrder.Primary,
                            Text = AppResources.Save
                        });
                        _filename = info.Title;

                        // IsBusy stays true, which also disables controls through EnableControl,
                        // until ObjWebRequest_Completed or OnRequestError clears it.
                        IsBusy = true;
                        var objWebRequest = new AppWebRequest(info.Link);
                        objWebRequest.InitializeObjectRequest();
                        // The handler is attached before MakeRequest, so the completion event is
                        // not missed.
                        objWebRequest.Completed += ObjWebRequest_Completed;
                        objWebRequest.MakeRequest();
                    }
                }
            }
            // Assigning a new list instance makes SetProperty raise a change notification. Adding
            // items to the existing list would not.
            ToolbarItems = new List<ToolbarItem>(toolbarItems);

            // Publishes a "ToolbarItems" message with this view model as sender, so subscribers
            // can read the updated ToolbarItems.
            Xamarin.Forms.MessagingCenter.Send(this, "ToolbarItems");
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            // Keeps the screen awake while the lyrics page is shown; OnNavigatedFrom turns this
            // off again.
            DeviceDisplay.KeepScreenOn = true;
        }
        #endregion
    }
}
