using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace XMusicsLyrics.Dependencies
{
    /// <summary>
    /// Keeps one file per saved lyric in a folder under the user's local application data. The
    /// file name is the escaped title, so the title comes back as it was saved, line break included.
    /// </summary>
    public class LyricManager : ILyricManager
    {
        private const string Extension = ".txt";

        private static string LibraryFolder => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            nameof(XMusicsLyrics), "Library");

        public IList<LyricFileInfo> GetLibraryFiles()
        {
            if (!Directory.Exists(LibraryFolder))
                return new List<LyricFileInfo>();

            return Directory.GetFiles(LibraryFolder, "*" + Extension)
                .Select(path => new LyricFileInfo
                {
                    Title = Uri.UnescapeDataString(Path.GetFileNameWithoutExtension(path)),
                    Path = path,
                    Created = File.GetLastWriteTime(path)
                })
                .OrderBy(info => info.Title)
                .ToList();
        }

        public void SaveFile(string title, string text)
        {
            Directory.CreateDirectory(LibraryFolder);
            File.WriteAllText(Path.Combine(LibraryFolder, Uri.EscapeDataString(title) + Extension), text);
        }

        public string ReadFile(string path)
        {
            return File.ReadAllText(path);
        }
    }
}
