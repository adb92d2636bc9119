// Part of the stand-in replacement for the Prism library (written from the project's callers).
using System;
using System.Collections.Generic;
using Prism.Ioc;
using Unity;

namespace Prism.Unity
{
    /// <summary>
    /// <see cref="IContainerExtension"/> over a Unity container.
    /// </summary>
    public class UnityContainerExtension : IContainerExtension
    {
        private readonly Dictionary<string, Type> namedViews = new Dictionary<string, Type>();

        /// <summary>
        /// Creates the extension over a new <see cref="UnityContainer"/>.
        /// </summary>
        public UnityContainerExtension()
        {
            Instance = new UnityContainer();
        }

        internal IUnityContainer Instance { get; }

        /// <inheritdoc/>
        public object Resolve(Type type)
        {
            return Instance.Resolve(type, null);
        }

        /// <inheritdoc/>
        public IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom
        {
            Instance.RegisterType(typeof(TFrom), typeof(TTo));
            return this;
        }

        /// <inheritdoc/>
        public IContainerRegistry Register<T>(Func<object> factoryMethod)
        {
            if (factoryMethod == null)
            {
                throw new ArgumentNullException(nameof(factoryMethod));
            }

            Instance.RegisterFactory(typeof(T), _ => factoryMethod());
            return this;
        }

        /// <inheritdoc/>
        public IContainerRegistry RegisterForNavigation<TView>()
        {
            return RegisterForNavigation<TView>(typeof(TView).Name);
        }

        public IContainerRegistry RegisterForNavigation<TView>(string name)
        {
            lock (namedViews)
            {
                namedViews[name] = typeof(TView);
            }

            return this;
        }

        /// <summary>
        /// The type registered for navigation under the name, or null.
        /// </summary>
        internal Type FindViewType(string name)
        {
            lock (namedViews)
            {
                return name != null && namedViews.TryGetValue(name, out Type type) ? type : null;
            }
        }

        internal void RegisterInstance(Type type, object instance)
        {
            Instance.RegisterInstance(type, instance);
        }
    }
}
