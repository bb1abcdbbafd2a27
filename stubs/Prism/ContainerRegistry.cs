// Stand-in for Prism (not served here): type and page registration over a Unity container.
using System;
using System.Collections.Generic;
using Unity;
using Xamarin.Forms;

namespace Prism.Ioc
{
    /// <summary>What the app and platform register their types and pages with.</summary>
    public interface IContainerRegistry
    {
        /// <summary>Registers <typeparamref name="TTo"/> for <typeparamref name="TFrom"/>; a new instance each time.</summary>
        IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;

        /// <summary>Makes a page navigable under its type's Name.</summary>
        IContainerRegistry RegisterForNavigation<TPage>() where TPage : Page;
    }

    internal sealed class UnityContainerRegistry : IContainerRegistry
    {
        private readonly IUnityContainer _container;

        internal UnityContainerRegistry(IUnityContainer container) => _container = container;

        /// <summary>Route name to page type.</summary>
        internal Dictionary<string, Type> Routes { get; } = new Dictionary<string, Type>(StringComparer.Ordinal);

        public IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom
        {
            _container.RegisterType<TFrom, TTo>();
            return this;
        }

        public IContainerRegistry RegisterForNavigation<TPage>() where TPage : Page
        {
            Routes[typeof(TPage).Name] = typeof(TPage);
            return this;
        }
    }
}
