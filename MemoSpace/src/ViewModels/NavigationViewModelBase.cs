/*
 * Base view model for pages shown through Prism region navigation. It keeps per-page view state
 * (list or month mode, favorite filter, sort field and direction) and keeps it in step with a
 * shared top bar through the event aggregator. On navigation in, it stores the context, takes the
 * "datas" parameter as page metadata and title, republishes its state so the top bar matches this
 * page, and subscribes to top-bar command events. On navigation out, it removes those
 * subscriptions and clears the title. Inbound events update state through overridable handlers,
 * while the protected On... methods update state and publish the matching "FromNavigation" events
 * outward.
 */
using System;
using System.Collections.Generic;
using MemoSpace.Events;
using MemoSpace.Model;
using Prism.Events;
using Prism.Regions;

namespace MemoSpace.ViewModels
{
    /// <summary>
    /// Every navigation and journal hook below accepts by default: the view is always a navigation
    /// target, is always kept in history, and never blocks leaving. Subclasses override these to
    /// change that behavior.
    /// </summary>
    public abstract class NavigationViewModelBase : ViewModelBase, IConfirmNavigationRequest, INavigationAware, IJournalAware
    {
        /// <summary>
        /// Backing field for Title, read again by OnScrollVerticalOffsetChanged when it publishes
        /// the title.
        /// </summary>
        private string title;
        /// <summary>
        /// Last vertical offset pushed in by the view through ScrollVerticalOffset.
        /// </summary>
        private double scrollVerticalOffset = 0;
        /// <summary>
        /// Offset at or above which the page title is published to the top bar. Below it, an empty
        /// title is sent instead.
        /// </summary>
        private const double ScrollableHeight = 42;

        /// <summary>
        /// 是否是月模式
        /// </summary>
        protected bool IsMonthMode { get; private set; } = false;

        /// <summary>
        /// 是否是列表模式
        /// </summary>
        protected bool IsListMode { get; private set; } = true;

        /// <summary>
        /// 是否是收藏
        /// </summary>
        protected bool IsFavorite { get; private set; } = false;

        /// <summary>
        /// 排序名称
        /// </summary>
        protected SortName SortName { get; private set; } = SortName.UpdateTime;

        /// <summary>
        /// 排序方式
        /// </summary>
        protected SortType SortType { get; private set; } = SortType.Descending;

        /// <summary>
        /// 页面数据
        /// </summary>
        protected dynamic MetaData { get; set; }

        /// <summary>
        /// 路由服务
        /// </summary>
        protected IRegionManager regionManager;

        /// <summary>
        /// 事件服务
        /// </summary>
        protected IEventAggregator eventAggregator;

        /// <summary>
        /// 导航上下文
        /// </summary>
        protected NavigationContext navContext;

        /// <summary>
        /// Raises change notification on every set, even when the value is unchanged.
        /// </summary>
        public string Title
        {
            get => title;
            set
            {
                title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// The setter stores the value and forwards it to OnScrollVerticalOffsetChanged. It raises
        /// no PropertyChanged, so bindings that read this property are not refreshed.
        /// </summary>
        public double ScrollVerticalOffset
        {
            get => scrollVerticalOffset;
            set
            {
                scrollVerticalOffset = value;
                OnScrollVerticalOffsetChanged(value);
            }
        }

        /// <summary>
        /// Both services are used by nearly every method below, so a null argument only fails at
        /// the first publish or subscribe.
        /// </summary>
        public NavigationViewModelBase(IRegionManager _regionManager, IEventAggregator _eventAggregator)
        {
            regionManager = _regionManager;
            eventAggregator = _eventAggregator;
        }

        public virtual bool PersistInHistory()
        {
            return true;
        }

        public virtual bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public virtual void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            // Confirms at once, so navigating away is never held up.
            continuationCallback(true);
        }

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
            // With a null context, the method returns before storing it, publishing state or
            // subscribing, so this visit gets no handlers.
            if (navigationContext == null)
            {
                return;
            }

            navContext = navigationContext;
            // Attached on each arrival and detached in OnNavigatedFrom or OnViewNavigated, so the
            // handler does not pile up across visits.
            navContext.NavigationService.Navigated += OnViewNavigated;

            //设置头标
            if (navContext.Parameters.ContainsKey("datas"))
            {
                // MetaData is dynamic, so Name here and Id in OnViewNavigated are resolved at
                // runtime; an object lacking them throws a binder exception. Without "datas",
                // MetaData and Title keep their earlier values.
                MetaData = navContext.Parameters["datas"];
                Title = MetaData.Name;
            }

            // The top bar functions are hidden first. The page's remembered state is then
            // republished, so a reused instance restores its own mode, favorite filter and sort.
            eventAggregator.GetEvent<HideTopBarFunctionsEvent>().Publish();
            eventAggregator.GetEvent<ListModeChangedFromNavigationEvent>().Publish(IsListMode);
            eventAggregator.GetEvent<DateModeChangedFromNavigationEvent>().Publish(IsMonthMode);
            eventAggregator.GetEvent<FavoritesChangedFromNavigationEvent>().Publish(IsFavorite);
            eventAggregator.GetEvent<SortChangedFromNavigationEvent>().Publish(new SortEventArgs(SortName, SortType));

            // Subscribing comes last and is paired with UnsubscribeEvents in OnNavigatedFrom, so
            // only the page currently shown reacts to top-bar commands.
            SubscribeEvents();
        }

        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Clearing navContext turns GoBack and GoForward into no-ops until the next arrival.
            if (navContext != null)
            {
                navContext.NavigationService.Navigated -= OnViewNavigated;
                navContext = null;
            }

