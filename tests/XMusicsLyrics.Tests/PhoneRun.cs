using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using LyricsSites;
using Program = XMusicsLyrics.Host.Program;
using Xamarin.Forms;
using Xunit;
using XMusicsLyrics.Host;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XMusicsLyrics.Tests
{
    /// <summary>
    /// Starts the app as the host does, on the stand-in phone, against the sites stand-in on a
    /// free loopback port, with a folder of its own for the user's data. Each step answers the
    /// screen on show with the next typed line.
    /// </summary>
    public sealed class PhoneRun : IDisposable
    {
        private readonly StringWriter _output = new StringWriter();
        private readonly StringWriter _errors = new StringWriter();
        private readonly TextWriter _outputWriter;
        private readonly TextWriter _errorsWriter;
        private readonly TextWriter _consoleOut = Console.Out;
        private readonly TextWriter _consoleError = Console.Error;

        public PhoneRun()
        {
            Sites = new SitesServer(FreePort());
            Environment.SetEnvironmentVariable(Program.SitesSetting, Sites.BaseUrl);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            _outputWriter = TextWriter.Synchronized(_output);
            _errorsWriter = TextWriter.Synchronized(_errors);
            Console.SetOut(_outputWriter);
            Console.SetError(_errorsWriter);
        }

        public SitesServer Sites { get; }

        public string Output => Read(_outputWriter, _output);

        public string Errors => Read(_errorsWriter, _errors);

        /// <summary>
        /// Runs the app until the steps are done; gives the whole transcript.
        /// </summary>
        public string Run(params Func<string, string>[] steps)
        {
            Program.Run(new ScriptReader(steps, () => Output), _outputWriter);
            return Output;
        }

        /// <summary>
        /// Waits for a line that App Center's stand-in writes from a background task.
        /// </summary>
        public string Tracked(string text)
        {
            for (int i = 0; i < 50 && !Errors.Contains(text); i++)
                Thread.Sleep(100);
            return Errors;
        }

        /// <summary>
        /// Puts a server that answers every request with 500 in the place of the sites stand-in.
        /// </summary>
        public HttpListener FailRequests()
        {
            Sites.Dispose();
            var listener = new HttpListener();
            listener.Prefixes.Add(Sites.BaseUrl + "/");
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = listener.GetContext();
                        context.Response.StatusCode = 500;
                        context.Response.Close();
                    }
                }
                catch (HttpListenerException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
            return listener;
        }

        public static Func<string, string> Line(string line) => screen => line;

        /// <summary>
        /// Taps the numbered element that shows the text.
        /// </summary>
        public static Func<string, string> Tap(string text) => screen =>
        {
            var at = screen.LastIndexOf(text, StringComparison.Ordinal);
            Assert.True(at >= 0, $"'{text}' is not on the screen:\n{screen}");
            return Regex.Matches(screen.Substring(0, at), @"\[(\d+)\]").Last().Groups[1].Value;
        };

        public static Func<string, string> Type(string element, string text) => screen => Tap(element)(screen) + " " + text;

        /// <summary>
        /// Looks at the screen, or at the app on the main thread, without typing a line.
        /// </summary>
        public static Func<string, string> Check(Action<string> check) => screen =>
        {
            check(screen);
            return null;
        };

        /// <summary>
        /// The page on top: the menu's Detail, then a NavigationPage's current page.
        /// </summary>
        public static Page TopPage()
        {
            var page = Application.Current.MainPage;
            if (page is MasterDetailPage menu)
                page = menu.Detail;
            return page is NavigationPage navigation ? navigation.CurrentPage : page;
        }

        public void Dispose()
        {
            Sites.Dispose();
            Console.SetOut(_consoleOut);
            Console.SetError(_consoleError);
        }

        /// <summary>
        /// A synchronized writer locks itself while it writes.
        /// </summary>
        private static string Read(TextWriter synchronized, StringWriter writer)
        {
            lock (synchronized)
                return writer.ToString();
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Gives each step the screen printed since the line before.
        /// </summary>
        private sealed class ScriptReader : TextReader
        {
            private readonly Func<string, string>[] _steps;
            private readonly Func<string> _output;
            private int _next;
            private int _seen;

            public ScriptReader(Func<string, string>[] steps, Func<string> output)
            {
                _steps = steps;
                _output = output;
            }

            public override string ReadLine()
            {
                var output = _output();
                var screen = output.Substring(_seen);
                _seen = output.Length;
                while (_next < _steps.Length)
                {
                    var line = _steps[_next++](screen);
                    if (line != null)
                        return line;
                }
                return null;
            }
        }
    }
}
