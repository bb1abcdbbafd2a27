// Stand-in for Prism (not served here): alerts and action sheets on the page on screen.
using System;
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Services
{
    /// <summary>Shows alerts and action sheets on the page on screen.</summary>
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);

        /// <summary>Shows the buttons and runs the chosen one's action (the cancel one's when dismissed).</summary>
        Task DisplayActionSheetAsync(string title, params IActionSheetButton[] buttons);
    }

    /// <summary>A button of an action sheet.</summary>
    public interface IActionSheetButton
    {
        string Text { get; }

        bool IsCancel { get; }

        bool IsDestroy { get; }

        Action Action { get; }
    }

    /// <summary>An action sheet button made by one of the Create methods.</summary>
    public class ActionSheetButton : IActionSheetButton
    {
        private ActionSheetButton(string text, Action action, bool isCancel) => (Text, Action, IsCancel) = (text, action, isCancel);

        public string Text { get; }

        public bool IsCancel { get; }

        public bool IsDestroy => false;

        public Action Action { get; }

        public static IActionSheetButton CreateButton(string text, Action action) => new ActionSheetButton(text, action, false);

        public static IActionSheetButton CreateCancelButton(string text, Action action) => new ActionSheetButton(text, action, true);
    }

    internal sealed class PageDialogService : IPageDialogService
    {
        private readonly Application _application;

        internal PageDialogService(Application application) => _application = application;

        public Task DisplayAlertAsync(string title, string message, string cancelButton) =>
            TopPage()?.DisplayAlert(title, message, cancelButton) ?? Task.CompletedTask;

        public async Task DisplayActionSheetAsync(string title, params IActionSheetButton[] buttons)
        {
            var page = TopPage();
            if (page == null)
                return;
            buttons = (buttons ?? new IActionSheetButton[0]).Where(b => b != null).ToArray();
            var cancel = buttons.FirstOrDefault(b => b.IsCancel);
            var destroy = buttons.FirstOrDefault(b => b.IsDestroy);
            var others = buttons.Where(b => !b.IsCancel && !b.IsDestroy).Select(b => b.Text).ToArray();
            var chosen = await page.DisplayActionSheet(title, cancel?.Text, destroy?.Text, others);
            var button = chosen == null ? cancel : buttons.FirstOrDefault(b => b.Text == chosen);
            button?.Action?.Invoke();
        }

        /// <summary>MainPage, then the shown Detail or menu, then a NavigationPage's current page.</summary>
        private Page TopPage()
        {
            var page = _application.MainPage;
            for (var inner = page; inner != null; inner = PageNavigator.ShownChild(inner, true))
                page = inner;
            return page;
        }
    }
}