            //重置头标
            eventAggregator.GetEvent<TitleEvent>().Publish("");

            // Undoes SubscribeEvents; an override of one needs a matching override of the other.
            UnsubscribeEvents();
        }

        /// <summary>
        /// Runs after a navigation finishes. It reports journal state and the selected menu entry
        /// for this page.
        /// </summary>
        protected virtual void OnViewNavigated(object sender, RegionNavigationEventArgs args)
        {
            // The handler detaches only when the sender is a NavigationContext; otherwise it stays
            // attached until OnNavigatedFrom.
            if (sender is NavigationContext navCon)
            {
                navCon.NavigationService.Navigated -= OnViewNavigated;
            }

            // Item1 is CanGoBack and Item2 is CanGoForward; receivers depend on this order.
            var para = Tuple.Create(args.NavigationContext.NavigationService.Journal.CanGoBack, args.NavigationContext.NavigationService.Journal.CanGoForward);
            eventAggregator.GetEvent<NavigatedEnableEvent>().Publish(para);
            // With no "datas" ever received there is no Id to select, so the menu event is
            // skipped.
            if (MetaData != null)
            {
                eventAggregator.GetEvent<SelectedMenuEvent>().Publish(new SelectedMenuEventArgs(MetaData.Id));
            }
        }

        /// <summary>
        /// 订阅事件
        /// </summary>
        protected virtual void SubscribeEvents()
        {
            // Each handler here must be unsubscribed with the same delegate in UnsubscribeEvents.
            // Prism matches subscriptions by the delegate.
            eventAggregator.GetEvent<ListModeChangedEvent>().Subscribe(ListModeChanged);
            eventAggregator.GetEvent<DateModeChangedEvent>().Subscribe(DateModeChanged);
            eventAggregator.GetEvent<RestoreEvent>().Subscribe(Restore);
            eventAggregator.GetEvent<DeleteEvent>().Subscribe(Delete);
            eventAggregator.GetEvent<ShowInformationEvent>().Subscribe(ShowInformation);
            eventAggregator.GetEvent<ShareEvent>().Subscribe(Share);
            eventAggregator.GetEvent<FavoritesEvent>().Subscribe(FavoriteChanged);
            eventAggregator.GetEvent<DownloadEvent>().Subscribe(Download);
            eventAggregator.GetEvent<UploadEvent>().Subscribe(Upload);
            eventAggregator.GetEvent<CreateFolderEvent>().Subscribe(CreateFolder);
            eventAggregator.GetEvent<SortEvent>().Subscribe(SortChanged);
            eventAggregator.GetEvent<GoForwardEvent>().Subscribe(GoForward);
            eventAggregator.GetEvent<GoBackEvent>().Subscribe(GoBack);
            eventAggregator.GetEvent<ToggleDeviceChangedEvent>().Subscribe(RsetData);
        }

