// Stand-in for FrazzApps.Xamarin.AppRater (not served here): prints the store page it would open.
using System;

namespace FrazzApps.Xamarin.AppRater.Abstractions
{
    public interface IAppRater
    {
        void RateApp(string packageName);
    }
}

namespace FrazzApps.Xamarin.AppRater
{
    /// <summary>
    /// The platform's rater: opens the app's page in the store.
    /// </summary>
    public class AppRaterImplementation : Abstractions.IAppRater
    {
        public void RateApp(string packageName)
        {
            Console.WriteLine($"[Store] market://details?id={packageName}");
        }
    }
}
