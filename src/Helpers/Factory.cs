/*
 * Builds a SuggestClass from a JSON array whose element 0 is the search text and whose element 1
 * is an array of terms.
 */
using Newtonsoft.Json.Linq;
using System.Linq;

namespace XMusicsLyrics.Helpers
{
    public class Factory
    {
        public SuggestClass Create(string json)
        {
            // Input that is not a JSON array makes Parse throw. For example, ["ab",["ab c","ab
            // d"]] gives Search "ab" and two terms; any further elements are ignored.
            var array = JArray.Parse(json);
            var search = array[0].ToString();
            var terms = array[1].ToArray().Select(item => item.ToString()).ToArray();
            return new SuggestClass { Search = search, Terms = terms };
        }
    }
}