        /// <summary>
        /// 取消订阅事件
        /// </summary>
        protected virtual void UnsubscribeEvents()
        {
            // Removes exactly the fourteen handlers added in SubscribeEvents.
            eventAggregator.GetEvent<ListModeChangedEvent>().Unsubscribe(ListModeChanged);
            eventAggregator.GetEvent<DateModeChangedEvent>().Unsubscribe(DateModeChanged);
            eventAggregator.GetEvent<RestoreEvent>().Unsubscribe(Restore);
            eventAggregator.GetEvent<DeleteEvent>().Unsubscribe(Delete);
            eventAggregator.GetEvent<ShowInformationEvent>().Unsubscribe(ShowInformation);
            eventAggregator.GetEvent<ShareEvent>().Unsubscribe(Share);
            eventAggregator.GetEvent<FavoritesEvent>().Unsubscribe(FavoriteChanged);
            eventAggregator.GetEvent<DownloadEvent>().Unsubscribe(Download);
            eventAggregator.GetEvent<UploadEvent>().Unsubscribe(Upload);
            eventAggregator.GetEvent<CreateFolderEvent>().Unsubscribe(CreateFolder);
            eventAggregator.GetEvent<SortEvent>().Unsubscribe(SortChanged);
            eventAggregator.GetEvent<GoForwardEvent>().Unsubscribe(GoForward);
            eventAggregator.GetEvent<GoBackEvent>().Unsubscribe(GoBack);
            eventAggregator.GetEvent<ToggleDeviceChangedEvent>().Unsubscribe(RsetData);
        }

        /// <summary>
        /// 显示模式改变
        /// </summary>
        /// <param name="isMonth"></param>
        protected virtual void DateModeChanged(bool isMonth)
        {
            // Only records the inbound value and publishes nothing, unlike OnDateModeChanged,
            // which the page itself calls.
            IsMonthMode = isMonth;
        }

        /// <summary>
        /// 列表模式改变
        /// </summary>
        /// <param name="isList"></param>
        protected virtual void ListModeChanged(bool isList)
        {
            // Only records the value, so the top bar's own change is not echoed back to it.
            IsListMode = isList;
        }

        /// <summary>
        /// 还原
        /// </summary>
        protected virtual void Restore()
        {

        }

        /// <summary>
        /// 删除
        /// </summary>
        protected virtual void Delete()
        {

        }

        /// <summary>
        /// 包含详情
        /// </summary>
        protected virtual void ShowInformation()
        {

        }

        /// <summary>
        /// 分享
        /// </summary>
        protected virtual void Share()
        {

        }

        /// <summary>
        /// 收藏改变
        /// </summary>
        /// <param name="isFavorite"></param>
        protected virtual void FavoriteChanged(bool isFavorite)
        {
            // Stores the inbound filter only; subclasses override this to reload data.
            IsFavorite = isFavorite;
        }

        /// <summary>
        /// 下载
        /// </summary>
        protected virtual void Download()
        {

        }

        /// <summary>
        /// 新建类别
        /// </summary>
        protected virtual void CreateFolder()
        {

        }

        /// <summary>
        /// 上传
        /// </summary>
        protected virtual void Upload()
        {

        }

        /// <summary>
        /// 排序改变
        /// </summary>
        /// <param name="args"></param>
        protected virtual void SortChanged(SortEventArgs args)
        {
            // Both fields are taken from the event args so they stay a consistent pair.
            SortName = args.SortName;
            SortType = args.SortType;
        }

        /// <summary>
        /// 向前
        /// </summary>
        protected virtual void GoForward()
        {
            // navContext is null before arrival and after leaving. CanGoForward is checked so the
            // journal is only asked to move when an entry exists.
            if (navContext != null && navContext.NavigationService.Journal.CanGoForward)
            {
                navContext.NavigationService.Journal.GoForward();
            }
        }

        /// <summary>
        /// 向后
        /// </summary>
        protected virtual void GoBack()
        {
            // Same guard as GoForward, for the back direction.
            if (navContext != null && navContext.NavigationService.Journal.CanGoBack)
            {
                navContext.NavigationService.Journal.GoBack();
            }
        }

