// Stand-in for Prism (not served here): the navigation contracts and parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Prism.Navigation
{
    /// <summary>Navigates from the page it belongs to (or from the application's MainPage).</summary>
    public interface INavigationService
    {
        /// <summary>Page names joined by '/'; a leading '/' replaces the MainPage.</summary>
        Task NavigateAsync(string name);

        Task NavigateAsync(string name, INavigationParameters parameters);

        /// <summary>An absolute Uri's path replaces the MainPage; a relative one is a route.</summary>
        Task NavigateAsync(Uri uri);

        Task GoBackAsync();

        Task GoBackToRootAsync();

        /// <summary>The pages shown, from the MainPage down, e.g. "/MainPage/NavigationPage/HomeView".</summary>
        string GetNavigationUriPath();
    }

    /// <summary>Values handed to the view models of a navigation.</summary>
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        bool ContainsKey(string key);

        /// <summary>The value for <paramref name="key"/>, or null.</summary>
        object this[string key] { get; }
    }

    /// <summary>Navigation parameters in the order they were added.</summary>
    public class NavigationParameters : INavigationParameters
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);

        public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Told before its page shows.</summary>
    public interface INavigatingAware
    {
        void OnNavigatingTo(INavigationParameters parameters);
    }

    /// <summary>Told when its page has shown, and when another page covers or replaces it.</summary>
    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    /// <summary>Both <see cref="INavigatedAware"/> and <see cref="INavigatingAware"/>.</summary>
    public interface INavigationAware : INavigatedAware, INavigatingAware
    {
    }

    /// <summary>Told when its page is removed.</summary>
    public interface IDestructible
    {
        void Destroy();
    }

    /// <summary>A MasterDetailPage that says whether its menu shows after navigating.</summary>
    public interface IMasterDetailPageOptions
    {
        bool IsPresentedAfterNavigation { get; }
    }
}
