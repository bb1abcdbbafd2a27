using System;
using System.IO;
using System.Linq;
using System.Reflection;
using FrazzApps.Xamarin.AppRater;
using FrazzApps.Xamarin.AppRater.Abstractions;
using Phone;
using Xamarin.Forms;
using XMusicsLyrics.Dependencies;

namespace XMusicsLyrics.Host
{
    /// <summary>
    /// The start: the platform project's part, as an Android MainActivity would do it, on the
    /// stand-in phone.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The setting that points the app's web addresses at another server, e.g. the lyrics
        /// sites stand-in at http://127.0.0.1:5080.
        /// </summary>
        public const string SitesSetting = "XMUSICSLYRICS_SITES";

        public static void Main()
        {
            Run(Console.In, Console.Out);
        }

        public static void Run(TextReader input, TextWriter output)
        {
            DependencyService.Register<IToastService, ToastService>();
            DependencyService.Register<IApplicationInfoService, ApplicationInfoService>();
            DependencyService.Register<IAppRater, AppRaterImplementation>();
            PointAt(Environment.GetEnvironmentVariable(SitesSetting));

            new Screen(input, output).Run(() => new App());
        }

        /// <summary>
        /// Points every App.BaseUrl* address at the given server, keeping each path.
        /// </summary>
        private static void PointAt(string server)
        {
            if (string.IsNullOrEmpty(server))
                return;

            var fields = typeof(App).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(string) && f.Name.StartsWith("BaseUrl", StringComparison.OrdinalIgnoreCase));
            foreach (var field in fields)
            {
                var address = (string)field.GetValue(null);
                var site = new Uri(address).GetLeftPart(UriPartial.Authority);
                field.SetValue(null, server.TrimEnd('/') + address.Substring(site.Length));
            }
        }
    }
}
