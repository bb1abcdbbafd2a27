/*
 * Shows a master-detail menu. Tapping an item closes the menu and then runs that item's
 * navigation, after a short wait on phones. The page also reports each appearance through its view
 * model.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using XMusicsLyrics.ViewModels;

namespace XMusicsLyrics.Views
{
    public partial class MainPage : MasterDetailPage, Prism.Navigation.IMasterDetailPageOptions
    {
        public MainPage()
        {
            InitializeComponent();
            MasterBehavior = MasterBehavior.SplitOnLandscape;
        }

        private async void Items_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;
            IsPresented = false;

            var item = e.Item as NavigationItem;

            if (Device.Idiom == TargetIdiom.Phone)
            {
                // On phones, the 320 ms wait lets the menu finish closing before navigation
                // starts. The continuation is sent back to the main thread before it navigates.
                await Task.Delay(320).ContinueWith(antecedent => Device.BeginInvokeOnMainThread(() =>
                        item.ExecuteNavigation())
                 );
            }
            else
            {
                item.ExecuteNavigation();
            }
        }

        /// <summary>
        /// Always false, so the menu stays hidden after Prism navigation.
        /// </summary>
        public bool IsPresentedAfterNavigation { get { return false; } }

        protected override void OnAppearing()
        {
            (BindingContext as ViewModelBase).TrackEvent(nameof(MainPage));
            base.OnAppearing();
        }
    }
}
