/*
 * Holds one search string and its suggested terms, and renders both as a single line for display
 * or logging.
 */
using System.Collections.Generic;
using System.Linq;

namespace XMusicsLyrics.Helpers
{
    public class SuggestClass
    {
        public string Search { get; set; }

        public IEnumerable<string> Terms { get; set; }

        public override string ToString()
        {
            // Gives, for example, "Search=ab,Terms=[ab c,ab d]". Terms must be set before this
            // runs, because string.Join throws on a null sequence.
            return string.Format("Search={0},Terms=[{1}]", Search, string.Join(",", Terms));
        }
    }
}
