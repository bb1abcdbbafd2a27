/*
 * Backs an about screen with three commands, each wired to its handler in the constructor. The
 * legal command shows a notice built from resource strings in an alert. The rating command passes
 * the app's package name to a rater resolved from the DependencyService. The support command opens
 * an email draft to the developer address. The text is filled in at runtime from the app's display
 * name, read through Xamarin.Essentials AppInfo, and the navigation callbacks do nothing.
 */
using System.Collections.Generic;
using FrazzApps.Xamarin.AppRater.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using XMusicsLyrics.Strings;

namespace XMusicsLyrics.ViewModels
{
    public class AboutViewModel : ViewModelBase
    {
        public AboutViewModel(INavigationService navigationService, IPageDialogService pageDialogService) : base(
            navigationService, pageDialogService)
        {
            Title = AppResources.About;
            SupportCommand = new DelegateCommand(OnSupportCommand);
            RatingCommand = new DelegateCommand(OnRatingCommand);
            LegalCommand = new DelegateCommand(OnLegalCommand);
        }

        public DelegateCommand SupportCommand { get; set; }

        public DelegateCommand RatingCommand { get; set; }

        public DelegateCommand LegalCommand { get; set; }

        /// <summary>
        /// Builds the notice by appending resource lines with newlines between them, adding blank
        /// lines before the disclaimer and before the closing "name - year" line; the year is read
        /// from the device clock each time the command runs.
        /// </summary>
        private async void OnLegalCommand()
        {
            var message = AppResources.Policy;
            message += $"{System.Environment.NewLine}{AppResources.LegalTitle}";
            message += $"{System.Environment.NewLine}{System.Environment.NewLine}{AppResources.Disclaimer}";
            message += $"{System.Environment.NewLine}{string.Format(AppResources.LegalLine1, AppInfo.DisplayName)}";
            message += $"{System.Environment.NewLine}{AppResources.LegalLine2}";
            message +=
                $"{System.Environment.NewLine}{System.Environment.NewLine}{AppInfo.DisplayName} - {System.DateTime.Now.Date.Year}";
            await DialogService.DisplayAlertAsync(AppInfo.DisplayName, message, AppResources.Ok);
        }

        /// <summary>
        /// The display name fills placeholder {0} of DisclaimerText, and the value is formatted
        /// anew on every read.
        /// </summary>
        public string Disclaimer
        {
            get { return string.Format(AppResources.DisclaimerText, AppInfo.DisplayName); }
        }

        /// <summary>
        /// Resolves the rater from the DependencyService on each call and passes it the package
        /// identifier rather than the display name.
        /// </summary>
        private void OnRatingCommand()
        {
            var packageName = Xamarin.Essentials.AppInfo.PackageName;
            DependencyService.Get<IAppRater>().RateApp(packageName);
        }

        /// <summary>
        /// Any exception from the mail composer, for example when the platform offers no email
        /// client, goes to TrackError tagged with the class and method names instead of leaving
        /// this async void handler.
        /// </summary>
        private async void OnSupportCommand()
        {
            try
            {
                await Email.ComposeAsync(new EmailMessage
                {
                    To = new List<string> {AppInfo.DeveloperEmail},
                    Subject = AppInfo.DisplayName + " - " + AppResources.Support,
                    Body = ""
                });
            }
            catch (System.Exception e)
            {
                TrackError(e, new Dictionary<string, string>
                {
                    [nameof(AboutViewModel)] = nameof(OnSupportCommand)
                });
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}
