// Part of the stand-in replacement for the Prism library (written from the project's callers).
using System;

namespace Prism.Regions
{
    /// <summary>
    /// A navigation request as seen by the views and view models involved.
    /// </summary>
    public class NavigationContext
    {
        internal NavigationContext(IRegionNavigationService navigationService, string target, NavigationParameters parameters)
        {
            NavigationService = navigationService;
            Target = target;
            Parameters = parameters;
        }

        /// <summary>
        /// The navigation service of the region being navigated.
        /// </summary>
        public IRegionNavigationService NavigationService { get; }

        /// <summary>
        /// The parameters of the request.
        /// </summary>
        public NavigationParameters Parameters { get; }

        internal string Target { get; }
    }

    /// <summary>
    /// Arguments of <see cref="IRegionNavigationService.Navigated"/>.
    /// </summary>
    public class RegionNavigationEventArgs : EventArgs
    {
        internal RegionNavigationEventArgs(NavigationContext navigationContext)
        {
            NavigationContext = navigationContext;
        }

        /// <summary>
        /// The completed navigation.
        /// </summary>
        public NavigationContext NavigationContext { get; }
    }

    /// <summary>
    /// Implemented by a view or view model that takes part in navigation.
    /// </summary>
    public interface INavigationAware
    {
        /// <summary>
        /// Called after the view became the region's active view.
        /// </summary>
        void OnNavigatedTo(NavigationContext navigationContext);

        /// <summary>
        /// True when this existing instance should be reused for the request.
        /// </summary>
        bool IsNavigationTarget(NavigationContext navigationContext);

        /// <summary>
        /// Called when navigation leaves the view.
        /// </summary>
        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    /// <summary>
    /// Lets the active view or view model veto navigating away.
    /// </summary>
    public interface IConfirmNavigationRequest : INavigationAware
    {
        /// <summary>
        /// Navigation proceeds only when continuationCallback is called with true.
        /// </summary>
        void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback);
    }

    /// <summary>
    /// Lets a view or view model stay out of the navigation journal.
    /// </summary>
    public interface IJournalAware
    {
        /// <summary>
        /// False keeps this navigation out of the back/forward history.
        /// </summary>
        bool PersistInHistory();
    }
}
