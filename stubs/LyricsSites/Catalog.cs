// Stands in for the lyrics sites (PhoneLyrics, AZLyrics, SongLyrics) and the suggest service.
using System.Text.Json;

namespace LyricsSites
{
    /// <summary>One invented song of the catalog and the sites that carry it.</summary>
    public sealed class Song
    {
        public string Id { get; set; } = "";
        public string Artist { get; set; } = "";
        public string Title { get; set; } = "";
        public string Writers { get; set; } = "";
        public string[] Sites { get; set; } = [];
        public string[] Lyrics { get; set; } = [];

        /// <summary>The lyrics as the parsers give them back: lines joined by "\n".</summary>
        public string Text => string.Join("\n", Lyrics);

        public bool On(string site) => Sites.Contains(site, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>The songs shipped in catalog.json, with the searches the sites do on them.</summary>
    public sealed class Catalog
    {
        public const string PhoneLyrics = "phonelyrics", AzLyrics = "azlyrics", SongLyrics = "songlyrics";

        public IReadOnlyList<Song> Songs { get; }

        private Catalog(IReadOnlyList<Song> songs) => Songs = songs;

        /// <summary>Reads the catalog embedded in this assembly.</summary>
        public static Catalog Load()
        {
            using var stream = typeof(Catalog).Assembly.GetManifestResourceStream("LyricsSites.catalog.json")
                ?? throw new InvalidOperationException("catalog.json is not embedded");
            using var doc = JsonDocument.Parse(stream);
            var songs = doc.RootElement.GetProperty("songs")
                .Deserialize<Song[]>(new JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? [];
            return new Catalog(songs);
        }

        /// <summary>Songs on the site whose artist or title holds every word of the query.</summary>
        public List<Song> Search(string site, string? query)
        {
            var words = (query ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (words.Length == 0) return [];
            return Songs.Where(s => s.On(site) && words.All(w =>
                (s.Artist + " " + s.Title).Contains(w, StringComparison.OrdinalIgnoreCase))).ToList();
        }

        /// <summary>Titles and artists that start with, then those that contain, the typed text.</summary>
        public List<string> Suggest(string? typed)
        {
            var text = (typed ?? "").Trim();
            if (text.Length == 0) return [];
            var names = Songs.SelectMany(s => new[] { s.Title, s.Artist }).Distinct().ToList();
            return names.Where(n => n.StartsWith(text, StringComparison.OrdinalIgnoreCase))
                .Concat(names.Where(n => n.Contains(text, StringComparison.OrdinalIgnoreCase)))
                .Distinct().ToList();
        }
    }
}
