/*
 * Settings page that sends hardware-back presses to the home view through its bound view model,
 * and records an event whenever it appears.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XMusicsLyrics.ViewModels;

namespace XMusicsLyrics.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView : ContentPage
    {
        public SettingsView()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // The override must return synchronously, so the awaited navigation is queued on the
            // main thread.
            Device.BeginInvokeOnMainThread(async () => {
                await (BindingContext as ViewModelBase).NavigateToAsync(new Uri("/MainPage/NavigationPage/HomeView", UriKind.Absolute));
            });
            // Returning true stops the default back handling.
            return true;
        }

        protected override void OnAppearing()
        {
            (BindingContext as ViewModelBase).TrackEvent("SettingsView");
            base.OnAppearing();
        }
    }
}