        /// <summary>
        /// 重置数据
        /// </summary>
        protected virtual void RsetData(HdcDeviceInfo info)
        {

        }

        /// <summary>
        /// 功能按钮组状态发生变化-单个
        /// </summary>
        /// <param name="functionType"></param>
        /// <param name="isEnable"></param>
        protected void OnFunctionEnableChanged(TopBarFunctionType functionType, bool isEnable)
        {
            // Sends an Enable-type status for one function; IsVisible is left at its default and
            // the receiver uses StatusType to pick which field applies.
            var info = new TopBarFunctionStatus { FunctionType = functionType, StatusType = StatusChangedType.Enable, IsEnable = isEnable };
            eventAggregator.GetEvent<TopBarFunctionStatusEvent>().Publish(info);
        }

        /// <summary>
        /// 功能按钮组状态发生变化-多个
        /// </summary>
        /// <param name="dic"></param>
        protected void OnFunctionsEnableChanged(Dictionary<TopBarFunctionType, bool> dic)
        {
            // A null or empty dictionary publishes nothing, so listeners never get an empty list.
            if (dic == null || dic.Count == 0)
            {
                return;
            }

            var list = new List<TopBarFunctionStatus>();
            foreach (var item in dic)
            {
                // For example, {Delete: true, Share: false} becomes two Enable statuses sent in
                // one list, in dictionary enumeration order.
                var info = new TopBarFunctionStatus { FunctionType = item.Key, StatusType = StatusChangedType.Enable, IsEnable = item.Value };
                list.Add(info);
            }

            eventAggregator.GetEvent<TopBarMultiFunctionStatusEvent>().Publish(list);
        }

        /// <summary>
        /// 功能可见性发生变化-单个
        /// </summary>
        /// <param name="functionType"></param>
        /// <param name="isVisible"></param>
        protected void OnFunctionVisibleChanged(TopBarFunctionType functionType, bool isVisible)
        {
            // Visible-type counterpart of OnFunctionEnableChanged; IsEnable is left at its
            // default.
            var info = new TopBarFunctionStatus { FunctionType = functionType, StatusType = StatusChangedType.Visible, IsVisible = isVisible };
            eventAggregator.GetEvent<TopBarFunctionStatusEvent>().Publish(info);
        }

        /// <summary>
        /// 功能可见性发生变化-多个
        /// </summary>
        /// <param name="dic"></param>
        protected void OnFunctionsVisibleChanged(Dictionary<TopBarFunctionType, bool> dic)
        {
            // A null or empty input is ignored, as in OnFunctionsEnableChanged.
            if (dic == null || dic.Count == 0)
            {
                return;
            }

            var list = new List<TopBarFunctionStatus>();
            foreach (var item in dic)
            {
                // Each entry becomes a Visible-type status, so the bool is read as visibility, not
                // enablement.
                var info = new TopBarFunctionStatus { FunctionType = item.Key, StatusType = StatusChangedType.Visible, IsVisible = item.Value };
                list.Add(info);
            }

            eventAggregator.GetEvent<TopBarMultiFunctionStatusEvent>().Publish(list);
        }

        /// <summary>
        /// 列表模式改变
        /// </summary>
        /// <param name="isList"></param>
        protected void OnListModeChanged(bool isList)
        {
            // Used when the page itself changes mode. State is updated and then sent outward, so
            // the top bar follows.
            IsListMode = isList;
            eventAggregator.GetEvent<ListModeChangedFromNavigationEvent>().Publish(IsListMode);
        }

        /// <summary>
        /// 显示模式改变
        /// </summary>
        /// <param name="isMonth"></param>
        protected void OnDateModeChanged(bool isMonth)
        {
            IsMonthMode = isMonth;
            // Outbound counterpart of DateModeChanged; the new value is stored before it is
            // published.
            eventAggregator.GetEvent<DateModeChangedFromNavigationEvent>().Publish(IsMonthMode);
        }

        /// <summary>
        /// 收藏状态改变
        /// </summary>
        /// <param name="isFavorite"></param>
        protected void OnFavoriteChanged(bool isFavorite)
        {
            IsFavorite = isFavorite;
            // The published value equals the one just stored in IsFavorite.
            eventAggregator.GetEvent<FavoritesChangedFromNavigationEvent>().Publish(isFavorite);
        }

