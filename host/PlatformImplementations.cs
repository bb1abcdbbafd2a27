/*
 * Supplies the platform side of two app services: a toast that prints its message as one console
 * line, and the application's details, built from the App assembly's product and company
 * attributes and its version, plus a fixed contact and a store link that ends in the package name.
 */
using System;
using System.Reflection;
using XMusicsLyrics.Dependencies;

namespace XMusicsLyrics.Host
{
    /// <summary>
    /// The platform's toast: one printed line.
    /// </summary>
    public class ToastService : IToastService
    {
        /// <summary>
        /// The type is ignored, so every toast prints the same way.
        /// </summary>
        public void Show(string message, ToastType type)
        {
            Console.WriteLine($"[Toast] {message}");
        }
    }

    /// <summary>
    /// The installed application's details, read from the app assembly's attributes.
    /// </summary>
    public class ApplicationInfoService : IApplicationInfoService
    {
        public ApplicationInfo GetApplicationInfo()
        {
            var assembly = typeof(App).Assembly;
            return new ApplicationInfo
            {
                DisplayName = assembly.GetCustomAttribute<AssemblyProductAttribute>().Product,
                Version = assembly.GetName().Version.ToString(3),
                Publisher = assembly.GetCustomAttribute<AssemblyCompanyAttribute>().Company,
                DeveloperEmail = "support@xmusicslyrics.example",
                StoreUrl = "https://play.google.com/store/apps/details?id=" + Xamarin.Essentials.AppInfo.PackageName
            };
        }
    }
}
