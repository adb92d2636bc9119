// Part of the stand-in replacement for the Prism library (written from the project's callers).
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Prism.Regions
{
    /// <summary>
    /// A region hosted by a ContentControl: the active view is the control's content.
    /// </summary>
    internal sealed class Region : IRegion
    {
        private readonly List<object> views = new List<object>();
        private object activeView;

        internal Region(string name, ContentControl host, RegionManager manager)
        {
            Name = name;
            Host = host;
            Navigation = new RegionNavigationService(this, manager);
        }

        public string Name { get; }

        public IEnumerable<object> Views => views.ToArray();

        public IEnumerable<object> ActiveViews => activeView == null ? Array.Empty<object>() : new[] { activeView };

        public IRegionNavigationService NavigationService => Navigation;

        internal RegionNavigationService Navigation { get; }

        internal ContentControl Host { get; }

        internal object ActiveView => activeView;

        public void RemoveAll()
        {
            views.Clear();
            activeView = null;
            Host.Content = null;
        }

        /// <summary>
        /// Adds the view and shows it (navigation).
        /// </summary>
        internal void Activate(object view)
        {
            if (!views.Contains(view))
            {
                views.Add(view);
            }

            activeView = view;
            Host.Content = view;
        }

        /// <summary>
        /// Adds a view registered with RegisterViewWithRegion; shown when nothing is shown yet.
        /// </summary>
        internal void AddRegisteredView(object view)
        {
            if (activeView == null)
            {
                Activate(view);
            }
            else if (!views.Contains(view))
            {
                views.Add(view);
            }
        }
    }
}
