using Xamarin.Forms;

namespace XMusicsLyrics.Controls
{
    /// <summary>
    /// A toolbar item that leaves its page's toolbar while IsVisible is false and comes back when
    /// it is true again.
    /// </summary>
    public class HideableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(
            nameof(IsVisible), typeof(bool), typeof(HideableToolbarItem), true,
            propertyChanged: (bindable, oldValue, newValue) => ((HideableToolbarItem)bindable).OnIsVisibleChanged());

        private Page _page;

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent is Page page)
                _page = page;
        }

        /// <summary>
        /// Posted, because the page may be walking its toolbar items when the binding changes.
        /// </summary>
        private void OnIsVisibleChanged()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_page == null)
                    return;
                if (!IsVisible)
                    _page.ToolbarItems.Remove(this);
                else if (!_page.ToolbarItems.Contains(this))
                    _page.ToolbarItems.Add(this);
            });
        }
    }
}
