// Part of the stand-in replacement for the Prism library (written from the project's callers).
using System;

namespace Prism.Ioc
{
    /// <summary>
    /// Resolves instances from the container.
    /// </summary>
    public interface IContainerProvider
    {
        /// <summary>
        /// Resolves a registered type, or builds an unregistered concrete class.
        /// </summary>
        object Resolve(Type type);
    }

    /// <summary>
    /// Registers types with the container.
    /// </summary>
    public interface IContainerRegistry
    {
        /// <summary>
        /// Maps TFrom to TTo; a new TTo is built on every resolve.
        /// </summary>
        IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;

        /// <summary>
        /// Resolves T by calling the factory on every resolve.
        /// </summary>
        IContainerRegistry Register<T>(Func<object> factoryMethod);

        /// <summary>
        /// Makes TView a navigation target under its type name.
        /// </summary>
        IContainerRegistry RegisterForNavigation<TView>();

        /// <summary>
        /// Registers a view for navigation under the given name.
        /// </summary>
        IContainerRegistry RegisterForNavigation<TView>(string name);
    }

    /// <summary>
    /// A container that both registers and resolves.
    /// </summary>
    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
    }

    /// <summary>
    /// Generic helpers over <see cref="IContainerProvider"/>.
    /// </summary>
    public static class ContainerProviderExtensions
    {
        /// <summary>
        /// Resolves T (see <see cref="IContainerProvider.Resolve(Type)"/>).
        /// </summary>
        public static T Resolve<T>(this IContainerProvider provider)
        {
            return (T)provider.Resolve(typeof(T));
        }
    }
}
