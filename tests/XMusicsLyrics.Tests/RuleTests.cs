using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;
using XMusicsLyrics.Helpers;
using XMusicsLyrics.Parsers;
using XMusicsLyrics.Strings;
using XMusicsLyrics.WebRequest;
using static XMusicsLyrics.Tests.JobTests;
using static XMusicsLyrics.Tests.PhoneRun;

namespace XMusicsLyrics.Tests
{
    /// <summary>
    /// The rules and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void ParsersGiveNothingOrTheirErrorTextForAPageWithoutTheirMarkup()
        {
            // The page has a "mainct" list but no result markup. PhoneLyrics' text parser gives
            // AppResources.Error for it and the literal "Error" for a bare document. The AzLyrics
            // and SongLyrics text parsers give ErrorContactSupport.
            const string page = "<html><body><div id=\"mainct\"><li>Nothing here</li></div></body></html>";
            Assert.Empty(HtmlPageParser.ParseHtmlPageResultPhoneLyrics(page));
            Assert.Empty(HtmlPageParser.ParseHtmlPageResultAzLyrics(page));
            Assert.Empty(HtmlPageParser.ParseHtmlPageResultSongLyrics(page));
            Assert.Equal(AppResources.Error, HtmlPageParser.ParseTextFromHtmlPhoneLyrics(page));
            Assert.Equal("Error", HtmlPageParser.ParseTextFromHtmlPhoneLyrics("<html></html>"));
            Assert.Equal(AppResources.ErrorContactSupport, HtmlPageParser.ParseTextFromHtmlAzLyrics(page));
            Assert.Equal(AppResources.ErrorContactSupport, HtmlPageParser.ParseTextFromHtmlSongLyrics(page));
        }

        [Fact]
        public void AzLyricsResultsSkipARowWithoutALink()
        {
            // The header row and the "More results" row have no anchor. Only the third row becomes
            // a result, with the href kept as it is written.
            const string page = "<html><body><div class=\"main-page\"><div class=\"row\"><div class=\"col\"><div class=\"panel\">"
                + "<table class=\"table\"><tr><td>Song results:</td></tr><tr><td>More results</td></tr>"
                + "<tr><td><a href=\"/northbound.html\">Ivo Renner</a> - <b>Northbound Static</b></td></tr></table></div></div></div></div></body></html>";
            Assert.Equal("/northbound.html", Assert.Single(HtmlPageParser.ParseHtmlPageResultAzLyrics(page)).Link);
        }

        [Fact]
        public void TitleCaseKeepsSpacingAndLineBreaks()
        {
            // In these examples, the double space is kept and each word is capitalised. A lone
            // "\r" becomes a space, and the "b" after it stays lower case. The NewLine is kept,
            // and the "C" after it is lowered.
            Assert.Equal("Hello  World", HtmlPageParser.TitleCaseString("hELLO  wORLD"));
            Assert.Equal("A b" + Environment.NewLine + "c", HtmlPageParser.TitleCaseString("a\rb" + Environment.NewLine + "C"));
            Assert.Null(HtmlPageParser.TitleCaseString(null));
        }

        [Fact]
        public void SuggestionsOfTheWrongShapeThrow()
        {
            var factory = new Factory();
            // A two-item array, holding the query and then the list of terms, is read as the
            // terms. A JSON object, or an array without the list, throws.
            Assert.Equal(new[] { "Marla Quinn" }, factory.Create("[\"ma\", [\"Marla Quinn\"]]").Terms);
            Assert.ThrowsAny<Exception>(() => factory.Create("{\"q\": \"ma\"}"));
            Assert.ThrowsAny<Exception>(() => factory.Create("[\"ma\"]"));
        }

        [Fact]
        public async Task ARequestThatFailsStillCompletesWithItsError()
        {
            using var phone = new PhoneRun();
            foreach (var method in new[] { HttpMethod.Get, HttpMethod.Post })
            {
                var request = new AppWebRequest(phone.Sites.BaseUrl + "/nowhere?");
                request.Parameters.Add("query", "marla");
                request.SetMethod(method);
                var args = await Complete(request);
                Assert.Equal("", args.HtmlPage);
                Assert.Equal("Not Found", args.Error.Message);
            }
        }

        [Fact]
        public async Task GetSendsTheParametersUrlEncodedWithSpacesAsPlus()
        {
            // A bare listener on a free port captures the raw URL of the request. The URL ends in
            // "?", so the encoded parameters are appended straight after it, in the order they
            // were added.
            var listener = new HttpListener();
            var port = FreePort();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var request = new AppWebRequest($"http://127.0.0.1:{port}/index.php?");
            request.Parameters.Add("searchW", "tin & orchard");
            request.Parameters.Add("section", "search");
            // Completed fires only after the response, so the request is started before the
            // listener waits. Closing the response lets it finish.
            var completed = Complete(request);
            var context = await listener.GetContextAsync();
            Assert.Equal("/index.php?searchW=tin+%26+orchard&section=search", context.Request.RawUrl);
            context.Response.Close();
            await completed;
            listener.Stop();
        }

        [Fact]
        public void AFailedSearchShowsTheErrorAlertAndSearchCanBeTriedAgain()
        {
            using var phone = new PhoneRun();
            // Disposing the 500 listener after the first run leaves the port empty for the second
            // run.
            using (phone.FailRequests())
                phone.Run(
                    Type("entry:", "marla"), Tap("Search"), Shows("An error occured. Please contact the support"),
                    Tap("Close"), Check(screen => Assert.DoesNotContain("Search (disabled)", screen)));
            // Nothing listens on the sites' port now, as when the network is down.
            phone.Run(Type("entry:", "marla"), Tap("Search"), Shows("An error occured. Please contact the support"));
        }

        [Fact]
        public void AFailedLyricsRequestShowsTheErrorAlertAndIsTracked()
        {
            using var phone = new PhoneRun();
            HttpListener failing = null;
            phone.Run(
                Type("entry:", "marla"), Tap("Search"), Check(screen => failing = phone.FailRequests()),
                Tap("Copper Skies"), Shows(AppResources.ErrorContactSupport));
            failing.Close();
            // Tracked waits for the crash report written from a background task.
            Assert.Contains("[Crashes] Exception: Internal Server Error LyricsViewModel=OnRequestError", phone.Tracked("OnRequestError"));
        }

        [Fact]
        public void Server2WithoutResultsKeepsTheResultsTheirSiteAndTheButton()
        {
            using var phone = new PhoneRun();
            // SongLyrics has nothing for "copper". The PhoneLyrics results and the Server2 button
            // stay, and a tapped result still loads from PhoneLyrics.
            phone.Run(
                Type("entry:", "copper"), Tap("Search"), Tap("Server2"), Shows("Copper Skies", "Server2"),
                Tap("Copper Skies"), Shows("Copper skies above the railway"));
        }

        private static Task<AppWebRequestEventArgs> Complete(AppWebRequest request)
        {
            // The handler is attached before MakeRequest so that an early Completed is not missed.
            // SetResult throws if the event is raised twice.
            var completed = new TaskCompletionSource<AppWebRequestEventArgs>();
            request.Completed += (sender, args) => completed.SetResult(args);
            request.MakeRequest();
            return completed.Task;
        }
    }
}
