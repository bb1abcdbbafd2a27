using System.Collections.Generic;

namespace XMusicsLyrics.Dependencies
{
    /// <summary>
    /// The library of saved lyrics.
    /// </summary>
    public interface ILyricManager
    {
        IList<LyricFileInfo> GetLibraryFiles();

        void SaveFile(string title, string text);

        string ReadFile(string path);
    }
}
