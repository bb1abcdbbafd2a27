// Stand-in for the phone (Xamarin.Forms Android platform, its activity and renderers): loads the app, shows pages on a text screen and takes typed lines as taps.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>The stand-in phone: runs an app and shows its screens as text, reading typed lines as input.</summary>
    public sealed partial class Screen
    {
        static readonly TimeSpan IdleLimit = TimeSpan.FromSeconds(15);
        const string Hint = "? type N (tap), N text (type into entry / set stepper), menu, back, push Title|Message or quit";

        readonly TextReader _input;
        readonly TextWriter _output;
        readonly ConcurrentQueue<object> _dialogs = new ConcurrentQueue<object>();
        MainLoop _loop;
        PlatformServices _services;
        Application _app;
        List<Page> _shown = new List<Page>();
        bool _ended;

        /// <summary>Creates a phone that reads typed lines from <paramref name="input"/> and shows screens on <paramref name="output"/>.</summary>
        public Screen(TextReader input, TextWriter output)
        {
            _input = input;
            _output = output;
        }

        /// <summary>
        /// Runs the phone on the calling thread: sets up platform services and the loop, creates the app with
        /// createApp, starts it, then prints screens and reads lines until quit / end of input / unhandled back
        /// at root. Returns when done; leaves no subscriptions behind.
        /// </summary>
        public void Run(Func<Application> createApp)
        {
            var previousContext = SynchronizationContext.Current;
            _loop = new MainLoop();
            _services = new PlatformServices(_loop);
            _shown = new List<Page>();
            _ended = false;
            while (_dialogs.TryDequeue(out _)) { }
            SynchronizationContext.SetSynchronizationContext(_loop);
            Device.PlatformServices = _services;
            // Screen size, scale and portrait orientation are fixed values in PhoneInfo rather
            // than read from a device.
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Ticker.SetDefault(null);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => ShowDialog(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => ShowDialog(args));
            try
            {
                _app = createApp();
                Application.Current = _app;
                _app.SendStart();
                SyncPages();
                while (true)
                {
                    // A real phone sets no such limit; here, after 15 seconds with work still
                    // running and nothing queued, the screen prints a note and draws anyway.
                    if (!_loop.Settle(() => !_dialogs.IsEmpty || _services.QuitRequested, SyncPages, IdleLimit))
                        _output.WriteLine("(the app is still busy)");
                    if (_ended || _services.QuitRequested)
                        break;
                    if (_dialogs.TryPeek(out var dialog))
                        DrawDialog(dialog);
                    else
                        Draw();
                    _output.Flush();
                    var line = _input.ReadLine();
                    if (line == null)
                        break;
                    _output.WriteLine("> " + line);
                    if (!Handle(line.TrimEnd('\r', '\n')))
                        break;
                    SyncPages();
                }
            }
            catch (Exception ex)
            {
                _output.WriteLine($"!! the app crashed: {ex.GetType().Name}: {ex.Message}");
                throw;
            }
            finally
            {
                _output.Flush();
                MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
                MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
                _loop.Close();
                _services.StopAll();
                SynchronizationContext.SetSynchronizationContext(previousContext);
            }
        }

        void ShowDialog(object args)
        {
            // Dialogs wait in a queue and are shown one at a time, oldest first, while Android
            // opens each dialog as soon as its message arrives.
            _dialogs.Enqueue(args);
            _loop.Wake();
        }

        /// <summary>The page the screen shows, at the root: the app's MainPage.</summary>
        Page RootPage() => _app?.MainPage;

        static Page TopPage(Page page)
        {
            switch (page)
            {
                case FlyoutPage menu: return TopPage(menu.IsPresented ? menu.Flyout : menu.Detail);
                case NavigationPage navigation: return TopPage(navigation.CurrentPage);
                default: return page;
            }
        }

        // The pages on screen, outer first: what Android's renderers would have attached.
        static void AddShown(Page page, List<Page> pages)
        {
            if (page == null)
                return;
            pages.Add(page);
            switch (page)
            {
                case FlyoutPage menu:
                    if (menu.IsPresented)
                        AddShown(menu.Flyout, pages);
                    AddShown(menu.Detail, pages);
                    break;
                case NavigationPage navigation: AddShown(navigation.CurrentPage, pages); break;
            }
        }

        // Every page that has a renderer on Android gets IsPlatformEnabled (so dialogs and the like are sent at once).
        static void EnablePages(Page page)
        {
            if (page == null)
                return;
            page.IsPlatformEnabled = true;
            switch (page)
            {
                case FlyoutPage menu: EnablePages(menu.Flyout); EnablePages(menu.Detail); break;
                case NavigationPage navigation: foreach (var p in navigation.Navigation.NavigationStack) EnablePages(p); break;
            }
        }

        /// <summary>Sends Disappearing / Appearing to the pages that went off / came on the screen.</summary>
        void SyncPages()
        {
            // Android's page renderers send Appearing as a page is attached to the window; here
            // the shown pages are compared after each step of the loop instead, repeated up to 20
            // times while those events change which pages show.
            for (int round = 0; round < 20; round++)
            {
                var main = _app?.MainPage;
                var now = new List<Page>();
                EnablePages(main);
                AddShown(RootPage(), now);
                var gone = _shown.Where(p => !now.Contains(p)).Reverse().ToList();
                var came = now.Where(p => !_shown.Contains(p)).ToList();
                if (gone.Count == 0 && came.Count == 0)
                    return;
                _shown = now;
                foreach (var page in gone)
                    page.SendDisappearing();
                foreach (var page in came)
                    page.SendAppearing();
            }
        }

        /// <summary>Carries out one typed line; false ends the run.</summary>
        bool Handle(string line)
        {
            var command = line.Trim();
            if (_dialogs.TryPeek(out var dialog))
                return Answer(dialog, command);
            if (command.Length == 0)
                return true;
            if (command == "quit")
                return false;
            if (command == "menu")
            {
                if (RootPage() is FlyoutPage menu)
                    menu.IsPresented = true;
                else
                    _output.WriteLine("? this screen has no menu");
                return true;
            }
            if (command == "back")
                return Back();
            if (command == "push" || command.StartsWith("push ", StringComparison.Ordinal))
            {
                var text = command.Length > 4 ? command.Substring(5) : "";
                var bar = text.IndexOf('|');
                Microsoft.AppCenter.Push.Push.Deliver(bar < 0 ? text : text.Substring(0, bar), bar < 0 ? "" : text.Substring(bar + 1));
                return true;
            }
            var trimmed = line.TrimStart();
            var space = trimmed.IndexOf(' ');
            var number = space < 0 ? trimmed : trimmed.Substring(0, space);
            if (!int.TryParse(number, NumberStyles.None, CultureInfo.InvariantCulture, out var n))
            {
                _output.WriteLine(Hint);
                return true;
            }
            if (n < 1 || n > _targets.Count)
            {
                _output.WriteLine($"? there is no [{n}] on this screen");
                return true;
            }
            Act(_targets[n - 1], n, space < 0 ? null : trimmed.Substring(space + 1));
            return true;
        }

        /// <summary>The back button, as Android's activity passes it to the Forms platform.</summary>
        bool Back()
        {
            var main = _app.MainPage;
            // The open drawer closes first (the menu renderer takes the key).
            if (main is FlyoutPage menu && menu.IsPresented)
            {
                menu.IsPresented = false;
                return true;
            }
            if (main != null && main.SendBackButtonPressed())
                return true;
            _output.WriteLine("(back at the root: the app closes)");
            _ended = true;
            return false;
        }

        /// <summary>Taps or types into the numbered element.</summary>
        void Act(Target target, int n, string text)
        {
            var element = target.Element;
            // A tap on a disabled element prints a note, where Android simply ignores the touch.
            var enabled = element is VisualElement visual ? visual.IsEnabled && target.List?.IsEnabled != false
                : !(element is MenuItem item) || item.IsEnabled;
            if (!enabled)
            {
                _output.WriteLine($"? [{n}] is disabled");
                return;
            }
            switch (element)
            {
                case InputView entry when text != null && !entry.IsReadOnly:
                    entry.Text = text;
                    return;
                case Stepper stepper when text != null:
                    if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                        stepper.Value = value;
                    else
                        _output.WriteLine($"? [{n}] takes a number");
                    return;
                case Button button when text == null:
                    ((IButtonController)button).SendClicked();
                    return;
                case MenuItem menuItem when text == null:
                    ((IMenuItemController)menuItem).Activate();
                    return;
                case Cell cell when text == null:
                    target.List.NotifyRowTapped(target.Group, target.Index, cell);
                    return;
                case InputView _:
                case Stepper _:
                    _output.WriteLine($"? type {n} followed by the text or value");
                    return;
                default:
                    _output.WriteLine($"? [{n}] is tapped with {n} alone");
                    return;
            }
        }

        /// <summary>Picks a dialog button: the line is its number (or back, which cancels it).</summary>
        bool Answer(object dialog, string command)
        {
            if (command == "quit")
                return false;
            var buttons = DialogButtons(dialog);
            int n = 0;
            if (command != "back" && !(int.TryParse(command, NumberStyles.None, CultureInfo.InvariantCulture, out n) && n >= 1 && n <= buttons.Count))
            {
                _output.WriteLine($"? type the number of a button (1 to {buttons.Count}) or back");
                return true;
            }
            _dialogs.TryDequeue(out _);
            if (dialog is AlertArguments alert)
                alert.SetResult(n == 1 && alert.Accept != null);
            else
                ((ActionSheetArguments)dialog).SetResult(n == 0 ? null : buttons[n - 1]);
            return true;
        }

        static List<string> DialogButtons(object dialog)
        {
            var buttons = new List<string>();
            if (dialog is AlertArguments alert)
                buttons.AddRange(new[] { alert.Accept, alert.Cancel });
            else if (dialog is ActionSheetArguments sheet)
            {
                buttons.Add(sheet.Destruction);
                buttons.AddRange(sheet.Buttons ?? Enumerable.Empty<string>());
                buttons.Add(sheet.Cancel);
            }
            buttons.RemoveAll(b => b == null);
            return buttons;
        }
    }
}
