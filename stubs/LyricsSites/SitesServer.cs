// Stands in for the lyrics sites (PhoneLyrics, AZLyrics, SongLyrics) and the suggest service.
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Web;

namespace LyricsSites
{
    /// <summary>Serves the sites on http://127.0.0.1:{port}/ until disposed.</summary>
    public sealed class SitesServer : IDisposable
    {
        private readonly HttpListener _listener = new();
        private readonly Catalog _catalog = Catalog.Load();

        /// <summary>Starts listening at once on 127.0.0.1 and the given port.</summary>
        public SitesServer(int port)
        {
            // Listens on the loopback address only, unlike the public lyrics sites it stands in
            // for, so only clients on this machine can reach it.
            BaseUrl = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            _ = Task.Run(LoopAsync);
        }

        /// <summary>"http://127.0.0.1:{port}", with no trailing slash.</summary>
        public string BaseUrl { get; }

        /// <summary>Gets one line per request when set.</summary>
        internal Action<string>? Log { get; set; }

        public void Dispose()
        {
            try { _listener.Close(); } catch (ObjectDisposedException) { }
        }

        private async Task LoopAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception e) when (e is HttpListenerException or ObjectDisposedException or InvalidOperationException) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            int status;
            try
            {
                (status, var type, var body) = Route(request);
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = type;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes);
            }
            catch (Exception e)
            {
                status = 500;
                try { context.Response.StatusCode = 500; } catch (InvalidOperationException) { }
                Log?.Invoke($"error: {e.Message}");
            }
            finally
            {
                try { context.Response.Close(); } catch (Exception) { }
            }
            Log?.Invoke($"{request.HttpMethod} {request.RawUrl} -> {status}");
        }

        private (int, string, string) Route(HttpListenerRequest request)
        {
            const string html = "text/html; charset=utf-8";
            var raw = request.RawUrl ?? "/";
            var q = raw.IndexOf('?');
            var path = q < 0 ? raw : raw[..q];
            // The app sends query strings URL-encoded ('+' for spaces).
            var query = HttpUtility.ParseQueryString(q < 0 ? "" : raw[(q + 1)..]);
            var post = request.HttpMethod == "POST";
            var host = $"{request.Url?.Scheme ?? "http"}://{request.Headers["Host"] ?? request.Url?.Authority}";

            switch (path)
            {
                case "/data/search.php" when post:
                    var plQuery = Form(request)["query"] ?? "";
                    return (200, html, Pages.PhoneLyricsSearch(plQuery, _catalog.Search(Catalog.PhoneLyrics, plQuery)));
                case "/search.php" when post:
                    return (200, html, Pages.AzLyricsSearch(host, _catalog.Search(Catalog.AzLyrics, Form(request)["query"])));
                case "/index.php" when !post && query["section"] == "search":
                    return (200, html, Pages.SongLyricsSearch(host, _catalog.Search(Catalog.SongLyrics, query["searchW"])));
                case "/complete/search" when !post:
                    var typed = query["q"] ?? "";
                    return (200, "application/json; charset=utf-8", JsonSerializer.Serialize(new object[] { typed, _catalog.Suggest(typed) }));
            }

            if (!post)
            {
                foreach (var s in _catalog.Songs)
                {
                    if (path == Pages.PhoneLyricsPath(s) && s.On(Catalog.PhoneLyrics)) return (200, html, Pages.PhoneLyricsSong(s));
                    if (path == Pages.AzLyricsPath(s) && s.On(Catalog.AzLyrics)) return (200, html, Pages.AzLyricsSong(s));
                    if (path == Pages.SongLyricsPath(s) && s.On(Catalog.SongLyrics)) return (200, html, Pages.SongLyricsSong(s));
                }
            }
            return (404, html, "<!DOCTYPE html>\n<html><body><h1>404 Not Found</h1></body></html>\n");
        }

        private static NameValueCollection Form(HttpListenerRequest request)
        {
            using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
            return HttpUtility.ParseQueryString(reader.ReadToEnd());
        }
    }
}
