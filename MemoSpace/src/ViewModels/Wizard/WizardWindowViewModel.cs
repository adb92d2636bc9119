/*
 * Wizard window view model; its constructor registers the StartSyncDisk view with "WizardRegion",
 * so the wizard region opens on the folder-selection step.
 */
namespace MemoSpace.ViewModels.Wizard
{
    using MemoSpace.Views.Wizard;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Regions;
    using System.Windows;

    public class WizardWindowViewModel : ViewModelBase
    {
        private IRegionManager RegionManager;

        private IEventAggregator EventAggregator;

        public DelegateCommand LoadedCommand { get; private set; }

        public DelegateCommand<object> CloseCommand { get; private set; }

        public WizardWindowViewModel(
            IRegionManager _regionManager,
            IEventAggregator _eventAggregator)
        {
            this.RegionManager = _regionManager;
            this.EventAggregator = _eventAggregator;
            // Region registration means StartSyncDisk is created and shown when WizardRegion
            // appears.
            this.RegionManager.RegisterViewWithRegion("WizardRegion", typeof(StartSyncDisk));
        }
    }
}
