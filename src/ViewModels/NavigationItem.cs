/*
 * Describes one menu entry: its label and image, plus a navigation command that ExecuteNavigation
 * runs with the entry's path.
 */
using Prism.Commands;

namespace XMusicsLyrics.ViewModels
{
    public class NavigationItem
    {
        public DelegateCommand<string> NavigateCommand { get; set; }

        public string CommandParameter { get; set; }

        public string Text { get; set; }

        public string Image { get; set; }

        internal void ExecuteNavigation()
        {
            NavigateCommand.Execute(CommandParameter);
        }
    }
}
