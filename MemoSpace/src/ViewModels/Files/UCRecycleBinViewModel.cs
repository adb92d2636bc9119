/*
 * Backs the recycle bin shell. It hosts RecycleBinRegion, swaps between the personal and public
 * recycle bin views, shows how many items each space holds and enables the empty button for the
 * current space. Its Clear, Delete and Restore commands do no file work themselves; they only
 * publish events. RecycleBinCountEvent refreshes the counts, and RecycleBinSelectedFilesEvent
 * reports whether any files are selected.
 */
using MemoSpace.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.EntitiesLibrary.Files;
using Recreation.IService;
using System;

namespace MemoSpace.ViewModels.Files
{
    public class UCRecycleBinViewModel : NavigationViewModelBase
    {
        /// <summary>
        /// Remembers which space was last opened, so returning to this page shows that space again
        /// and the empty button follows its count.
        /// </summary>
        DiskSpaceType spaceType;
        IFileService fileService;

        #region 属性定义

        long personalCount;
        public long PersonalCount
        {
            get { return personalCount; }
            set
            {
                personalCount = value;
                this.RaisePropertyChanged("PersonalCount");
            }
        }

        long publicCount;
        public long PublicCount
        {
            get { return publicCount; }
            set
            {
                publicCount = value;
                this.RaisePropertyChanged("PublicCount");
            }
        }

        bool isEnabledByBtnEmpty = false;
        public bool IsEnabledByBtnEmpty
        {
            get { return isEnabledByBtnEmpty; }
            set
            {
                isEnabledByBtnEmpty = value;
                this.RaisePropertyChanged("IsEnabledByBtnEmpty");
            }
        }

        bool isSelectedFiles = false;
        public bool IsSelectedFiles
        {
            get { return isSelectedFiles; }
            set
            {
                isSelectedFiles = value;
                this.RaisePropertyChanged("IsSelectedFiles");
            }
        }

        #endregion

        #region 命令定义
        public DelegateCommand OpenPersonalSpaceRecycleBinCommand { get; private set; }
        public DelegateCommand OpenPublicSpaceRecycleBinCommand { get; private set; }
        public DelegateCommand ClearCommand { get; set; }
        public DelegateCommand DeleteCommand { get; set; }
        public DelegateCommand RestoreCommand { get; set; }

        #endregion 

        public UCRecycleBinViewModel(IRegionManager _regionManager, IEventAggregator _eventAggregator, IFileService _fileService)
               : base(_regionManager, _eventAggregator)
        {
            this.fileService = _fileService;

            OpenPersonalSpaceRecycleBinCommand = new DelegateCommand(OpenPersonalSpaceRecycleBin);
            OpenPublicSpaceRecycleBinCommand = new DelegateCommand(OpenPublicSpaceRecycleBin);
            ClearCommand = new DelegateCommand(Clear);
            DeleteCommand = new DelegateCommand(Delete);
            RestoreCommand = new DelegateCommand(Restore);

            // The event's bool arrives as UpdateCount's reset argument, on the UI thread. The
            // selection event has no thread option, so Prism runs it on the publishing thread.
            eventAggregator.GetEvent<RecycleBinCountEvent>().Subscribe(UpdateCount, ThreadOption.UIThread);
            eventAggregator.GetEvent<RecycleBinSelectedFilesEvent>().Subscribe(OnSelectionEvent);

            // Starts an async count refresh without waiting for it to finish.
            UpdateCount();
        }


        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // Navigating back to this page shows the sub-view for the remembered space again and
            // requeries both counts.
            if (spaceType == DiskSpaceType.Public)
            {
                regionManager.RequestNavigate("RecycleBinRegion", "UCPublicRecycleBinView");
            }
            else
            {
                regionManager.RequestNavigate("RecycleBinRegion", "UCPersonalRecycleBinView");
            }

            UpdateCount(); 
        }

        private void OpenPersonalSpaceRecycleBin()
        {
            spaceType = DiskSpaceType.Personal;
            regionManager.RequestNavigate("RecycleBinRegion", "UCPersonalRecycleBinView");
        }

        private void OpenPublicSpaceRecycleBin()
        {
            spaceType = DiskSpaceType.Public;
            regionManager.RequestNavigate("RecycleBinRegion", "UCPublicRecycleBinView");
        }

        private async void UpdateCount(bool reset=false)
        {
            // A reset zeroes only the current space's count and disables the empty button, without
            // asking the service.
            if(reset)
            {
                if(spaceType==DiskSpaceType.Personal)
                {
                    PersonalCount = 0;
                    IsEnabledByBtnEmpty = false;
                }
                if (spaceType == DiskSpaceType.Public)
                {
                    PublicCount = 0;
                    IsEnabledByBtnEmpty = false;
                }

                return;
            }

            // One request object serves both spaces. Only Category changes between the two awaited
            // calls, which run one after the other.
            var requestEntity = new FileBrowRequestEntity()
            {
                Limit = 5,
                Offset = 0
            };

            requestEntity.Category = DiskSpaceType.Personal;
            var veResult = await fileService.GetRecycleBinFileAsync(requestEntity);
            if(null != veResult && null != veResult.Data)
            {
                // The count is the size of the returned Data list for a Limit 5 request. A null
                // result or null Data keeps the previous count.
                PersonalCount = veResult.Data.Count;
            }

            requestEntity.Category = DiskSpaceType.Public;
            veResult = await fileService.GetRecycleBinFileAsync(requestEntity);
            if (null != veResult && null != veResult.Data)
            {
                PublicCount = veResult.Data.Count;
            }

            // The empty button follows only the count of the space currently shown.
            if (spaceType == DiskSpaceType.Personal)
            {
                IsEnabledByBtnEmpty = (PersonalCount > 0);
            }
            if (spaceType == DiskSpaceType.Public)
            {
                IsEnabledByBtnEmpty = (PublicCount > 0);
            }
        }

        private void Clear()
        {
            // Publishes with no payload; the command itself changes no data.
            eventAggregator.GetEvent<RecycleBinClearEvent>().Publish();
        }

        protected override void Delete()
        {
            eventAggregator.GetEvent<RecycleBinDeleteEvent>().Publish();
        }

        protected override void Restore()
        {
            eventAggregator.GetEvent<RecycleBinRestoreEvent>().Publish();
        }

        #region functions

        protected void OnSelectionEvent(bool isSelected)
        {
            IsSelectedFiles = isSelected;
        }

        #endregion
    }
}
