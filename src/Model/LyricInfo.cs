/*
 * Describes one lyric entry, either a search result or a saved item, with its title, link,
 * provider, file path and creation time. It also derives a fixed icon and a localized "saved on"
 * label.
 */
using System;
using System.Globalization;

namespace XMusicsLyrics.Model
{
    public class LyricInfo
    {
        private string _title;

        public string Title
        {
            get { return _title; }
            // The value is trimmed on every set, so surrounding whitespace in scraped titles never
            // reaches the UI.
            internal set { _title = value.Trim(); }
        }

        public Xamarin.Forms.ImageSource Icon
        {
            // Each read creates a new image source from the same bundled file.
            get { return Xamarin.Forms.ImageSource.FromFile("ic_launcher.png"); }
        }

        public string Path { get; internal set; }
        public DateTime Created { get; internal set; }

        public string Link { get; set; }

        public LyricProvider Provider { get; set; }
        public bool IsLocal { get; internal set; }

        public string CreatedOn
        {
            get
            {
                // "d" is the short date pattern of the UI culture, placed after the localized
                // SavedOn prefix and a space.
                return Strings.AppResources.SavedOn + " " + Created.ToString("d", CultureInfo.CurrentUICulture);
            }
        }
    }
}
