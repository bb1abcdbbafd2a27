/*
 * Search results page that passes each tapped list item to its view model's selection command and
 * reports a tracking event each time it appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XMusicsLyrics.Model;
using XMusicsLyrics.ViewModels;

namespace XMusicsLyrics.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchResultView : ContentPage
    {
        public SearchResultView()
        {
            InitializeComponent();
            // Subscribe after InitializeComponent, which creates the Lyrics list.
            Lyrics.ItemTapped += Lyrics_ItemTapped;
        }

        private void Lyrics_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            (BindingContext as SearchResultViewModel)?.ListViewItemSelectedCommand?.Execute(e.Item as LyricInfo);

            // Clear the selection so the tapped row doesn't stay highlighted.
            Lyrics.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            (BindingContext as ViewModelBase).TrackEvent(nameof(SearchResultView));
            base.OnAppearing();
        }
    }
}
