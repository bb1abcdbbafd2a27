/*
 * Shows the lyric files held in the local library and opens one when it is picked. Each navigation
 * to this page rebuilds the list from the lyric manager's library files, mapping each file to a
 * LyricInfo marked as local. Selecting an item passes that LyricInfo to the "LyricsView" page as a
 * navigation parameter.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using XMusicsLyrics.Dependencies;
using XMusicsLyrics.Helpers;
using XMusicsLyrics.Model;
using XMusicsLyrics.Strings;

namespace XMusicsLyrics.ViewModels
{
    public class LibraryViewModel : ViewModelBase
    {
        private readonly ILyricManager _lyricManager;
        /// <summary>
        /// Replaced with a new collection on each navigation rather than changed in place.
        /// </summary>
        private ReadOnlyObservableCollection<LyricInfo> _lyrics;

        public LibraryViewModel(INavigationService navigationService, 
                                ILyricManager lyricManager,
                                IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
            Title = AppResources.Library;
            _lyricManager = lyricManager;
            ListViewItemSelectedCommand = new DelegateCommand<LyricInfo>(OnListViewItemSelectedCommand);
        }

        public DelegateCommand<LyricInfo> ListViewItemSelectedCommand { get; set; }

        public ReadOnlyObservableCollection<LyricInfo> Lyrics
        {
            get => _lyrics;
            // SetProperty raises a change notification when the reference changes, so each new
            // collection refreshes the bound list.
            set => SetProperty(ref _lyrics, value);
        }

        /// <summary>
        /// The selected item travels under the LyricsViewModel.Lyrics key.
        /// </summary>
        private async void OnListViewItemSelectedCommand(LyricInfo obj)
        {
            NavigationParameters parameters = new NavigationParameters
            {
                { LyricsViewModel.Lyrics, obj }
            };
            await NavigationService.NavigateAsync("LyricsView", parameters);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // When there are no library files, the loop adds nothing and the page shows an empty
            // list.
            IList<LyricFileInfo> fileInfos = _lyricManager.GetLibraryFiles();
            IList<LyricInfo> lyrics = new List<LyricInfo>();

            foreach (LyricFileInfo fileInfo in fileInfos)
            {
                lyrics.Add(new LyricInfo
                {
                    Title = fileInfo.Title,
                    Path = fileInfo.Path,
                    Created = fileInfo.Created,
                    IsLocal = true
                });
            }

            Lyrics = new ReadOnlyObservableCollection<LyricInfo>(new ObservableCollection<LyricInfo>(lyrics));
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {

        }
    }
}
