// Stand-in for the phone's renderers: draws the page on top, or a dialog, as lines of text and numbers what can be tapped.
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public sealed partial class Screen
    {
        /// <summary>A numbered element of the last screen; list rows also keep their list and place.</summary>
        sealed class Target
        {
            public object Element;
            public ListView List;
            public int Group;
            public int Index;
        }

        readonly List<Target> _targets = new List<Target>();

        void Line(string text) => _output.WriteLine(text);

        void Numbered(Target target, string text, bool enabled)
        {
            _targets.Add(target);
            Line($"[{_targets.Count}] {text}{(enabled ? "" : " (disabled)")}");
        }

        /// <summary>Prints the page on top: title, toolbar items, then the content depth-first.</summary>
        void Draw()
        {
            _targets.Clear();
            var page = TopPage(RootPage());
            Line("");
            Line($"== {page?.Title} ==");
            if (page == null)
                return;
            foreach (var item in page.ToolbarItems.ToList())
                Numbered(new Target { Element = item }, $"{item.Text} (toolbar)", item.IsEnabled);
            if (page is ContentPage content)
                Walk(content.Content);
        }

        void DrawDialog(object dialog)
        {
            _targets.Clear();
            Line("");
            if (dialog is AlertArguments alert)
            {
                Line($"== Alert: {alert.Title} ==");
                if (!string.IsNullOrEmpty(alert.Message))
                    Line(alert.Message);
            }
            else
                Line($"== Action sheet: {((ActionSheetArguments)dialog).Title} ==");
            var buttons = DialogButtons(dialog);
            // Dialog buttons are numbered from 1 and the page's targets are cleared, so typed
            // numbers go to the dialog; Android keeps the page drawn under the dialog.
            for (int i = 0; i < buttons.Count; i++)
                Line($"[{i + 1}] {buttons[i]}");
        }

        void Walk(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    if (!string.IsNullOrEmpty(text))
                        Line(text);
                    break;
                case Button button:
                    Numbered(new Target { Element = button }, button.Text, button.IsEnabled);
                    break;
                case InputView entry:
                    Numbered(new Target { Element = entry },
                        string.IsNullOrEmpty(entry.Text) ? $"entry: ({entry.Placeholder})" : $"entry: {entry.Text}", entry.IsEnabled);
                    break;
                case Stepper stepper:
                    Numbered(new Target { Element = stepper }, $"stepper: {stepper.Value}", stepper.IsEnabled);
                    break;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        Line("(busy)");
                    break;
                case ListView list:
                    WalkRows(list);
                    break;
                // Views other than the cases above, such as images, switches or pickers, print
                // nothing and get no number here, whereas Android's renderers draw every visible
                // view.
                case ILayoutController layout:
                    foreach (var child in layout.Children.ToList())
                        Walk(child);
                    break;
            }
        }

        // Rows are the ListView's own cells (its template applied to each item), so a tap reaches ItemTapped.
        void WalkRows(ListView list)
        {
            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            // Every row is numbered as group 0 of the flat templated list, so a grouped ListView
            // is not laid out here the way Android lays it out.
            for (int i = 0; i < rows.Count; i++)
                Row(list, 0, i, rows[i]);
        }

        void Row(ListView list, int group, int index, Cell cell)
        {
            var text = string.Join(" | ", Texts(cell));
            Numbered(new Target { Element = cell, List = list, Group = group, Index = index },
                text.Length > 0 ? text : "(row)", list.IsEnabled && cell.IsEnabled);
        }

        /// <summary>The texts inside a cell or view, for a row drawn on one line.</summary>
        static IEnumerable<string> Texts(Element element)
        {
            IEnumerable<string> found;
            switch (element)
            {
                case VisualElement visual when !visual.IsVisible: found = Enumerable.Empty<string>(); break;
                case TextCell textCell: found = new[] { textCell.Text, textCell.Detail }; break;
                case ViewCell viewCell: found = Texts(viewCell.View); break;
                case Label label: found = new[] { LabelText(label) }; break;
                case Button button: found = new[] { button.Text }; break;
                case InputView entry: found = new[] { entry.Text }; break;
                case ILayoutController layout: found = layout.Children.SelectMany(Texts).ToList(); break;
                default: found = Enumerable.Empty<string>(); break;
            }
            return found.Where(t => !string.IsNullOrEmpty(t));
        }

        static string LabelText(Label label)
            => label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
    }
}
