/*
 * Rebuilds the page's toolbar whenever a LyricsViewModel sends "ToolbarItems", copying the
 * sender's items on the main thread and making the first primary; on appearing, it records a
 * "LyricsView" event through the view model.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XMusicsLyrics.ViewModels;

namespace XMusicsLyrics.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LyricsView : ContentPage
	{
		public LyricsView()
		{
			InitializeComponent();
			MessagingCenter.Subscribe<LyricsViewModel>(this, "ToolbarItems", OnToolbarItemsUpdated);
		}

		protected override void OnAppearing()
		{
			(BindingContext as ViewModelBase).TrackEvent("LyricsView");
			base.OnAppearing();
		}

		private void OnToolbarItemsUpdated(LyricsViewModel obj)
		{
			// MessagingCenter calls back on the sender's thread, so the toolbar changes are moved
			// to the UI thread.
			Device.BeginInvokeOnMainThread(() =>
			{
				// Clearing first makes each message replace the toolbar rather than add to it.
				ToolbarItems.Clear();
				foreach (var item in obj.ToolbarItems)
				{
					ToolbarItems.Add(item);
				}
				var firstItem = ToolbarItems.FirstOrDefault();
				// An empty item list leaves the toolbar empty.
				if (firstItem != null)
				{
					firstItem.Order = ToolbarItemOrder.Primary;
				}
			});
		}
	}
}
