namespace XMusicsLyrics.Model
{
    /// <summary>
    /// The web sites the lyrics come from.
    /// </summary>
    public enum LyricProvider
    {
        PhoneLyrics,
        AZLyrics,
        SongLyrics
    }
}
