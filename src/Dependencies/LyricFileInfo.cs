using System;

namespace XMusicsLyrics.Dependencies
{
    /// <summary>
    /// One saved lyric of the library.
    /// </summary>
    public class LyricFileInfo
    {
        public string Title { get; set; }
        public string Path { get; set; }
        public DateTime Created { get; set; }
    }
}
