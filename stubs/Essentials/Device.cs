// Stand-in for the Xamarin.Essentials device features: each prints one line of what the device would do.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class EmailMessage
    {
        public List<string> To { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }
    }

    public class ShareTextRequest
    {
        public string Subject { get; set; }

        public string Text { get; set; }

        public string Title { get; set; }

        public string Uri { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Console.WriteLine($"[E-mail] to: {string.Join(", ", message.To ?? new List<string>())} | subject: {message.Subject} | body: {message.Body}");
            return Task.CompletedTask;
        }
    }

    public static class Clipboard
    {
        public static Task SetTextAsync(string text)
        {
            Console.WriteLine($"[Clipboard] {text}");
            return Task.CompletedTask;
        }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine($"[Share] {request.Title} | {request.Subject} | {request.Text} | {request.Uri}");
            return Task.CompletedTask;
        }
    }

    public static class Vibration
    {
        public static void Vibrate(TimeSpan duration)
        {
            Console.WriteLine($"[Vibration] {duration.TotalMilliseconds} ms");
        }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// Only stored here; in Xamarin.Essentials, setting it keeps the device screen awake.
        /// </summary>
        public static bool KeepScreenOn { get; set; }
    }

    public static class AppInfo
    {
        /// <summary>
        /// The platform project's name stands for the package name.
        /// </summary>
        public static string PackageName => (Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly).GetName().Name;
    }
}
