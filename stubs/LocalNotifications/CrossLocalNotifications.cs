// Stand-in for Plugin.LocalNotifications (not served here): a notification is printed as one line.
using System;

namespace Plugin.LocalNotifications
{
    public interface ILocalNotifications
    {
        void Show(string title, string body);
    }

    /// <summary>
    /// Gives the phone's local notifications.
    /// </summary>
    public static class CrossLocalNotifications
    {
        public static ILocalNotifications Current { get; } = new PrintedNotifications();

        private class PrintedNotifications : ILocalNotifications
        {
            public void Show(string title, string body)
            {
                Console.WriteLine($"[Notification] {title}: {body}");
            }
        }
    }
}
