// Stand-in for App Center Analytics (not served here): each event is one line on standard error.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>
    /// Tracks events by writing them to standard error.
    /// </summary>
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            System.Console.Error.WriteLine($"[Analytics] {name}{Format(properties)}");
        }

        internal static string Format(IDictionary<string, string> properties)
        {
            return properties == null || properties.Count == 0
                ? string.Empty
                : " " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
        }
    }
}
