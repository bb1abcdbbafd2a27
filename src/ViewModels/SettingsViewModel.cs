/*
 * Shows and edits the lyric font size. The FontSize setter stores the value as a whole number in
 * AppSettings.FontSize and refreshes FontSizeText. Convert.ToInt32 rounds to the nearest integer,
 * with ties going to even: 14.5 is stored as 14 and 15.5 as 16. FontSizeText reads the stored
 * setting, so it shows the rounded number.
 */
using System;
using Prism.Navigation;
using Prism.Services;
using XMusicsLyrics.Strings;

namespace XMusicsLyrics.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {
        public SettingsViewModel(INavigationService navigationService, IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
            Title = AppResources.Settings;
        }
        public string FontSizeText => $"{Settings.AppSettings.FontSize}";

        private double _fontSize;
        public double FontSize
        {
            get => _fontSize;
            set
            {
                SetProperty(ref _fontSize, value);

                Settings.AppSettings.FontSize = Convert.ToInt32(value);

                RaisePropertyChanged(nameof(FontSizeText));
            }
        }
        #region NavigationAware
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Loads the stored size into the bound slider value, which also writes it back through
            // the setter.
            FontSize = Settings.AppSettings.FontSize;
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
        }
        #endregion
    }
}
