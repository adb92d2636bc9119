/*
 * Mirrors the state of a background sync process in a WPF view model: it shows how many items are
 * syncing or have failed, the bytes and time left, and whether syncing is paused, and it keeps the
 * tray icon, tray menu and system-sleep setting in step with that state. Count updates arrive
 * through the event aggregator, and each one triggers a synchronous size query over a named pipe
 * before the TransferStatus is recomputed. Start and pause requests come from bound commands or
 * aggregator events; each sends a command code over the same pipe. A pause also arms
 * syncPauseTimer, which restarts syncing when it fires. Every status change flows through the
 * TransferStatus setter into OnTransferStatusChanged, which updates the tray and sleep state on
 * the UI dispatcher.
 */
using Microsoft.Win32;
using MemoSpace.Events;
using MemoSpace.Helpers;
using MemoSpace.Model;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.EntitiesLibrary.Transmit;
using System;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace MemoSpace.ViewModels.Transmission
{
    public class UCTransferListViewModel : NavigationViewModelBase
    {
        private const double KB = 1024d;
        /// <summary>
        /// Besides its name, this serves as the milliseconds-per-second factor when the
        /// power-resume handler converts between timer intervals and elapsed seconds.
        /// </summary>
        private const double UPDATE_INTERVAL = 1000d;
        private const double PERCENT = 100d;
        /// <summary>
        /// Pause lengths are in milliseconds because they are assigned directly to
        /// System.Timers.Timer.Interval; for example, 30 * 60 * 1000 = 1,800,000.
        /// </summary>
        private const double THIRTY_MINUTES = 30 * 60 * 1000;
        private const double ONE_HOUR = 60 * 60 * 1000;
        private const double THREE_HOURS = 3 * 60 * 60 * 1000;
        private const double TWELVE_HOURS = 12 * 60 * 60 * 1000;

        private string syncingDescp;
        private string syncFailedDescp;
        private string pausedDescp;
        /// <summary>
        /// The two tray menus are swapped by OnStartSyncingVisibleChanged: startTrayContextMenu is
        /// shown while the start action is visible, and pauseTrayContextMenu while syncing runs.
        /// </summary>
        private ContextMenu pauseTrayContextMenu;
        private ContextMenu startTrayContextMenu;
        private Timer syncPauseTimer;
        /// <summary>
        /// Records when syncPauseTimer was last (re)started, so the power-resume handler can work
        /// out how much of the pause is left; it is null while no pause is pending.
        /// </summary>
        private DateTime? timerStopTime;

        #region Public Properties

        protected int transferCount { get; set; }
        public int TransferCount
        {
            get { return this.transferCount; }
            private set
            {
                this.transferCount = value;
                this.RaisePropertyChanged("TransferCount");
            }
        }

        private string syncProgressDescription;
        public string SyncProgressDescription
        {
            get { return this.syncProgressDescription; }
            set
            {
                this.syncProgressDescription = value;
                this.RaisePropertyChanged("SyncProgressDescription");
            }
        }

        private long remainSize;
        public long RemainSize
        {
            get { return this.remainSize; }
            set
            {
                if (this.remainSize != value)
                {
                    this.remainSize = value;
                    this.RaisePropertyChanged("RemainSize");
                }
            }
        }

        private string remainTime;
        public string RemainTime
        {
            get { return this.remainTime; }
            set
            {
                if (!string.Equals(this.remainTime, value))
                {
                    this.remainTime = value;
                    this.RaisePropertyChanged("RemainTime");
                }
            }
        }

        /// <summary>
        /// Starts true, so the syncing child view is the default; OnNavigatedTo re-applies it on
        /// every navigation.
        /// </summary>
        private bool isSyncingViewVisible = true;
        public bool IsSyncingViewVisible
        {
            get { return this.isSyncingViewVisible; }
            set
            {
                // The change notification is raised even when the value is unchanged, but
                // navigation only runs on a real change, so setting the same value never
                // re-navigates the region.
                var oldValue = this.isSyncingViewVisible;
                this.isSyncingViewVisible = value;
                this.RaisePropertyChanged("IsSyncingViewVisible");
                if (oldValue != value)
                {
                    this.OnSyncingViewVisibleChanged(value);
                }
            }
        }

        private bool isStartSyncingVisible = true;
        public bool IsStartSyncingVisible
        {
            get { return this.isStartSyncingVisible; }
            set
            {
                // The comparison reads the property getter, which returns the same field;
                // tray-menu swapping happens only on an actual change.
                if (this.IsStartSyncingVisible != value)
                {
                    this.isStartSyncingVisible = value;
                    this.RaisePropertyChanged("IsStartSyncingVisible");
                    this.OnStartSyncingVisibleChanged(value);
                }
            }
        }

        private bool isAllRetryVisible;
        public bool IsAllRetryVisible
        {
            get { return this.isAllRetryVisible; }
            set
            {
                if (this.isAllRetryVisible != value)
                {
                    this.isAllRetryVisible = value;
                    this.RaisePropertyChanged("IsAllRetryVisible");
                }
            }
        }

        private int syncFailedCount;
        public int SyncFailedCount
        {
            get { return this.syncFailedCount; }
            private set
            {
                this.syncFailedCount = value;
                this.RaisePropertyChanged("SyncFailedCount");
                // While the failed-items view is showing, the retry-all button follows the failed
                // count, so it hides as soon as the count drops to zero.
                if (!this.IsSyncingViewVisible)
                {
                    this.IsAllRetryVisible = this.SyncFailedCount > 0;
                }
            }
        }

        private TransferStatus transferStatus;
        public TransferStatus TransferStatus
        {
            get { return this.transferStatus; }
            set
            {
                // The old value is captured before assignment so OnTransferStatusChanged can
                // choose tray balloons by transition, for example Paused to Transferring shows the
                // resumed balloon.
                var oldValue = this.transferStatus;
                this.transferStatus = value;
                this.RaisePropertyChanged("TransferStatus");
                OnTransferStatusChanged(value, oldValue);
            }
        }

        #endregion

        #region Commands

        public DelegateCommand OpenSyncDiskCommand
        {
            get;
            private set;
        }

        public DelegateCommand AllRetryCommand
        {
            get;
            private set;
        }

        public DelegateCommand<object> StartSyncingCommand
        {
            get;
            private set;
        }

        public DelegateCommand<object> PauseSyncingForThirtyMinutesCommand
        {
            get;
            private set;
        }

        public DelegateCommand<object> PauseSyncingForOneHourCommand
        {
            get;
            private set;
        }

        public DelegateCommand<object> PauseSyncingForThreeHoursCommand
        {
            get;
            private set;
        }

        public DelegateCommand<object> PauseSyncingForTwelveHoursCommand
        {
            get;
            private set;
        }

        #endregion

        public UCTransferListViewModel(IRegionManager _regionManager, IEventAggregator _eventAggregator)
            : base(_regionManager, _eventAggregator)
        {
            // FindResource throws if a key is missing, so these string resources must exist when
            // the view model is built; the syncing and failed texts are format strings that later
            // receive a count.
            this.syncingDescp = Application.Current.FindResource("TranSyncTitle").ToString();
            this.syncFailedDescp = Application.Current.FindResource("TranSyncFailedDescp").ToString();
            this.pausedDescp = Application.Current.FindResource("SyncPause").ToString();
            this.SyncProgressDescription = Application.Current.FindResource("TranNoSyncTask").ToString();

            this.startTrayContextMenu = Application.Current.TryFindResource("TrayMenuPaused") as ContextMenu;
            this.pauseTrayContextMenu = Application.Current.TryFindResource("TrayMenuSyncing") as ContextMenu;
            // The tray starts with the menu that offers starting sync, which matches
            // IsStartSyncingVisible starting as true.
            TrayHelper.Current.ChangedTrayContextMenu(this.startTrayContextMenu);
            // The timer is created with a 30-minute interval but not started; only a pause starts
            // it, and every pause path resets Interval first.
            this.syncPauseTimer = new System.Timers.Timer(THIRTY_MINUTES);
            this.syncPauseTimer.Elapsed += new ElapsedEventHandler(this.SyncPauseTimer_Elapsed);

            this.AllRetryCommand = new DelegateCommand(this.AllRetry);
            this.StartSyncingCommand = new DelegateCommand<object>(this.StartSyncing);
            this.PauseSyncingForThirtyMinutesCommand = new DelegateCommand<object>(this.PauseSyncingForThirtyMinutes);
            this.PauseSyncingForOneHourCommand = new DelegateCommand<object>(this.PauseSyncingForOneHour);
            this.PauseSyncingForThreeHoursCommand = new DelegateCommand<object>(this.PauseSyncingForThreeHours);
            this.PauseSyncingForTwelveHoursCommand = new DelegateCommand<object>(this.PauseSyncingForTwelveHours);
            this.OpenSyncDiskCommand = new DelegateCommand(() =>
            {
                CommonFunHelper.OpenSyncDiskDirectory(MainContext.Current.SetData.SyncPath);
            });

            // These aggregator subscriptions are how other parts of the app request start/pause
            // and push transfer counts into this view model.
            this.eventAggregator.GetEvent<StartSyncingEvent>().Subscribe(this.StartSyncingReceived);
            this.eventAggregator.GetEvent<PauseSyncingEvent>().Subscribe(this.PauseSyncingReceived);
            this.eventAggregator.GetEvent<TransferCountChangedEvent>().Subscribe(this.OnTransferCountChanged);
            
            // SystemEvents raises PowerModeChanged on a system thread; the handler uses it to
            // adjust a pending pause after sleep or hibernation.
            Microsoft.Win32.SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Navigating back to this view re-navigates the child region, so the shown child view
            // and the retry button match IsSyncingViewVisible even though the property itself did
            // not change.
            this.OnSyncingViewVisibleChanged(this.IsSyncingViewVisible);
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
        }

        #region Command Methods

        /// <summary>
        /// 开始同步
        /// </summary>
        /// <param name="obj"></param>
        private void StartSyncing(object obj)
        {
            // The pending auto-resume is cancelled, and its start time cleared, before the
            // Transferring check, so even a redundant start request removes any scheduled timer.
            if (this.syncPauseTimer.Enabled)
            {
                this.syncPauseTimer.Stop();
            }
            this.timerStopTime = null;

            if (this.TransferStatus == TransferStatus.Transferring)
            {
                return;
            }

            // The time text is cleared so the pause label disappears at once; UpdateProgress fills
            // in an estimate on the next count update.
            this.RemainTime = string.Empty;
            this.IsStartSyncingVisible = false;
            this.TransferStatus = TransferStatus.Transferring;

            // The pipe send runs on a pool thread so the UI thread is not blocked waiting on the
            // sync process.
            Task.Factory.StartNew(() =>
            {
                IPCHelper.IPCClientSend(@"\\.\pipe\MemoSpaceSyncPipe", (uint)PipeRole.UI, 5u, "-1");
            });
        }

        /// <summary>
        /// 暂停同步 30分钟
        /// </summary>
        /// <param name="obj"></param>
        private void PauseSyncingForThirtyMinutes(object obj)
        {
            // The timer is restarted even when already paused, so choosing a new pause length
            // replaces the remaining time instead of adding to it.
            if (this.syncPauseTimer.Enabled)
            {
                this.syncPauseTimer.Stop();
            }
            this.syncPauseTimer.Interval = THIRTY_MINUTES;
            this.syncPauseTimer.Start();
            // The restart time is stored so a later power resume can subtract the elapsed time
            // from this interval.
            this.timerStopTime = DateTime.Now;

            // When already paused, only the timer is rescheduled, and no second pause code is sent
            // over the pipe.
            if (this.TransferStatus == TransferStatus.Paused)
            {
                return;
            }

            // The full-width parentheses around the paused text match the format UpdateProgress
            // uses while paused.
            this.RemainTime = string.Format("（{0}）", pausedDescp);
            this.IsStartSyncingVisible = true;
            this.TransferStatus = TransferStatus.Paused;

            Task.Factory.StartNew(() =>
            {
                IPCHelper.IPCClientSend(@"\\.\pipe\MemoSpaceSyncPipe", (uint)PipeRole.UI, 6u, "-1");
            });
        }

        /// <summary>
        /// 暂停同步 1小时
        /// </summary>
        /// <param name="obj"></param>
        private void PauseSyncingForOneHour(object obj)
        {
            // Same sequence as the 30-minute pause, using ONE_HOUR (3,600,000 ms) as the interval.
            if (this.syncPauseTimer.Enabled)
            {
                this.syncPauseTimer.Stop();
            }
            this.syncPauseTimer.Interval = ONE_HOUR;
            this.syncPauseTimer.Start();
            this.timerStopTime = DateTime.Now;

            if (this.TransferStatus == TransferStatus.Paused)
            {
                return;
            }

            this.RemainTime = string.Format("（{0}）", pausedDescp);
            this.IsStartSyncingVisible = true;
            this.TransferStatus = TransferStatus.Paused;

            Task.Factory.StartNew(() =>
            {
                IPCHelper.IPCClientSend(@"\\.\pipe\MemoSpaceSyncPipe", (uint)PipeRole.UI, 6u, "-1");
            });
        }

        /// <summary>
        /// 暂停同步 3小时
        /// </summary>
        /// <param name="obj"></param>
        private void PauseSyncingForThreeHours(object obj)
        {
            // Same sequence as the 30-minute pause, using THREE_HOURS (10,800,000 ms) as the
            // interval.
            if (this.syncPauseTimer.Enabled)
            {
                this.syncPauseTimer.Stop();
            }
            this.syncPauseTimer.Interval = THREE_HOURS;
            this.syncPauseTimer.Start();
            this.timerStopTime = DateTime.Now;

            if (this.TransferStatus == TransferStatus.Paused)
            {
                return;
            }

            this.RemainTime = string.Format("（{0}）", pausedDescp);
            this.IsStartSyncingVisible = true;
            this.TransferStatus = TransferStatus.Paused;

            Task.Factory.StartNew(() =>
            {
                IPCHelper.IPCClientSend(@"\\.\pipe\MemoSpaceSyncPipe", (uint)PipeRole.UI, 6u, "-1");
            });
        }

        /// <summary>
        /// 暂停同步 12小时
        /// </summary>
        /// <param name="obj"></param>
        private void PauseSyncingForTwelveHours(object obj)
        {
            // Same sequence as the 30-minute pause, using TWELVE_HOURS (43,200,000 ms) as the
            // interval.
            if (this.syncPauseTimer.Enabled)
            {
                this.syncPauseTimer.Stop();
            }
            this.syncPauseTimer.Interval = TWELVE_HOURS;
            this.syncPauseTimer.Start();
            this.timerStopTime = DateTime.Now;

            if (this.TransferStatus == TransferStatus.Paused)
            {
                return;
            }

            this.RemainTime = string.Format("（{0}）", pausedDescp);
            this.IsStartSyncingVisible = true;
            this.TransferStatus = TransferStatus.Paused;

            Task.Factory.StartNew(() =>
            {
                IPCHelper.IPCClientSend(@"\\.\pipe\MemoSpaceSyncPipe", (uint)PipeRole.UI, 6u, "-1");
            });
        }

        private void AllRetry()
        {
            // Retry is only broadcast when there are failures; the handlers of
            // AllRetryForSyncFailedEvent perform the actual retry.
            if (this.SyncFailedCount > 0)
            {
                this.eventAggregator.GetEvent<AllRetryForSyncFailedEvent>().Publish();
            }
        }

        #endregion

        #region Receiveds

        private void StartSyncingReceived()
        {
            // A start request arriving through the aggregator is ignored when nothing is queued,
            // so a status of Transferring is not set with nothing to transfer.
            if (this.TransferCount == 0)
            {
                return;
            }
            StartSyncing(null);
        }

        private void PauseSyncingReceived(PauseTime interval)
        {
            // When already paused, only the timer is rescheduled; the enum's numeric value is used
            // directly as the interval in milliseconds, and no pipe message is sent.
            if (this.TransferStatus == TransferStatus.Paused)
            {
                if (this.syncPauseTimer.Enabled)
                {
                    this.syncPauseTimer.Stop();
                }
                this.syncPauseTimer.Interval = (double)interval;
                this.syncPauseTimer.Start();
                this.timerStopTime = DateTime.Now;
                return;
            }

            // Only a running sync is paused; for None, Failed or Completed the request is dropped,
            // and an enum value with no case also does nothing.
            if (this.TransferStatus == TransferStatus.Transferring)
            {
                switch (interval)
                {
                    case PauseTime.ThirtyMinutes:
                        this.PauseSyncingForThirtyMinutes(null);
                        break;
                    case PauseTime.OneHour:
                        this.PauseSyncingForOneHour(null);
                        break;
                    case PauseTime.ThreeHours:
                        this.PauseSyncingForThreeHours(null);
                        break;
                    case PauseTime.TwelveHours:
                        this.PauseSyncingForTwelveHours(null);
                        break;
                }
            }
        }

        #endregion

        #region Events

        private void OnSyncingViewVisibleChanged(bool isVisible)
        {
            // The visible child view and the retry-all button are kept in step: the button only
            // ever shows on the failed view, and only when there are failures.
            if (isVisible)
            {
                this.IsAllRetryVisible = false;
                this.regionManager.RequestNavigate("TransferListRegion", "UCSynchronizing");
            }
            else
            {
                this.IsAllRetryVisible = this.SyncFailedCount > 0;
                this.regionManager.RequestNavigate("TransferListRegion", "UCSynchronizationFailed");
            }
        }

        private void OnTransferCountChanged(TransferCountModel model)
        {
            // A null payload is ignored, which leaves every count and the status unchanged.
            if (model == null)
            {
                return;
            }

            this.TransferCount = model.SyncingCount;
            this.SyncFailedCount = model.SyncFailedCount;
            // The syncing count is forwarded on another event, so listeners get it without
            // subscribing to the full model.
            this.eventAggregator.GetEvent<DownloadCountChangedEvent>().Publish(this.TransferCount);

            // Progress is refreshed before the status branches, so while paused the remaining size
            // still updates but the time shows the paused label.
            this.UpdateProgress();

            // While paused, counts do not change the status, so a count update cannot silently
            // resume the display; only a start request or the timer does that.
            if (this.TransferStatus == TransferStatus.Paused)
            {
                this.SyncProgressDescription = Application.Current.FindResource("TranPauseSyn").ToString();
                return;
            }

            // The four branches cover each combination of count values. For example, 3 syncing and
            // 2 failed gives Transferring, with both formatted texts joined by a full-width comma.
            if (this.TransferCount > 0 && this.SyncFailedCount > 0)
            {
                this.TransferStatus = TransferStatus.Transferring;
                this.SyncProgressDescription = string.Format(this.syncingDescp, this.TransferCount) + "，" + string.Format(this.syncFailedDescp, this.SyncFailedCount);
            }
            else if (this.TransferCount > 0 && this.SyncFailedCount == 0)
            {
                this.TransferStatus = TransferStatus.Transferring;
                this.SyncProgressDescription = string.Format(this.syncingDescp, this.TransferCount);
            }
            else if (this.TransferCount == 0 && this.SyncFailedCount > 0)
            {
                this.TransferStatus = TransferStatus.Failed;
                this.SyncProgressDescription = string.Format(this.syncFailedDescp, this.SyncFailedCount);
            }
            else if (this.TransferCount == 0 && this.SyncFailedCount == 0 && this.TransferStatus != TransferStatus.None)
            {
                this.TransferStatus = TransferStatus.Completed;
                this.SyncProgressDescription = string.Format("{0}，{1}", Application.Current.TryFindResource("TranSynDone"), Application.Current.TryFindResource("TranNoSyncTask"));
            }
        }

        private void OnTransferStatusChanged(TransferStatus newStatus, TransferStatus oldStatus)
        {
            // Assignments to TransferStatus with the same value reach this method often, from
            // every count update, so they end here without touching the tray.
            if (newStatus == oldStatus)
            {
                return;
            }

            // Invoke marshals to the UI dispatcher because this can run on a timer or pipe thread,
            // for example when the pause timer fires and calls StartSyncing.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                if (newStatus == TransferStatus.Paused)
                {
                    this.IsStartSyncingVisible = true;
                    TrayHelper.Current.ChangeTrayIcon(TrayHelper.IconState.Pause);
                    // The paused balloon appears only on entry into Paused, never on a repeated
                    // Paused assignment.
                    if (oldStatus != TransferStatus.Paused)
                    {
                        TrayHelper.Current.ShowBalloon(Application.Current.FindResource("Tray_SyncHasBeenPaused").ToString(), Application.Current.FindResource("Tray_SyncIsPausedForTheCurrentFile").ToString(), 3000);
                    }

                    this.SetSystemSleep(false);
                }
                else if (newStatus == TransferStatus.Transferring)
                {
                    this.IsStartSyncingVisible = false;
                    TrayHelper.Current.ChangeTrayIcon(TrayHelper.IconState.Sync);
                    // The resumed balloon appears only when leaving Paused, not when moving from
                    // None, Failed or Completed to Transferring.
                    if (oldStatus == TransferStatus.Paused)
                    {
                        TrayHelper.Current.ShowBalloon(Application.Current.FindResource("Tray_SynchronizationResumed").ToString(), Application.Current.FindResource("Tray_TheCurrentFileIsSynchronizing").ToString(), 3000);
                    }

                    // Sleep is held off only while Transferring; every other status releases the
                    // hold through SetSystemSleep(false).
                    this.SetSystemSleep(true);
                }
                else
                {
                    this.IsStartSyncingVisible = true;
                    TrayHelper.Current.ChangeTrayIcon(TrayHelper.IconState.Default);
                    this.SetSystemSleep(false);
                }
            }));
        }

        #endregion

        /// <summary>
        /// 刷新进度
        /// </summary>
        private void UpdateProgress()
        {
            // With nothing syncing, the pipe is not queried, and both remaining size and time are
            // cleared.
            if (this.TransferCount == 0)
            {
                this.RemainSize = 0;
                this.RemainTime = string.Empty;
                return;
            }

            // This is a synchronous pipe round trip on the calling thread; a null result, from an
            // empty reply or a logged exception, clears the display the same way as zero count.
            var size = GetTransferSize(SyncTaskType.None);
            if (size == null)
            {
                this.RemainSize = 0;
                this.RemainTime = string.Empty;
                return;
            }
            // The remaining size is clamped at zero because the sizes are unsigned, and
            // subtracting a larger transferred total would wrap around. For example, TotalSize 500
            // and TotalTransSize 800 gives 0; 800 and 500 gives 300.
            this.RemainSize = size.TotalSize > size.TotalTransSize ? (long)(size.TotalSize - size.TotalTransSize) : 0;
            if (this.TransferStatus == TransferStatus.Paused)
            {
                this.RemainTime = string.Format("（{0}）", this.pausedDescp);
                return;
            }

            // The rate is the sum of the download and upload increments; if both are zero,
            // GetRemainTime returns empty and no estimate is shown.
            ulong speedRate = size.IncrementDownSize + size.IncrementUpSize;
            string remainTime = this.GetRemainTime(this.RemainSize, speedRate);

            // An empty estimate leaves the time text blank rather than showing the label with no
            // value.
            this.RemainTime = string.IsNullOrEmpty(remainTime) ? string.Empty : string.Format("（{0}：{1}）", Application.Current.FindResource("EstimatedTimeRemaining"), remainTime);
        }

        /// <summary>
        /// The quotient totalSize / speedRate is taken as seconds and split into day, hour, minute
        /// and second parts with resource unit labels, skipping zero parts. For example, 3,725,000
        /// and 1000 give 3725 s, which is 1 h 2 min 5 s.
        /// </summary>
        private string GetRemainTime(long totalSize, double speedRate)
        {
            if (totalSize == 0 || speedRate == 0)
            {
                return string.Empty;
            }

            TimeSpan timeSpan = TimeSpan.FromSeconds(totalSize / speedRate);
            // Any fractional part rounds the estimate up by a whole second. For example, 3725.5 s
            // has 500 ms, so it becomes 3726.5 s and displays 1 h 2 min 6 s; without this, values
            // under one second would produce an empty string.
            if (timeSpan.Milliseconds > 0)
            {
                timeSpan = timeSpan.Add(TimeSpan.FromSeconds(1));
            }

            string remainTime = string.Empty;

            // The day part assigns, and later parts append, so the order of these checks is the
            // display order; for example, exactly 3600 s shows only the hour part.
            if (timeSpan.Days != 0)
                remainTime = $"{timeSpan.Days}{Application.Current.TryFindResource("DayName")}";
            if (timeSpan.Hours != 0)
                remainTime += $"{timeSpan.Hours}{Application.Current.TryFindResource("TranStrHours")}";
            if (timeSpan.Minutes != 0)
                remainTime += $"{timeSpan.Minutes}{Application.Current.TryFindResource("TranStrMinutes")}";
            if (timeSpan.Seconds != 0)
                remainTime += $"{timeSpan.Seconds}{Application.Current.TryFindResource("TranStrSeconds")}";
            return remainTime;
        }

        /// <summary>
        /// Elapsed runs on a pool thread; the timer's AutoReset is not changed, so it is stopped
        /// here to make the pause a one-shot before syncing restarts.
        /// </summary>
        private void SyncPauseTimer_Elapsed(object sender, ElapsedEventArgs args)
        {
            if (this.syncPauseTimer.Enabled)
            {
                this.syncPauseTimer.Stop();
                this.StartSyncing(null);
            }
        }

        /// <summary>
        /// 获取同步大小
        /// </summary>
        /// <param name="taskType">同步任务类型，为None时，获取所有大小</param>
        private TransferSizeModel GetTransferSize(SyncTaskType taskType)
        {
            // Returns null when the reply is empty or any exception is thrown, after logging it;
            // UpdateProgress treats null as having no size data.
            TransferSizeModel transferSize = null;
            try
            {
                // The task type is sent as its unsigned numeric value in string form, and the
                // reply is expected to be JSON for TransferSizeModel.
                string info = IPCHelper.IPCClientSend(@"\\.\pipe\MemoSpaceSyncPipe", (uint)PipeRole.UI, 19u, ((uint)taskType).ToString());
                if (!string.IsNullOrEmpty(info))
                {
                    transferSize = JsonConvert.DeserializeObject<TransferSizeModel>(info);
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("transfer list get taskcount exception", ex);
            }

            return transferSize;
        }

        #region Properties
        /// <summary>
        /// Showing the start action means syncing is not running, so the tray gets the menu for the
        /// paused state, and the reverse while syncing.
        /// </summary>
        private void OnStartSyncingVisibleChanged(bool isVisible)
        {
            if (isVisible)
            {
                TrayHelper.Current.ChangedTrayContextMenu(this.startTrayContextMenu);
            }
            else
            {
                TrayHelper.Current.ChangedTrayContextMenu(this.pauseTrayContextMenu);
            }
        }

        /// <summary>
        /// Tracks whether a prevent-sleep call is active, so PreventSystemSleep and
        /// RestoreSystemSleep are each called only once per transition and always in pairs.
        /// </summary>
        private bool hasPreventSystemSleep = false;
        /// <summary>
        /// Repeated calls with the same argument do nothing. For example, Transferring to
        /// Transferring leaves the single existing prevent call in place, and two restores in a row
        /// issue only one.
        /// </summary>
        private void SetSystemSleep(bool preventSystemSleep)
        {
            if (preventSystemSleep)
            {
                if (!this.hasPreventSystemSleep)
                {
                    this.hasPreventSystemSleep = true;
                    SystemSleepHelper.PreventSystemSleep(false);
                }
            }
            else
            {
                if (this.hasPreventSystemSleep)
                {
                    this.hasPreventSystemSleep = false;
                    SystemSleepHelper.RestoreSystemSleep();
                }
            }
        }

        /// <summary>
        /// 休眠恢复：PowerModes.Resume
        /// 盒子恢复正常状态也会触发，只有休眠恢复的情况，才进行恢复
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs args)
        {
            // Only PowerModes.Resume is handled; suspend and status-change notifications do
            // nothing here.
            if (args.Mode == PowerModes.Resume)
            {
                SystemLogHelper.WriteLogInfo(string.Format("system is resume at {0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                //恢复定时器，如果暂停时间已过，则直接开始同步，否则减去已经过去的时间
                if (this.syncPauseTimer.Enabled && this.timerStopTime.HasValue)
                {
                    double timeStopped = 0;
                    timeStopped = (DateTime.Now - this.timerStopTime.Value).TotalSeconds;
                    // Elapsed time is in seconds and the interval in milliseconds, hence the
                    // division. For example, a one-hour pause (3,600,000 ms) with 4000 s elapsed
                    // exceeds 3600 s, so syncing starts at once.
                    if (timeStopped > this.syncPauseTimer.Interval / UPDATE_INTERVAL)
                    {
                        this.StartSyncing(null);
                    }
                    else
                    {
                        this.syncPauseTimer.Stop();
                        // Otherwise the pause is shortened by the time already elapsed. For
                        // example, 1500 s into a one-hour pause leaves 3,600,000 - 1,500,000 =
                        // 2,100,000 ms. timerStopTime is reset so a later resume subtracts from
                        // this new interval.
                        var remainingInterval = this.syncPauseTimer.Interval - timeStopped * UPDATE_INTERVAL;
                        this.syncPauseTimer.Interval = remainingInterval < 0 ? 0 : remainingInterval;
                        this.syncPauseTimer.Start();
                        this.timerStopTime = DateTime.Now;
                    }
                }
            }
        }
        #endregion
    }
}
