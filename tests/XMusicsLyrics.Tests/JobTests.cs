/*
 * Runs the whole app through PhoneRun, with a fresh run for each test. Each step gets the screen
 * printed since the previous typed line. It either answers that screen with a line (Line, Tap,
 * Type) or only asserts on it (Check, Shows). Because Shows sees only that slice of the screen, it
 * checks what the last action printed, not the whole transcript. Device lines such as toasts,
 * clipboard and e-mail are checked after Run returns, against the full output. Analytics lines are
 * read through Tracked from standard error.
 */
using System;
using Xamarin.Forms;
using Xunit;
using XMusicsLyrics.Dependencies;
using XMusicsLyrics.ViewModels;
using XMusicsLyrics.Views;
using static XMusicsLyrics.Tests.PhoneRun;

namespace XMusicsLyrics.Tests
{
    /// <summary>
    /// One test a job, each run from the start as a person runs it.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// A Check step returns null, so the reader hands the same screen to the next step. Two
        /// Shows in a row therefore look at the same slice of the screen.
        /// </summary>
        internal static Func<string, string> Shows(params string[] texts) => Check(screen =>
        {
            foreach (var text in texts)
                Assert.Contains(text, screen);
        });

        [Fact]
        public void StartShowsHomeInsideTheMenuPage()
        {
            using var phone = new PhoneRun();
            // The first step sees the start-up screen. With an empty entry, Search is printed as
            // disabled.
            phone.Run(Shows("== Home ==", "Search (disabled)"), Check(screen =>
            {
                var menu = Assert.IsType<MainPage>(Application.Current.MainPage);
                Assert.IsType<HomeView>(Assert.IsType<NavigationPage>(menu.Detail).CurrentPage);
            }));
        }

        [Fact]
        public void MenuOpensEachPageAndBackReturnsHome()
        {
            using var phone = new PhoneRun();
            // Each "back" pops the page opened from the menu off the Detail's NavigationPage,
            // which brings Home back.
            phone.Run(
                Line("menu"), Shows("Home", "Library", "Settings", "About"),
                Tap("Library"), Shows("== Library =="), Line("back"), Shows("== Home =="),
                Line("menu"), Tap("Settings"), Shows("== Settings =="), Line("back"), Shows("== Home =="),
                Line("menu"), Tap("About"), Shows("== About =="), Line("back"), Shows("== Home =="));
        }

        [Fact]
        public void SearchListsThePhoneLyricsResults()
        {
            using var phone = new PhoneRun();
            // A query of spaces only keeps Search disabled, so the app treats blank input as
            // empty.
            phone.Run(
                Type("entry:", "   "), Shows("Search (disabled)"),
                Type("entry:", "marla"), Tap("Search"), Shows("== Results ==", "Velvet Harbor", "Copper Skies"));
        }

        [Fact]
        public void NoResultOffersTheOtherServer()
        {
            using var phone = new PhoneRun();
            // "northbound" has no PhoneLyrics result. The offered button runs the same query on
            // the other site.
            phone.Run(
                Type("entry:", "northbound"), Tap("Search"), Shows("The search have no result."),
                Tap("Use other server"), Shows("== Results ==", "Northbound Static"));
        }

        [Fact]
        public void TypingListsSuggestionsAndTappingOneFillsTheQuery()
        {
            using var phone = new PhoneRun();
            // Tap uses the last place the text appears on the screen. After "ma" is typed, that
            // place is the suggestion row, not the entry, and tapping it copies its text into the
            // entry.
            phone.Run(Type("entry:", "ma"), Tap("Marla Quinn"), Shows("entry: Marla Quinn"));
        }

        [Fact]
        public void Server2ReplacesTheResultsWithSongLyricsAndHides()
        {
            using var phone = new PhoneRun();
            // After Server2 is used, its button is gone from the new screen, so the test checks
            // for its absence.
            phone.Run(
                Type("entry:", "tin orchard"), Tap("Search"), Shows("Paper Lanterns"),
                Tap("Server2"), Check(screen =>
                {
                    Assert.Contains("Glass Meadow", screen);
                    Assert.DoesNotContain("Server2", screen);
                }));
        }

        [Fact]
        public void TappingAResultShowsItsLyricsFromEachSite()
        {
            using var phone = new PhoneRun();
            // The first two backs go from lyrics to results and from results to Home. Later, one
            // back returns to the AzLyrics results, where Server2 switches to SongLyrics.
            phone.Run(
                Type("entry:", "marla"), Tap("Search"), Tap("Copper Skies"), Shows("Copper skies above the railway"),
                Line("back"), Line("back"),
                Type("entry:", "ivo renner"), Tap("Search"), Tap("Use other server"),
                Tap("Northbound Static"), Shows("Radio hums on the northbound lane"),
                Line("back"), Tap("Server2"), Tap("And Ember"), Shows("Salt upon the window glass"));
        }

