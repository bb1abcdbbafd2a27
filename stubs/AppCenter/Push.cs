// Stand-in for App Center Push (not served here): Deliver plays the push service's part.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Push
{
    public class PushNotificationReceivedEventArgs : EventArgs
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public IDictionary<string, string> CustomData { get; set; }
    }

    /// <summary>
    /// Raises PushNotificationReceived for each notification the push service delivers.
    /// </summary>
    public static class Push
    {
        public static event EventHandler<PushNotificationReceivedEventArgs> PushNotificationReceived;

        /// <summary>
        /// Delivers a notification to the subscribers, as the push service would.
        /// </summary>
        public static void Deliver(string title, string message)
        {
            PushNotificationReceived?.Invoke(null, new PushNotificationReceivedEventArgs
            {
                Title = title,
                Message = message,
                CustomData = new Dictionary<string, string>()
            });
        }
    }
}
