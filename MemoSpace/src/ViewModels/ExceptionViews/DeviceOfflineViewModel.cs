/*
 * Backs the page shown when the device is offline. The page stays out of navigation history, and
 * on arrival it hides the exception tip.
 */
using MemoSpace.Events;
using MemoSpace.Views.Files;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using System.Windows;

namespace MemoSpace.ViewModels.ExceptionViews
{
    public class DeviceOfflineViewModel : NavigationViewModelBase
    {

        public DeviceOfflineViewModel(IRegionManager _regionManager, IEventAggregator _eventAggregator)
            : base(_regionManager, _eventAggregator)
        {

        }

        public override bool PersistInHistory()
        {
            return false;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // ExceptionTipViewModel handles this event by setting IsExceptionVisible to false, so
            // the tip is hidden while this page shows the same state.
            eventAggregator.GetEvent<ExceptionVisibleChangedEvent>().Publish(false);
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext); 
        }
    }
}
