// Stand-in for App Center (not served here): Start records that the SDK is configured.
using System;

namespace Microsoft.AppCenter
{
    /// <summary>
    /// Starts the App Center services; there is no server behind this stand-in.
    /// </summary>
    public static class AppCenter
    {
        public static bool Configured { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            Configured = true;
        }
    }
}
