/*
 * Code-behind of the home page: it reports each appearance to the view model's event tracking,
 * passes every edit of the query text to the view model's KeyDownCommand, and copies a tapped
 * suggestion into the view model's Query.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XMusicsLyrics.ViewModels;

namespace XMusicsLyrics.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : ContentPage
    {
        public HomeView()
        {
            InitializeComponent();

            suggestions.ItemTapped += Suggestions_ItemTapped;
        }

        protected override void OnAppearing()
        {
            (BindingContext as ViewModelBase).TrackEvent(nameof(HomeView));
            base.OnAppearing();
        }

        private void Query_TextChanged(object sender, TextChangedEventArgs e)
        {
            (BindingContext as HomeViewModel)?.KeyDownCommand.Execute(e.NewTextValue);
        }

        private void Suggestions_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is string suggestion && BindingContext is HomeViewModel viewModel)
                viewModel.Query = suggestion;
            // Clearing the selection after every tap leaves no suggestion row highlighted.
            suggestions.SelectedItem = null;
        }
    }
}
