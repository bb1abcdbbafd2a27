/*
 * Code-behind for a library page that reports its appearance as a tracked event and forwards each
 * tapped list item to the view model's selection command. It also replaces the back button with
 * navigation to an absolute home route.
 */
using System;
using XMusicsLyrics.Model;
using XMusicsLyrics.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace XMusicsLyrics.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LibraryView : ContentPage
    {
        public LibraryView()
        {
            InitializeComponent();

            lyrics.ItemTapped += Lyrics_ItemTapped;
        }

        protected override void OnAppearing()
        {
            (BindingContext as ViewModelBase).TrackEvent(nameof(LibraryView));
            base.OnAppearing();
        }

        void Lyrics_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            (BindingContext as LibraryViewModel)?.ListViewItemSelectedCommand?.Execute(e.Item as LyricInfo);
            // Clearing the selection removes the row highlight after each tap.
            lyrics.SelectedItem = null;
        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await (BindingContext as ViewModelBase).NavigateToAsync(new Uri("/MainPage/NavigationPage/HomeView", UriKind.Absolute));
            });
            // Returning true cancels the default back navigation, and the queued navigation then
            // runs on the main thread.
            return true;
        }
    }
}
