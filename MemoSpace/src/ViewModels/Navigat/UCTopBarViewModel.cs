/*
 * Backs the top toolbar in two directions. Buttons and mode toggles publish Prism events, and
 * other views tell the bar which functions to show, enable or hide, what title to display and what
 * state to mirror. Visibility and enabled state live in paired flag properties. SetFunctionStatus
 * always sets visibility before enabled state, because SetEnable only changes a function that is
 * already visible. State coming from navigation is written without republishing, so the bar does
 * not echo it back as a user change. A separate SortTypeItem class holds one sort column and its
 * direction.
 */
using MemoSpace.Events;
using MemoSpace.Helpers;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace MemoSpace.ViewModels.Navigat
{
    public class UCTopBarViewModel : ViewModelBase
    {
        IEventAggregator eventAggregator;
        IRegionManager regionManager;
        public UCTopBarViewModel(IEventAggregator _eventAggregator,
          IRegionManager _regionManager)
        {
            eventAggregator = _eventAggregator;
            regionManager = _regionManager;
            // There are three sort options; only UpdateTime starts descending, matching the item
            // selected below.
            SortTypeItems = new ObservableCollection<SortTypeItem>()
            {
                new SortTypeItem(){ SortName = SortName.FileName},
                new SortTypeItem(){ SortName = SortName.UpdateTime, IsDescending = true},
                new SortTypeItem(){ SortName = SortName.FileSize},
            };
            // Index 1 is the UpdateTime item, so the initial sort is descending by update time.
            SelectedSortItem = SortTypeItems[1];
            OpenSearchViewCommand = new DelegateCommand<object>(OpenSearchView);
            RestoreCommand = new DelegateCommand(Restore);
            DeleteCommand = new DelegateCommand(Delete);
            ShowDetailInformationCommand = new DelegateCommand(ShowDetailInformation);
            ShareCommand = new DelegateCommand(Share);
            FavoritesCommand = new DelegateCommand<object>(Favorites);
            DownloadCommand = new DelegateCommand(Download);
            UploadCommand = new DelegateCommand(Upload);
            CreateFolderCommand = new DelegateCommand(CreateFolder);
            SortCommand = new DelegateCommand<object>(Sort);
            FeedbackCommand = new DelegateCommand(Feedback);
            // Subscribing comes last, after SortTypeItems and the commands exist, because handlers
            // such as OnSortReceived read SortTypeItems.
            SubscribeEvent();
        }

        /// <summary>
        /// Publishes DateModeChangedEvent on every set, even when the value is unchanged;
        /// OnDateModeReceived bypasses this setter.
        /// </summary>
        private bool isMonthModeChecked;
        public bool IsMonthModeChecked
        {
            get { return isMonthModeChecked; }
            set
            {
                isMonthModeChecked = value;
                this.RaisePropertyChanged(nameof(IsMonthModeChecked));
                OnDateModeChanged(value);
            }
        }

        /// <summary>
        /// Starts true, so list mode is on before any event arrives; every set through this
        /// property publishes ListModeChangedEvent.
        /// </summary>
        private bool isListModeChecked = true;
        public bool IsListModeChecked
        {
            get { return isListModeChecked; }
            set
            {
                isListModeChecked = value;
                this.RaisePropertyChanged(nameof(IsListModeChecked));
                OnListModeChanged(value);
            }
        }

        /// <summary>
        /// Unlike the mode flags, setting this publishes nothing; it only reflects state received
        /// through OnFavoriteReceived.
        /// </summary>
        private bool isFavoritesChecked;
        public bool IsFavoritesChecked
        {
            get { return isFavoritesChecked; }
            set
            {
                isFavoritesChecked = value;
                this.RaisePropertyChanged(nameof(IsFavoritesChecked));
            }
        }

        /// <summary>
        /// Filled from KeywordChangedEvent; this class publishes no event when it changes.
        /// </summary>
        private string keyword;
        public string Keyword
        {
            get { return keyword; }
            set
            {
                keyword = value;
                this.RaisePropertyChanged(nameof(Keyword));
            }
        }

        private ObservableCollection<SortTypeItem> sortTypeItems;
        public ObservableCollection<SortTypeItem> SortTypeItems
        {
            get { return sortTypeItems; }
            set
            {
                sortTypeItems = value;
                this.RaisePropertyChanged(nameof(SortTypeItems));
            }
        }

        /// <summary>
        /// Changed by Sort on user clicks and by OnSortReceived; only its change notification is
        /// raised here.
        /// </summary>
        private SortTypeItem selectedSortItem;
        public SortTypeItem SelectedSortItem
        {
            get { return selectedSortItem; }
            set
            {
                selectedSortItem = value;
                this.RaisePropertyChanged(nameof(SelectedSortItem));
            }
        }

        /// <summary>
        /// Set through OnTitleChanged, which skips assignments that would not change the text.
        /// </summary>
        private string title;
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                this.RaisePropertyChanged(nameof(Title));
            }
        }

        public DelegateCommand<object> OpenSearchViewCommand { get; private set; }
        public DelegateCommand RestoreCommand { get;private set; }
        public DelegateCommand DeleteCommand { get;private set; }
        public DelegateCommand ShowDetailInformationCommand { get;private set; }
        public DelegateCommand ShareCommand { get;private set; }
        public DelegateCommand<object> FavoritesCommand { get;private set; }
        public DelegateCommand DownloadCommand { get;private set; }
        public DelegateCommand UploadCommand { get;private set; }
        public DelegateCommand CreateFolderCommand { get;private set; }
        public DelegateCommand<object> SortCommand { get;private set; }
        public DelegateCommand FeedbackCommand { get;private set; }

        #region method
        private void OpenSearchView(object obj)  
        {
            if (obj == null) return;
        }
        private void OnDateModeChanged(bool isMonthMode)
        {
            eventAggregator.GetEvent<DateModeChangedEvent>().Publish(isMonthMode);
        }

        private void OnListModeChanged(bool isListMode)
        {
            eventAggregator.GetEvent<ListModeChangedEvent>().Publish(isListMode);
        }
        /// <summary>
        /// Restore, Delete, ShowDetailInformation, Share, Download, Upload and CreateFolder publish
        /// parameterless events, so subscribers act on their own current selection.
        /// </summary>
        private void Restore()
        {
            eventAggregator.GetEvent<RestoreEvent>().Publish();
        }

        private void Delete()
        {
            eventAggregator.GetEvent<DeleteEvent>().Publish();
        }

        private void ShowDetailInformation()
        {
            eventAggregator.GetEvent<ShowInformationEvent>().Publish();
        }

        private void Share()
        {
            eventAggregator.GetEvent<ShareEvent>().Publish();
        }

        /// <summary>
        /// Ignores any parameter that is not a boxed bool; otherwise it forwards true or false as
        /// the add/remove flag.
        /// </summary>
        private void Favorites(object obj)
        {
            if (obj == null || !(obj is bool)) return;
            bool isAdd = (bool)obj;
            eventAggregator.GetEvent<FavoritesEvent>().Publish(isAdd);
        }

        private void Download()
        {
            eventAggregator.GetEvent<DownloadEvent>().Publish();
        }

        private void Upload()
        {
            eventAggregator.GetEvent<UploadEvent>().Publish();
        }

        private void CreateFolder()
        {
            eventAggregator.GetEvent<CreateFolderEvent>().Publish();
        }

        /// <summary>
        /// Clicking a column flips its direction and resets the others. Example: UpdateTime is
        /// selected and descending; clicking it gives ascending. Clicking FileName then flips its
        /// false to true, selects it and publishes Descending, while UpdateTime resets to false.
        /// </summary>
        private void Sort(object obj)
        {
            if (obj == null || !(obj is SortTypeItem)) return;
            SortTypeItem currentItem = obj as SortTypeItem;
            // The flip happens before the loop, and the loop skips currentItem, so the new
            // direction is kept.
            currentItem.IsDescending = !currentItem.IsDescending;
            if (SelectedSortItem != currentItem)
            {
                SelectedSortItem = currentItem;
            }
            // Resetting the other columns means a column clicked again later starts from
            // descending, because false flips to true.
            foreach (var item in SortTypeItems)
            {
                if (item != currentItem)
                {
                    item.IsDescending = false;
                }
            }
            SortEventArgs sortEventArgs = new SortEventArgs()
            {
                SortName = currentItem.SortName,
                SortType = currentItem.IsDescending ? SortType.Descending : SortType.Ascending
            };

            // Subscribers receive only the column name and direction, not the SortTypeItem.
            eventAggregator.GetEvent<SortEvent>().Publish(sortEventArgs);
        }

        private void Feedback()
        {
            BetaClubHelper.StartBetaClub();
        }
        /// <summary>
        /// Prism Subscribe with just an action delivers on the publisher's thread and keeps a weak
        /// reference to the handler.
        /// </summary>
        private void SubscribeEvent()
        {
            eventAggregator.GetEvent<TopBarFunctionStatusEvent>().Subscribe(OnFunctionStatusChanged);
            eventAggregator.GetEvent<TopBarMultiFunctionStatusEvent>().Subscribe(OnMultiFunctionStatusChanged);
            eventAggregator.GetEvent<HideTopBarFunctionsEvent>().Subscribe(HideAllFunction);
            eventAggregator.GetEvent<TitleEvent>().Subscribe(OnTitleChanged);
            eventAggregator.GetEvent<ListModeChangedFromNavigationEvent>().Subscribe(OnListModeReceived);
            eventAggregator.GetEvent<DateModeChangedFromNavigationEvent>().Subscribe(OnDateModeReceived);
            eventAggregator.GetEvent<FavoritesChangedFromNavigationEvent>().Subscribe(OnFavoriteReceived);
            eventAggregator.GetEvent<SortChangedFromNavigationEvent>().Subscribe(OnSortReceived);
            eventAggregator.GetEvent<KeywordChangedEvent>().Subscribe(OnKeywordChanged);
        }

        /// <summary>
        /// Separate, SearchBox and SearchBar are handled here, and only their visibility, for All
        /// or Visible requests. Example: a SearchBox request with StatusType Enable falls through
        /// to SetFunctionStatus, and since SetEnable has no SearchBox branch, nothing changes.
        /// </summary>
        private void OnFunctionStatusChanged(TopBarFunctionStatus model)
        {
            if (model == null) return;
            if (model.FunctionType == TopBarFunctionType.Separate)
            {
                if (model.StatusType == StatusChangedType.All || model.StatusType==StatusChangedType.Visible)
                {
                    IsSeparateVisible = model.IsVisible;
                    return;
                }
            }
            if (model.FunctionType == TopBarFunctionType.SearchBox)
            {
                if (model.StatusType == StatusChangedType.All || model.StatusType == StatusChangedType.Visible)
                {
                    IsSearchBoxVisible = model.IsVisible;
                    return;
                }
            }
            if (model.FunctionType == TopBarFunctionType.SearchBar)
            {
                if (model.StatusType == StatusChangedType.All || model.StatusType == StatusChangedType.Visible)
                {
                    IsSearchBarVisible = model.IsVisible;
                    return;
                }
            }
            SetFunctionStatus(model.FunctionType, model.StatusType, model.IsVisible, model.IsEnable);
        }

        /// <summary>
        /// Applies the same rules as OnFunctionStatusChanged to each entry in turn, so a later
        /// entry for the same function overrides an earlier one. A null or empty list is ignored.
        /// </summary>
        private void OnMultiFunctionStatusChanged(List<TopBarFunctionStatus> list)
        {
            if (list == null || list.Count == 0) return;
            foreach (var model in list)
            {
                if (model.FunctionType == TopBarFunctionType.Separate)
                {
                    if (model.StatusType == StatusChangedType.All || model.StatusType == StatusChangedType.Visible)
                    {
                        IsSeparateVisible = model.IsVisible;
                        continue;
                    }
                }
                if (model.FunctionType == TopBarFunctionType.SearchBox)
                {
                    if (model.StatusType == StatusChangedType.All || model.StatusType == StatusChangedType.Visible)
                    {
                        IsSearchBoxVisible = model.IsVisible;
                        continue;
                    }
                }
                if (model.FunctionType == TopBarFunctionType.SearchBar)
                {
                    if (model.StatusType == StatusChangedType.All || model.StatusType == StatusChangedType.Visible)
                    {
                        IsSearchBarVisible = model.IsVisible;
                        continue;
                    }
                }
                SetFunctionStatus(model.FunctionType, model.StatusType, model.IsVisible, model.IsEnable);
            }
        }

        /// <summary>
        /// Writes the field directly, because going through IsListModeChecked would publish
        /// ListModeChangedEvent back to the sender.
        /// </summary>
        private void OnListModeReceived(bool isListMode)
        {
            isListModeChecked = isListMode;
            this.RaisePropertyChanged(nameof(IsListModeChecked));
        }

        /// <summary>
        /// Bypasses the IsMonthModeChecked setter for the same reason, so no DateModeChangedEvent
        /// is published.
        /// </summary>
        private void OnDateModeReceived(bool isMonthMode)
        {
            isMonthModeChecked = isMonthMode;
            this.RaisePropertyChanged(nameof(IsMonthModeChecked));
        }

        private void OnKeywordChanged(KeywordChangedEventArgs args)
        {
            Keyword = args.Keyword;
        }

        /// <summary>
        /// Can go through the property, because the IsFavoritesChecked setter publishes nothing.
        /// </summary>
        private void OnFavoriteReceived(bool isFavorite)
        {
            IsFavoritesChecked = isFavorite;
        }

        /// <summary>
        /// Mirrors a sort chosen elsewhere without publishing SortEvent and without resetting the
        /// other items' directions. A SortName with no matching item is ignored.
        /// </summary>
        private void OnSortReceived(SortEventArgs args)
        {
            if (args == null) return;
            var item = SortTypeItems.FirstOrDefault(m => m.SortName == args.SortName);
            if (item != null)
            {
                item.IsDescending = args.SortType == SortType.Descending;
                SelectedSortItem = item;
            }
        }

        /// <summary>
        /// Clears every visibility flag but leaves the Enable flags as they were; a later Visible
        /// request with isVisible true re-enables the function.
        /// </summary>
        private void HideAllFunction()
        {
            IsSearchBoxVisible = false;
            IsSearchBarVisible = false;
            IsDateModeVisible = false;
            IsListModeVisible = false;
            IsSeparateVisible = false;
            IsRestoreVisible = false;
            IsDeleteVisible = false;
            IsDetailInformationVisible = false;
            IsShareVisible = false;
            IsFavoritesVisible = false;
            IsDownloadVisible = false;
            IsUploadVisible = false;
            IsCreateFolderVisible = false;
            IsSortVisible = false;
        }

        /// <summary>
        /// string.Equals compares ordinally, so an identical title raises no change notification.
        /// </summary>
        private void OnTitleChanged(string title)
        {
            if (!string.Equals(title, Title))
            {
                Title = title;
            }
        }

        /// <summary>
        /// All sets visibility before enabled state, because SetEnable ignores hidden functions.
        /// Example: Delete is hidden and an All request arrives with visible = true and enable =
        /// false; Delete becomes visible and then disabled. Visible with true forces enabled on,
        /// while Visible with false leaves the enable flag unchanged. Any other status value is
        /// ignored.
        /// </summary>
        private void SetFunctionStatus(TopBarFunctionType functionType, StatusChangedType statusType, bool isVisible, bool isEnable)
        {
            switch (statusType)
            {
                case StatusChangedType.All:
                    SetVisible(functionType, isVisible);
                    SetEnable(functionType, isEnable);
                    break;
                case StatusChangedType.Enable:
                    SetEnable(functionType, isEnable);
                    break;
                case StatusChangedType.Visible:
                    SetVisible(functionType, isVisible);
                    // If visible, enable the function
                    if (isVisible) SetEnable(functionType, true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only Restore, Delete, DetailInformation, Share, Favorites and Download have an enable
        /// flag, and each changes only while visible. A request for a hidden function, or for any
        /// other type, is dropped.
        /// </summary>
        private void SetEnable(TopBarFunctionType functionType, bool isEnable)
        {
            // Check if the function is switch to enable.
            if (functionType == TopBarFunctionType.Restore && IsRestoreVisible)
            {
                IsRestoreEnable = isEnable;
                return;
            }
            if (functionType == TopBarFunctionType.Delete && IsDeleteVisible)
            {
                IsDeleteEnable = isEnable;
                return;
            }
            if (functionType == TopBarFunctionType.DetailInformation && IsDetailInformationVisible)
            {
                IsDetailInformationEnable = isEnable;
                return;
            }
            if (functionType == TopBarFunctionType.Share && IsShareVisible)
            {
                IsShareEnable = isEnable;
                return;
            }
            if (functionType == TopBarFunctionType.Favorites && IsFavoritesVisible)
            {
                IsFavoritesEnable = isEnable;
                return;
            }
            if (functionType == TopBarFunctionType.Download && IsDownloadVisible)
            {
                IsDownloadEnable = isEnable;
            }
        }

        /// <summary>
        /// Covers eleven function types; Separate, SearchBox and SearchBar are set by the status
        /// handlers instead, and unknown types are ignored.
        /// </summary>
        private void SetVisible(TopBarFunctionType functionType, bool isVisible)
        {
            // Check if the function is switch to visible.
            if (functionType == TopBarFunctionType.Restore)
            {
                IsRestoreVisible = isVisible;
                return;
            }
            if (functionType == TopBarFunctionType.Delete)
            {
                IsDeleteVisible = isVisible;
                return;
            }
            if (functionType == TopBarFunctionType.DetailInformation)
            {
                IsDetailInformationVisible = isVisible;
                return;
            }
            if (functionType == TopBarFunctionType.Share)
            {
                IsShareVisible = isVisible;
                return;
            }
            if (functionType == TopBarFunctionType.Favorites)
            {
                IsFavoritesVisible = isVisible;
                return;
            }
            if (functionType == TopBarFunctionType.Download)
            {
                IsDownloadVisible = isVisible;
                return;
            }

            if (functionType == TopBarFunctionType.DateMode)
            {
                IsDateModeVisible = isVisible;
                return;
            }
            if (functionType == TopBarFunctionType.ListMode)
            {
                IsListModeVisible = isVisible;
                return;
            }
            if (functionType == TopBarFunctionType.Upload)
            {
                IsUploadVisible = isVisible;
                return;
            }
            if (functionType == TopBarFunctionType.CreateFolder)
            {
                IsCreateFolderVisible = isVisible;
                return;
            }
            if (functionType == TopBarFunctionType.Sort)
            {
                IsSortVisible = isVisible;
                return;
            }
        }
        #endregion

        /// <summary>
        /// Written only by the status handlers and HideAllFunction, never by a user action in this
        /// class.
        /// </summary>
        private bool isSearchBoxVisible;
        public bool IsSearchBoxVisible
        {
            get { return isSearchBoxVisible; }
            set
            {
                isSearchBoxVisible = value;
                this.RaisePropertyChanged(nameof(IsSearchBoxVisible));
            }
        }

        private bool isSearchBarVisible;
        public bool IsSearchBarVisible
        {
            get { return isSearchBarVisible; }
            set
            {
                isSearchBarVisible = value;
                this.RaisePropertyChanged(nameof(IsSearchBarVisible));
            }
        }

        private bool isDateModeVisible;
        public bool IsDateModeVisible
        {
            get { return isDateModeVisible; }
            set
            {
                isDateModeVisible = value;
                this.RaisePropertyChanged(nameof(IsDateModeVisible));
            }
        }

        private bool isListModeVisible;
        public bool IsListModeVisible
        {
            get { return isListModeVisible; }
            set
            {
                isListModeVisible = value;
                this.RaisePropertyChanged(nameof(IsListModeVisible));
            }
        }

        private bool isSeparateVisible;
        public bool IsSeparateVisible
        {
            get { return isSeparateVisible; }
            set
            {
                isSeparateVisible = value;
                this.RaisePropertyChanged(nameof(IsSeparateVisible));
            }
        }

        private bool isRestoreVisible;
        public bool IsRestoreVisible
        {
            get { return isRestoreVisible; }
            set
            {
                isRestoreVisible = value;
                this.RaisePropertyChanged(nameof(IsRestoreVisible));
            }
        }

        /// <summary>
        /// Written only by SetEnable while IsRestoreVisible is true; the other Enable flags below
        /// follow the same rule.
        /// </summary>
        private bool isRestoreEnable;
        public bool IsRestoreEnable
        {
            get { return isRestoreEnable; }
            set
            {
                isRestoreEnable = value;
                this.RaisePropertyChanged(nameof(IsRestoreEnable));
            }
        }

        private bool isDeleteVisible;
        public bool IsDeleteVisible
        {
            get { return isDeleteVisible; }
            set
            {
                isDeleteVisible = value;
                this.RaisePropertyChanged(nameof(IsDeleteVisible));
            }
        }

        private bool isDeleteEnable;
        public bool IsDeleteEnable
        {
            get { return isDeleteEnable; }
            set
            {
                isDeleteEnable = value;
                this.RaisePropertyChanged(nameof(IsDeleteEnable));
            }
        }

        private bool isDetailInformationVisible;
        public bool IsDetailInformationVisible
        {
            get { return isDetailInformationVisible; }
            set
            {
                isDetailInformationVisible = value;
                this.RaisePropertyChanged(nameof(IsDetailInformationVisible));
            }
        }

        private bool isDetailInformationEnable;
        public bool IsDetailInformationEnable
        {
            get { return isDetailInformationEnable; }
            set
            {
                isDetailInformationEnable = value;
                this.RaisePropertyChanged(nameof(IsDetailInformationEnable));
            }
        }

        private bool isShareVisible;
        public bool IsShareVisible
        {
            get { return isShareVisible; }
            set
            {
                isShareVisible = value;
                this.RaisePropertyChanged(nameof(IsShareVisible));
            }
        }

        private bool isShareEnable;
        public bool IsShareEnable
        {
            get { return isShareEnable; }
            set 
            {
                isShareEnable = value;
                this.RaisePropertyChanged(nameof(IsShareEnable));
            }
        }

        private bool isFavoritesVisible;
        public bool IsFavoritesVisible
        {
            get { return isFavoritesVisible; }
            set
            {
                isFavoritesVisible = value;
                this.RaisePropertyChanged(nameof(IsFavoritesVisible));
            }
        }

        private bool isFavoritesEnable;
        public bool IsFavoritesEnable
        {
            get { return isFavoritesEnable; }
            set
            {
                isFavoritesEnable = value;
                this.RaisePropertyChanged(nameof(IsFavoritesEnable));
            }
        }

        private bool isDownloadVisible;
        public bool IsDownloadVisible
        {
            get { return isDownloadVisible; }
            set
            {
                isDownloadVisible = value;
                this.RaisePropertyChanged(nameof(IsDownloadVisible));
            }
        }

        private bool isDownloadEnable;
        public bool IsDownloadEnable
        {
            get { return isDownloadEnable; }
            set
            {
                isDownloadEnable = value;
                this.RaisePropertyChanged(nameof(IsDownloadEnable));
            }
        }

        /// <summary>
        /// Upload, CreateFolder, Sort, DateMode and ListMode have only a visibility flag, so enable
        /// requests for them have no effect.
        /// </summary>
        private bool isUploadVisible;
        public bool IsUploadVisible
        {
            get { return isUploadVisible; }
            set
            {
                isUploadVisible = value;
                this.RaisePropertyChanged(nameof(IsUploadVisible));
            }
        }

        private bool isCreateFolderVisible;
        public bool IsCreateFolderVisible
        {
            get { return isCreateFolderVisible; }
            set
            {
                isCreateFolderVisible = value;
                this.RaisePropertyChanged(nameof(IsCreateFolderVisible));
            }
        }

        private bool isSortVisible;
        public bool IsSortVisible
        {
            get { return isSortVisible; }
            set
            {
                isSortVisible = value;
                this.RaisePropertyChanged(nameof(IsSortVisible));
            }
        }


    }

    /// <summary>
    /// One sort column. IsDescending raises change notification, but SortName is a plain property
    /// that the shown code sets only when the items are built.
    /// </summary>
    public class SortTypeItem : BindableBase
    {
        private bool isDescending;
        public bool IsDescending
        {
            get { return isDescending; }
            set
            {
                isDescending = value;
                this.RaisePropertyChanged(nameof(IsDescending));
            }
        }
        public SortName SortName { get; set; }
    }
}
