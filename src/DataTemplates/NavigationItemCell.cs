/*
 * Builds one menu row in code: an image 32 units wide and a vertically centred label, side by
 * side. Both are bound by property name to the row's item, so each row shows the Image and Text of
 * the NavigationItem in its binding context.
 */
using Xamarin.Forms;
using XMusicsLyrics.ViewModels;

namespace XMusicsLyrics.DataTemplates
{
    /// <summary>
    /// A row of the menu: the item's image and text.
    /// </summary>
    public class NavigationItemCell : ViewCell
    {
        public NavigationItemCell()
        {
            var image = new Image { WidthRequest = 32 };
            image.SetBinding(Image.SourceProperty, nameof(NavigationItem.Image));

            var label = new Label { VerticalOptions = LayoutOptions.Center };
            label.SetBinding(Label.TextProperty, nameof(NavigationItem.Text));

            View = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 0),
                Children = { image, label }
            };
        }
    }
}
