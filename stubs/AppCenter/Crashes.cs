// Stand-in for App Center Crashes (not served here): each error is one line on standard error.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>
    /// Tracks handled errors by writing them to standard error.
    /// </summary>
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Console.Error.WriteLine($"[Crashes] {exception?.GetType().Name}: {exception?.Message}{Analytics.Analytics.Format(properties)}");
        }
    }
}
