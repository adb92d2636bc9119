// Part of the stand-in replacement for the Prism library (written from the project's callers).
using System;
using System.Collections.Generic;

namespace Prism.Regions
{
    /// <summary>
    /// Holds the regions and navigates them by view name.
    /// </summary>
    public interface IRegionManager
    {
        /// <summary>
        /// The registered regions.
        /// </summary>
        IRegionCollection Regions { get; }

        /// <summary>
        /// Navigates the region to the view registered under target.
        /// </summary>
        void RequestNavigate(string regionName, string target);

        /// <summary>
        /// Navigates the region to the view registered under target, with parameters.
        /// </summary>
        void RequestNavigate(string regionName, string target, NavigationParameters navigationParameters);

        /// <summary>
        /// Creates viewType and adds it to the region when the region appears (now if it exists).
        /// </summary>
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
    }

    /// <summary>
    /// The regions of a region manager, by name.
    /// </summary>
    public interface IRegionCollection
    {
        /// <summary>
        /// The region with the name; throws KeyNotFoundException when there is none.
        /// </summary>
        IRegion this[string regionName] { get; }

        /// <summary>
        /// True when a region with the name is registered.
        /// </summary>
        bool ContainsRegionWithName(string regionName);

        /// <summary>
        /// Unregisters the region; true when it was registered.
        /// </summary>
        bool Remove(string regionName);
    }

    /// <summary>
    /// A named place in the UI that shows one active view.
    /// </summary>
    public interface IRegion
    {
        /// <summary>
        /// The region's name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// All views added to the region.
        /// </summary>
        IEnumerable<object> Views { get; }

        /// <summary>
        /// The view shown (none or one).
        /// </summary>
        IEnumerable<object> ActiveViews { get; }

        /// <summary>
        /// The region's navigation service.
        /// </summary>
        IRegionNavigationService NavigationService { get; }

        /// <summary>
        /// Removes every view and clears the host's content.
        /// </summary>
        void RemoveAll();
    }

    /// <summary>
    /// Navigation within one region.
    /// </summary>
    public interface IRegionNavigationService
    {
        /// <summary>
        /// The region navigated.
        /// </summary>
        IRegion Region { get; }

        /// <summary>
        /// The region's back/forward history.
        /// </summary>
        IRegionNavigationJournal Journal { get; }

        /// <summary>
        /// Raised after a navigation completed.
        /// </summary>
        event EventHandler<RegionNavigationEventArgs> Navigated;
    }

    /// <summary>
    /// Back/forward history of a region.
    /// </summary>
    public interface IRegionNavigationJournal
    {
        /// <summary>
        /// True when there is an entry to go back to.
        /// </summary>
        bool CanGoBack { get; }

        /// <summary>
        /// True when there is an entry to go forward to.
        /// </summary>
        bool CanGoForward { get; }

        /// <summary>
        /// Navigates to the previous entry with its parameters.
        /// </summary>
        void GoBack();

        /// <summary>
        /// Navigates to the next entry with its parameters.
        /// </summary>
        void GoForward();
    }
}
