// Stands in for the lyrics sites (PhoneLyrics, AZLyrics, SongLyrics) and the suggest service.
using System.Net;
using System.Text;

namespace LyricsSites
{
    /// <summary>The markup of each site's search and song pages, as the app's parsers read it.</summary>
    internal static class Pages
    {
        private static string E(string s) => WebUtility.HtmlEncode(s);

        private static string Doc(string title, string body) =>
            $"<!DOCTYPE html>\n<html>\n<head><meta charset=\"utf-8\"><title>{E(title)}</title></head>\n<body>\n{body}\n</body>\n</html>\n";

        /// <summary>Lines joined by "&lt;br&gt;" and a newline; an empty line is a verse break.</summary>
        private static string Lines(Song song) => string.Join("<br>\n", song.Lyrics.Select(E));

        public static string PhoneLyricsPath(Song s) => $"/phonelyrics/{s.Id}";
        public static string AzLyricsPath(Song s) => $"/azlyrics/{s.Id}.html";
        public static string SongLyricsPath(Song s) => $"/songlyrics/{s.Id}/";

        // PhoneLyrics: #mainct, then the first li holds the "list" divs (search) or the lyrics.
        public static string PhoneLyricsSearch(string query, IEnumerable<Song> songs)
        {
            var items = new StringBuilder();
            foreach (var s in songs)
                items.Append($"<div class=\"list\"><a href=\"{PhoneLyricsPath(s)}\">{E(s.Artist)} - {E(s.Title)}</a></div>\n");
            return Doc("PhoneLyrics search", $"<div id=\"mainct\">\n<ul>\n<li>\n<h2>Results for {E(query)}</h2>\n{items}</li>\n</ul>\n</div>");
        }

        // The first text line (the heading) is dropped by the parser; it cuts at the writers line,
        // the © line and the image's parent.
        public static string PhoneLyricsSong(Song s) => Doc($"{s.Artist} - {s.Title}",
            $"<div id=\"mainct\">\n<ul>\n<li>\n<h1>{E(s.Artist)} - {E(s.Title)} lyrics</h1>\n{Lines(s)}<br>\n"
            + $"Song writer(s): {E(s.Writers)}<br>\n© Invented Records<br>\n"
            + "<div class=\"share\"><img src=\"/img/share.png\" alt=\"share\"></div>\n<p>More songs</p>\n</li>\n</ul>\n</div>");

        // AZLyrics: the table's first row is a heading the parser skips; each row then has the
        // artist in its link and the title in its last b.
        public static string AzLyricsSearch(string baseUrl, IEnumerable<Song> songs)
        {
            var rows = new StringBuilder("<tr><td><b>Song results:</b></td></tr>\n");
            var i = 0;
            foreach (var s in songs)
                rows.Append($"<tr><td class=\"text-left visitedlyr\">{++i}. <a href=\"{baseUrl}{AzLyricsPath(s)}\">{E(s.Artist)}</a> - <b>{E(s.Title)}</b><br></td></tr>\n");
            return Doc("AZLyrics search", "<div class=\"container main-page\">\n<div class=\"row\">\n<div class=\"col-xs-12 text-center\">\n"
                + $"<div class=\"panel\">\n<table class=\"table table-condensed\">\n{rows}</table>\n</div>\n</div>\n</div>\n</div>");
        }

        // The lyrics are the last attribute-less div of the centred column.
        public static string AzLyricsSong(Song s) => Doc($"{s.Artist} - {s.Title}",
            "<div class=\"container main-page\">\n<div class=\"row\">\n<div class=\"col-xs-12 col-lg-8 text-center\">\n"
            + $"<div class=\"lyricsh\"><h2><b>{E(s.Artist)} Lyrics</b></h2></div>\n<b>\"{E(s.Title)}\"</b>\n"
            + $"<div>\n{Lines(s)}</div>\n<div class=\"noprint\">Writer(s): {E(s.Writers)}</div>\n</div>\n</div>\n</div>");

        // SongLyrics: each serpresult has a thumbnail link whose img alt is the title, and an h3
        // link holding the artist.
        public static string SongLyricsSearch(string baseUrl, IEnumerable<Song> songs)
        {
            var items = new StringBuilder();
            foreach (var s in songs)
            {
                var href = baseUrl + SongLyricsPath(s);
                items.Append($"<div class=\"serpresult\">\n<a href=\"{href}\"><img src=\"/img/thumb.png\" alt=\"{E(s.Title)}\"></a>\n"
                    + $"<h3><a href=\"{href}\">{E(s.Artist)}</a></h3>\n</div>\n");
            }
            return Doc("SongLyrics search", $"<div id=\"wrapper\">\n<div class=\"wrapper-inner\">\n<div class=\"coltwo-wide-2\">\n{items}</div>\n</div>\n</div>");
        }

        public static string SongLyricsSong(Song s) => Doc($"{s.Artist} - {s.Title}",
            "<div id=\"wrapper\">\n<div class=\"wrapper-inner\">\n<div id=\"colone-container\">\n<div class=\"col-one col-one-leftad\">\n"
            + $"<h1>{E(s.Title)} Lyrics</h1>\n<div id=\"songLyricsContainer\">\n<div id=\"songLyricsDiv-outer\">\n"
            + $"<p id=\"songLyricsDiv\" class=\"songLyricsV14 iComment-text\">{Lines(s)}</p>\n</div>\n</div>\n</div>\n</div>\n</div>\n</div>");
    }
}