        [Fact]
        public void SavedLyricsAppearInTheLibrary()
        {
            using var phone = new PhoneRun();
            // The saved date is compared in the current culture's short date format ("d").
            var output = phone.Run(
                Type("entry:", "marla"), Tap("Search"), Tap("Copper Skies"), Tap("Save"),
                Line("menu"), Tap("Library"), Shows("Copper Skies", "Saved on " + DateTime.Now.ToString("d")));
            Assert.Contains("[Toast] Saved", output);
            Assert.Contains("[Vibration] 100 ms", output);
        }

        [Fact]
        public void TheLibraryShowsTheSavedText()
        {
            using var phone = new PhoneRun();
            // This file is written before the run into the temporary XDG_DATA_HOME set by
            // PhoneRun's constructor. The Library lists it as "Copper Skies", and its page title
            // joins the two lines with a space.
            new LyricManager().SaveFile("Marla Quinn\nCopper Skies", "Words kept on the phone");
            phone.Run(
                Line("menu"), Tap("Library"), Tap("Copper Skies"),
                Shows("== Marla Quinn Copper Skies ==", "Words kept on the phone"),
                Check(screen => Assert.DoesNotContain("Save (toolbar)", screen)));
        }

        [Fact]
        public void CopyShareAndSendHandTheLyricsToTheDevice()
        {
            using var phone = new PhoneRun();
            var output = phone.Run(
                Type("entry:", "marla"), Tap("Search"), Tap("Copper Skies"),
                Tap("Copy"), Tap("Share"), Tap("Send to friends"));
            // The copied, shared and e-mailed texts all start with the lyrics' leading line break.
            // The e-mail body has two more line breaks before it.
            Assert.Contains("[Clipboard] \nCopper skies above the railway", output);
            Assert.Contains("[Toast] Copied", output);
            Assert.Contains("[Share] XMusicsLyrics | XMusicsLyrics | \nCopper skies", output);
            Assert.Contains("[E-mail] to:  | subject: XMusicsLyrics - Lyrics | body: \n\n\nCopper skies", output);
        }

        [Fact]
        public void FontSizeIsKeptAcrossStartsAndUsedByTheLyricsPage()
        {
            using var phone = new PhoneRun();
            // Both runs share one PhoneRun and so one data folder. The second start therefore
            // reads the font size 17 set in the first run.
            phone.Run(Line("menu"), Tap("Settings"), Shows("stepper: 14"), Type("stepper:", "17"), Shows("17"));
            phone.Run(
                Line("menu"), Tap("Settings"), Shows("stepper: 17"), Line("back"),
                Type("entry:", "marla"), Tap("Search"), Tap("Copper Skies"),
                Check(screen => Assert.Equal(17, ((LyricsViewModel)TopPage().BindingContext).TextFontSize)));
        }

        [Fact]
        public void AboutShowsTheAppAndItsLinks()
        {
            using var phone = new PhoneRun();
            var output = phone.Run(
                Line("menu"), Tap("About"), Shows("XMusicsLyrics", "1.0.0", "XMusicsLyrics developers", "XMusicsLyrics shows lyrics"),
                Tap("Technical support"), Tap("Rate this app"), Tap("Legal"), Shows("Terms of use", "XMusicsLyrics - " + DateTime.Now.Year));
            Assert.Contains("[E-mail] to: support@xmusicslyrics.example | subject: XMusicsLyrics - Support", output);
            Assert.Contains("[Store] market://details?id=", output);
        }

        [Fact]
        public void PushNotificationIsShownAsALocalNotification()
        {
            using var phone = new PhoneRun();
            // A "push" line carries the title and body separated by "|". They come back out as one
            // notification line.
            Assert.Contains("[Notification] Hello: World", phone.Run(Line("push Hello|World")));
        }

        [Fact]
        public void PageEventsAreTracked()
        {
            using var phone = new PhoneRun();
            phone.Run(Line("menu"), Tap("Library"));
            // Tracked polls standard error for up to five seconds (50 × 100 ms) and then returns
            // everything written there.
            var tracked = phone.Tracked("[Analytics] LibraryView");
            Assert.Contains("[Analytics] MainPage", tracked);
            Assert.Contains("[Analytics] HomeView", tracked);
            Assert.Contains("[Analytics] LibraryView", tracked);
        }
    }
}
