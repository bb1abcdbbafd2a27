/*
 * A plain holder that pairs a lyric's title with its full text.
 */
namespace XMusicsLyrics.Model
{
    public class Lyric
    {
        public string Title { get; set; }
        public string Text { get; set; }
    }
}