        /// <summary>
        /// 排序改变
        /// </summary>
        /// <param name="sortName"></param>
        /// <param name="sortType"></param>
        protected virtual void OnSortChanged(SortName sortName, SortType sortType)
        {
            // Virtual, unlike the other outbound On... methods, so a subclass can re-sort before
            // or after notifying the top bar.
            SortName = sortName;
            SortType = sortType;

            // Built with an object initializer, while OnNavigatedTo uses the two-argument
            // constructor; both carry the same two fields.
            var sortInfo = new SortEventArgs
            {
                SortName = sortName,
                SortType = sortType
            };
            eventAggregator.GetEvent<SortChangedFromNavigationEvent>().Publish(sortInfo);
        }

        /// <summary>
        /// 功能按钮组启用
        /// </summary>
        protected void EnableFunctions()
        {
            // Enables six functions (restore, delete, detail information, share, favorites,
            // download) in a single multi-status event. Upload and create-folder are not part of
            // this set.
            var restore = new TopBarFunctionStatus { FunctionType = TopBarFunctionType.Restore, StatusType = StatusChangedType.Enable, IsEnable = true };
            var delete = new TopBarFunctionStatus { FunctionType = TopBarFunctionType.Delete, StatusType = StatusChangedType.Enable, IsEnable = true };
            var detailInfo = new TopBarFunctionStatus { FunctionType = TopBarFunctionType.DetailInformation, StatusType = StatusChangedType.Enable, IsEnable = true };
            var share = new TopBarFunctionStatus { FunctionType = TopBarFunctionType.Share, StatusType = StatusChangedType.Enable, IsEnable = true };
            var favorite = new TopBarFunctionStatus { FunctionType = TopBarFunctionType.Favorites, StatusType = StatusChangedType.Enable, IsEnable = true };
            var download = new TopBarFunctionStatus { FunctionType = TopBarFunctionType.Download, StatusType = StatusChangedType.Enable, IsEnable = true };
            var info = new List<TopBarFunctionStatus> { restore, delete, detailInfo, share, favorite, download };
            eventAggregator.GetEvent<TopBarMultiFunctionStatusEvent>().Publish(info);
        }

        /// <summary>
        /// 功能按钮组禁用
        /// </summary>
        protected void DisableFunctions()
        {
            // Mirror of EnableFunctions: the same six functions, all sent with IsEnable false in
            // one event.
            var restore = new TopBarFunctionStatus { FunctionType = TopBarFunctionType.Restore, StatusType = StatusChangedType.Enable, IsEnable = false };
            var delete = new TopBarFunctionStatus { FunctionType = TopBarFunctionType.Delete, StatusType = StatusChangedType.Enable, IsEnable = false };
            var detailInfo = new TopBarFunctionStatus { FunctionType = TopBarFunctionType.DetailInformation, StatusType = StatusChangedType.Enable, IsEnable = false };
            var share = new TopBarFunctionStatus { FunctionType = TopBarFunctionType.Share, StatusType = StatusChangedType.Enable, IsEnable = false };
            var favorite = new TopBarFunctionStatus { FunctionType = TopBarFunctionType.Favorites, StatusType = StatusChangedType.Enable, IsEnable = false };
            var download = new TopBarFunctionStatus { FunctionType = TopBarFunctionType.Download, StatusType = StatusChangedType.Enable, IsEnable = false };
            var info = new List<TopBarFunctionStatus> { restore, delete, detailInfo, share, favorite, download };
            eventAggregator.GetEvent<TopBarMultiFunctionStatusEvent>().Publish(info);
        }

        /// <summary>
        /// 滚动高度改变
        /// </summary>
        /// <param name="offsetY"></param>
        protected void OnScrollVerticalOffsetChanged(double offsetY)
        {
            //修改Title
            if (offsetY >= ScrollableHeight)
            {
                // With the threshold of 42, an offset of 42 or more publishes the current Title.
                // An offset of 41.9 falls to the else branch and publishes an empty title.
                eventAggregator.GetEvent<TitleEvent>().Publish(Title);
            }
            else
            {
                eventAggregator.GetEvent<TitleEvent>().Publish("");
            }
        }
    }
}
