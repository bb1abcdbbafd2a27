/*
 * Page that sends the back button to the home view through its view model and records a tracking
 * event whenever it appears.
 */
using System;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

using XMusicsLyrics.ViewModels;

namespace XMusicsLyrics.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AboutView
	{
		public AboutView()
		{
			InitializeComponent();
		}

		protected override bool OnBackButtonPressed()
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				await (BindingContext as ViewModelBase).NavigateToAsync(new Uri("/MainPage/NavigationPage/HomeView", UriKind.Absolute));
			});

			// Returning true consumes the press, so only the queued navigation runs.
			return true;
		}

		protected override void OnAppearing()
		{
			(BindingContext as ViewModelBase).TrackEvent("AboutView", null);

			base.OnAppearing();
		}
	}
}
