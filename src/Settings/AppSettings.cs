using Xamarin.Essentials;

namespace XMusicsLyrics.Settings
{
    /// <summary>
    /// The user's settings, kept across starts in the device preferences.
    /// </summary>
    public static class AppSettings
    {
        private const string FontSizeKey = nameof(FontSize);
        private const int FontSizeDefault = 14;

        /// <summary>
        /// Lyrics font size; 14 until the user sets it.
        /// </summary>
        public static int FontSize
        {
            get => Preferences.Get(FontSizeKey, FontSizeDefault);
            set => Preferences.Set(FontSizeKey, value);
        }
    }
}
