// Part of the stand-in replacement for the Prism library (written from the project's callers).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Prism.Unity;

namespace Prism.Regions
{
    /// <summary>
    /// Region manager and the attached properties that declare regions in XAML: a ContentControl
    /// with <c>RegionName</c> becomes a region once the inherited <c>RegionManager</c> reaches it.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        /// <summary>
        /// Name of the region hosted by a ContentControl.
        /// </summary>
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        /// <summary>
        /// Region manager of an element and its descendants (inherited).
        /// </summary>
        public static readonly DependencyProperty RegionManagerProperty = DependencyProperty.RegisterAttached(
            "RegionManager", typeof(IRegionManager), typeof(RegionManager),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnRegionManagerChanged));

        private readonly UnityContainerExtension container;
        private readonly RegionCollection regions = new RegionCollection();
        private readonly Dictionary<string, List<Type>> registeredViews = new Dictionary<string, List<Type>>();

        internal RegionManager(UnityContainerExtension container)
        {
            this.container = container;
        }

        /// <inheritdoc/>
        public IRegionCollection Regions => regions;

        /// <summary>
        /// Sets the region name of a ContentControl.
        /// </summary>
        public static void SetRegionName(DependencyObject target, string value)
        {
            target.SetValue(RegionNameProperty, value);
        }

        /// <summary>
        /// Gets the region name of an element.
        /// </summary>
        public static string GetRegionName(DependencyObject target)
        {
            return (string)target.GetValue(RegionNameProperty);
        }

        /// <summary>
        /// Attaches a region manager to an element and its descendants.
        /// </summary>
        public static void SetRegionManager(DependencyObject target, IRegionManager value)
        {
            target.SetValue(RegionManagerProperty, value);
        }

        /// <summary>
        /// Gets the region manager that applies to an element.
        /// </summary>
        public static IRegionManager GetRegionManager(DependencyObject target)
        {
            return (IRegionManager)target.GetValue(RegionManagerProperty);
        }

        /// <inheritdoc/>
        public void RequestNavigate(string regionName, string target)
        {
            RequestNavigate(regionName, target, new NavigationParameters());
        }

        /// <inheritdoc/>
        public void RequestNavigate(string regionName, string target, NavigationParameters navigationParameters)
        {
            if (!regions.TryGet(regionName, out Region region))
            {
                Trace.TraceWarning("Navigation to '{0}' dropped: no region named '{1}'.", target, regionName);
                return;
            }

            region.Navigation.RequestNavigate(target, navigationParameters, JournalMove.New);
        }

        /// <inheritdoc/>
        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (viewType == null)
            {
                throw new ArgumentNullException(nameof(viewType));
            }

            lock (registeredViews)
            {
                if (!registeredViews.TryGetValue(regionName, out List<Type> types))
                {
                    types = new List<Type>();
                    registeredViews.Add(regionName, types);
                }

                if (types.Contains(viewType))
                {
                    return this;
                }

                types.Add(viewType);
            }

            if (regions.TryGet(regionName, out Region region))
            {
                region.AddRegisteredView(CreateView(viewType));
            }

            return this;
        }

        internal Type FindViewType(string name)
        {
            return container.FindViewType(name);
        }

        internal object CreateView(Type viewType)
        {
            return container.Resolve(viewType);
        }

        private void AddRegion(string name, ContentControl host)
        {
            if (regions.TryGet(name, out Region existing))
            {
                if (existing.Host == host)
                {
                    return;
                }

                throw new InvalidOperationException($"A region named '{name}' is already registered; remove it before registering another.");
            }

            var region = new Region(name, host, this);
            regions.Add(region);

            Type[] types;
            lock (registeredViews)
            {
                types = registeredViews.TryGetValue(name, out List<Type> list) ? list.ToArray() : Type.EmptyTypes;
            }

            foreach (Type type in types)
            {
                region.AddRegisteredView(CreateView(type));
            }
        }

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(d))
            {
                return;
            }

            // RegionName on any host other than a ContentControl throws in this stub, while Prism
            // also takes ItemsControl and Selector hosts through its region adapters.
            if (!(d is ContentControl host))
            {
                throw new InvalidOperationException($"RegionName is supported on a ContentControl only, not on {d.GetType().Name}.");
            }

            host.Loaded -= OnHostLoaded;
            host.Loaded += OnHostLoaded;
            TryRegister(host);
        }

        private static void OnRegionManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ContentControl host && GetRegionName(host) != null && !DesignerProperties.GetIsInDesignMode(d))
            {
                TryRegister(host);
            }
        }

        private static void OnHostLoaded(object sender, RoutedEventArgs e)
        {
            TryRegister((ContentControl)sender);
        }

        private static void TryRegister(ContentControl host)
        {
            string name = GetRegionName(host);
            if (!string.IsNullOrEmpty(name) && GetRegionManager(host) is RegionManager manager)
            {
                manager.AddRegion(name, host);
            }
        }
    }

    internal sealed class RegionCollection : IRegionCollection
    {
        private readonly Dictionary<string, Region> regions = new Dictionary<string, Region>();

        public IRegion this[string regionName]
        {
            get
            {
                if (TryGet(regionName, out Region region))
                {
                    return region;
                }

                throw new KeyNotFoundException($"No region named '{regionName}' is registered.");
            }
        }

        public bool ContainsRegionWithName(string regionName)
        {
            return TryGet(regionName, out _);
        }

        public bool Remove(string regionName)
        {
            lock (regions)
            {
                return regions.Remove(regionName);
            }
        }

        internal bool TryGet(string regionName, out Region region)
        {
            lock (regions)
            {
                return regions.TryGetValue(regionName, out region);
            }
        }

        internal void Add(Region region)
        {
            lock (regions)
            {
                regions.Add(region.Name, region);
            }
        }
    }
}
