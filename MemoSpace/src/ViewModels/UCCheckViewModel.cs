/*
 * Drives the startup check screen: a background worker waits until the shared full-sync status
 * reaches Done or Failed, then unlocks navigation, opens the sync folder and starts update checks.
 * Alongside, a 5-second thread-pool timer keeps the MemoSpaceSync process alive while sync is
 * enabled and initialised, and a 24-hour dispatcher timer reruns the update check. Shared state
 * lives in MainContext.Current (settings and full-sync status). Prism events from other views
 * start, stop or reset the timers, pause restarts of the sync helper and rerun the wait after the
 * setup wizard. Default settings are written once, at construction, when none are stored.
 */
using MemoSpace.Events;
using MemoSpace.Helpers;
using MemoSpace.Views;
using MemoSpace.Views.Setting;
using MemoSpace.Views.Wizard;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CommonLibrary.SDK;
using Recreation.EntitiesLibrary.Setting;
using Recreation.IService;
using Recreation.Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Threading;

namespace MemoSpace.ViewModels
{
    /// <summary>
    /// Navigation target that blocks leaving the view until a full sync has completed; canOut is
    /// the gate.
    /// </summary>
    public class UCCheckViewModel : NavigationViewModelBase
    {
        /// <summary>
        /// Period between checks for the sync helper process, in milliseconds as
        /// System.Timers.Timer expects.
        /// </summary>
        private const double SynworkTimerInterval = 5 * 1000;//5s
        /// <summary>
        /// Written as both AppVersion and HDCVersion when a fresh settings record is created.
        /// </summary>
        private const string DefaultVerison = "1.0.1";
        private System.Timers.Timer synworkTimer;
        private BackgroundWorker initWorker;
        private IContainerProvider container;
        /// <summary>
        /// Gate read by ConfirmNavigationRequest; set true only after a full sync ends with Done,
        /// and reset on every navigation to this view.
        /// </summary>
        private bool canOut;
        /// <summary>
        /// Used as hours: the update timer fires every 24 hours.
        /// </summary>
        private const int UpdateCheckIntervalHours = 24;
        /// <summary>
        /// Cleared by SyncIsStartEvent to stop the 5-second tick from launching the sync helper;
        /// starts true, so the helper is launched by default.
        /// </summary>
        private bool isStartSyncExe = true;

        private DispatcherTimer timer;
        /// <summary>
        /// Thread of the most recent one-off update check from CheckUpdate; StopCheckUpdate aborts
        /// it, while threads started by the daily tick are not kept.
        /// </summary>
        private Thread updateThread;
        private CheckStatus status;
        public CheckStatus Status
        {
            get { return status; }
            set { status = value; RaisePropertyChanged("Status"); }
        }

        public DelegateCommand RestartSyncDiskCommand { get; private set; }
        private ISyncService syncService;
        private ISettingService settingService;
        private IHDCService hdcService;
        private IThisSettingService thisSettingService;

        /// <summary>
        /// Wires both timers and the worker but starts only the process watchdog; the update timer
        /// stays idle until CheckUpdate or StartTimerEvent starts it. GetSettingData is async void,
        /// so the constructor returns before any settings write finishes.
        /// </summary>
        public UCCheckViewModel(IRegionManager _regionManager, IEventAggregator _eventAggregator
            , ISyncService _syncService, ISettingService _settingService
            , IContainerProvider _container) :
            base(_regionManager, _eventAggregator)
        {
            this.syncService = _syncService;
            this.settingService = _settingService;
            this.container = _container;
            RestartSyncDiskCommand = new DelegateCommand(RestartSyncDisk);
            hdcService = new HDCService();
            thisSettingService = new ThisSettingService();
            initWorker = new BackgroundWorker();
            initWorker.DoWork += InitWorker_DoWork;
            initWorker.RunWorkerCompleted += InitWorker_RunWorkerCompleted;
            //开启监测同步盘任务
            synworkTimer = new System.Timers.Timer();
            synworkTimer.Interval = SynworkTimerInterval;
            synworkTimer.Elapsed += CheckMemoSpaceSyn_Tick;
            synworkTimer.Start();
            //检查更新定时器
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromHours(UpdateCheckIntervalHours);
            timer.Tick += disTimer_Tick;
            GetSettingData();
            eventAggregator.GetEvent<StopTimerEvent>().Subscribe(StopCheckTimer);
            eventAggregator.GetEvent<StartTimerEvent>().Subscribe(StartCheckTimer);
            eventAggregator.GetEvent<StopCheckUpdateEvent>().Subscribe(StopCheckUpdate);
            eventAggregator.GetEvent<RefreshCheckUpdateTimeEvent>().Subscribe(RefreshCheckUpdateTime);
            eventAggregator.GetEvent<SyncIsStartEvent>().Subscribe(OnSyncIsStartEvent);
            eventAggregator.GetEvent<UpdateSyncIsSuccessEvent>().Subscribe(OnUpdateSyncIsSuccess, ThreadOption.UIThread);
            eventAggregator.GetEvent<WizardFinishedEvent>().Subscribe(OnWizardFinished);
        }

        /// <summary>
        /// Keeps this check screen out of the region navigation journal, so going back never
        /// returns to it.
        /// </summary>
        public override bool PersistInHistory()
        {
            return false;
        }

        /// <summary>
        /// Always reuse the existing instance when navigating here.
        /// </summary>
        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Navigating away is allowed only once canOut is true, that is after a full sync finished
        /// with Done; after a failure the answer stays false.
        /// </summary>
        public override void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            continuationCallback(canOut);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Each visit relocks navigation until a new wait completes.
            canOut = false;
            // The wait starts only when the caller passes an isLoaded or changeDevice parameter; without
            // either the screen just keeps its current Status.
            if (navigationContext.Parameters.ContainsKey("isLoaded") || navigationContext.Parameters.ContainsKey("changeDevice"))
            {
                Status = CheckStatus.UpdatingData;
                initWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Builds INSERT statements for one top-level menu row and its single child, the same rows
        /// GetMenuSQL adds with sort 4 and 15; menu names come from application resources, so they
        /// follow the current language.
        /// </summary>
        private static List<string> GetTransferMenuSQL()
        {
            List<string> list = new List<string>();

            list.Add(@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                'e71140aa-3279-41f1-b1e9-fd29c01d3ee8', '', '" + Application.Current.Resources["menu_cs"].ToString() + @"', -3, 'false', 'false', 4)");
            list.Add(@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                'aec0bf79-b649-4040-8c1f-c1f4c0d36353', 'e71140aa-3279-41f1-b1e9-fd29c01d3ee8', '" + Application.Current.Resources["menu_cslb"].ToString() + @"', -301, 'false', 'false', 15)");
            return list;
        }
        /// <summary>
        /// Builds the INSERT statements for the full default t_menu tree: rows with an empty pid
        /// are roots, other rows carry their parent's id in pid, menuType gives each entry a fixed
        /// negative code and sort fixes display order (roots 1 to 4, children 5 to 15). Only the
        /// rows with menuType -401 and -402 set allowAdd to true.
        /// </summary>
        private static List<string> GetMenuSQL()
        {
            List<string> list = new List<string>();

            list.Add(@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                '21c771c8-68d7-4116-a9dd-15b21e11fae7', '', '" + Application.Current.Resources["menu_tk"].ToString() + @"', -1, 'false', 'false', 1)");
            list.Add(@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                'b7b279d6-8a13-47f9-94c7-20e369617299', '', '" + Application.Current.Resources["menu_wj"].ToString() + @"', -2, 'false', 'false', 3)");
            list.Add(@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                'e71140aa-3279-41f1-b1e9-fd29c01d3ee8', '', '" + Application.Current.Resources["menu_cs"].ToString() + @"', -3, 'false', 'false', 4)");
          
            list.Add(@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                '5b09bbef-f0b0-4c0a-8b8d-e253d1913f1b', '21c771c8-68d7-4116-a9dd-15b21e11fae7', '" + Application.Current.Resources["menu_zp"].ToString() + @"', -101, 'false', 'false', 5)");

            list.Add(@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                '564dc4f5-097a-416f-a182-9fb513d2ab8a', '', '" + Application.Current.Resources["menu_xc"].ToString() + @"', -4, 'false', 'false', 2)");
            list.Add(@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                '6297de2c-e8fb-4ca5-9ba1-df2f7f40aed8', '564dc4f5-097a-416f-a182-9fb513d2ab8a', '" + Application.Current.Resources["menu_fx"].ToString() + @"', -109, 'false', 'false', 8)");
            list.Add(@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                '18fe676f-26c3-4357-a536-8bae7fa0317f', '564dc4f5-097a-416f-a182-9fb513d2ab8a', '" + Application.Current.Resources["menu_sk"].ToString() + @"', -110, 'false', 'false', 9)");
            list.Add(@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                '702455d9-d904-4652-8217-552580c4782e', '564dc4f5-097a-416f-a182-9fb513d2ab8a', '" + Application.Current.Resources["menu_zjsc"].ToString() + @"', -111, 'false', 'false', 10)");

            list.Add(@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                '753f0ea1-9d8e-4fac-af8a-7cf1c2ea383b', 'b7b279d6-8a13-47f9-94c7-20e369617299', '" + Application.Current.Resources["menu_zj"].ToString() + @"', -201, 'false', 'false', 11)");
            list.Add(@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                '4c73b4c7-32bb-43bf-9bb5-99308d8d58b5', 'b7b279d6-8a13-47f9-94c7-20e369617299', '" + Application.Current.Resources["menu_wdwj"].ToString() + @"', -202, 'false', 'false', 12)");
            list.Add(@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                '2e7f1014-15bb-42e4-a570-9a4ed85f6842', 'b7b279d6-8a13-47f9-94c7-20e369617299', '" + Application.Current.Resources["menu_ggkj"].ToString() + @"', -203, 'false', 'false', 13)");
            list.Add(@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                'b583b3cb-6c54-422e-ad2e-14e2a26f6dd7', 'b7b279d6-8a13-47f9-94c7-20e369617299', '" + Application.Current.Resources["menu_hsz"].ToString() + @"', -204, 'false', 'false', 14)");


            list.Add(@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                'aec0bf79-b649-4040-8c1f-c1f4c0d36353', 'e71140aa-3279-41f1-b1e9-fd29c01d3ee8', '" + Application.Current.Resources["menu_cslb"].ToString() + @"', -301, 'false', 'false', 15)");


            list.Add(@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                '5371a35d-a7fe-4d15-be4c-1d482c1d625c', '564dc4f5-097a-416f-a182-9fb513d2ab8a', '" + Application.Current.Resources["menu_wdxc"].ToString() + @"', -401, 'true', 'false', 6)");
            list.Add(@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                'b467a76c-0ff4-464f-b751-0549629bcdc3', '564dc4f5-097a-416f-a182-9fb513d2ab8a', '" + Application.Current.Resources["menu_gxxc"].ToString() + @"', -402, 'true', 'false', 7)");



            return list;
        }
        /// <summary>
        /// Runs on the worker's thread-pool thread: first the HDC upgrade check, then a
        /// once-per-second poll of the shared full-sync status until it becomes Done or Failed.
        /// There is no timeout, so the worker stays busy for as long as the status is anything
        /// else, for example Unknown after RestartSyncDisk.
        /// </summary>
        private void InitWorker_DoWork(object sender, DoWorkEventArgs args)
        {
            HDCUpgradeHandler.CheckHDCUpgrade();
            while ((MainContext.Current.FullSyncStatus != FullSynchronizationStatus.Done)
                && (MainContext.Current.FullSyncStatus != FullSynchronizationStatus.Failed))
            {
                Thread.Sleep(1000);
            }
        }
        /// <summary>
        /// Raised after DoWork returns; BackgroundWorker delivers it on the thread that started the
        /// worker (the UI thread here), so Status and the navigation gate can be set directly.
        /// </summary>
        private void InitWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            if (MainContext.Current.FullSyncStatus == FullSynchronizationStatus.Done)
            {
                canOut = true;
                Status = CheckStatus.Finished;
                // Transfer statistics start only on the first run of the app.
                if (CommonContext.Current.FirstStartup)
                {
                    TransferCountHelper.Instance.StartTimer();//埋点统计数据
                }
                eventAggregator.GetEvent<NetworkEvent>().Publish(true);
                // The sync folder opens in Explorer only if it exists and AppRunType is false.
                if (Directory.Exists(MainContext.Current.SetData.SyncPath) && !CommonFunHelper.AppRunType)
                {
                    System.Diagnostics.Process.Start("explorer.exe", MainContext.Current.SetData.SyncPath);
                }
                // Update checks start only after a successful full sync.
                CheckUpdate();
            }
            else
            {
                // canOut stays false, so navigation away remains blocked until a later wait
                // succeeds.
                Status = CheckStatus.FullSyncFailed;
            }
        }

        /// <summary>
        /// Ensures a settings record exists. A stored record with an empty DefaultPath gets a
        /// freshly created default download path, written through MainContext's settings. A missing
        /// record is replaced by a new one with default paths, versions and flags, which is stored
        /// in MainContext and inserted into the database. GetSetDatasAsync is called without await,
        /// and its return value is used as the settings entity itself.
        /// </summary>
        private async void GetSettingData()
        {
            var entity = settingService.GetSetDatasAsync();
            if (entity != null)
            {
                if (string.IsNullOrEmpty(entity.DefaultPath))
                {
                    MainContext.Current.SetData.DefaultPath = SystemHelper.CreateDefaultDownPath();
                    await settingService.UpdateSetDataAsync(MainContext.Current.SetData);
                }
            }
            else
            {
                // SyncIsAutoDiskSpace comes from the sync helper's answer over its pipe, see
                // OpenSmartSaveComputerDiskSpace.
                SetDataEntify setDataEntify = new SetDataEntify()
                {
                    DefaultPath = SystemHelper.CreateDefaultDownPath(),
                    AppVersion = DefaultVerison,
                    HDCVersion = DefaultVerison,
                    IsDefaultPath = false,
                    IsAutoDetectUpdate = false,
                    SyncIsAutoDiskSpace = OpenSmartSaveComputerDiskSpace()
                };
                MainContext.Current.SetData = setDataEntify;
                await settingService.InSetSqlDataAsync(setDataEntify);
            }
        }



        /// <summary>
        /// 开启磁盘空间管理
        /// </summary>
        private bool OpenSmartSaveComputerDiskSpace()
        {
            // Sends a request to the sync helper's named pipe; the reply is parsed as a JSON
            // object.
            string result = IPCHelper.IPCClientSend(@"\\.\pipe\MemoSpaceSyncPipe", (uint)PipeRole.UI, 12u, "1");
            SystemLogHelper.WriteLogInfo($@"smart save computer diskspace result:{result}");
            JObject reply = JObject.Parse(result);
            if (reply != null)
            {
                // True only when the reply's code field is the string "0"; a missing code gives
                // null and so false.
                return "0".Equals(reply.SelectToken("code")?.Value<string>());
            }
            return false;
        }

        /// <summary>
        /// 检查同步盘进程，未运行时启动
        /// </summary>
        private void CheckMemoSpaceSyn_Tick(object sender, EventArgs args)
        {
            try
            {
                // Nothing is checked while sync is off or while settings have not been loaded yet.
                if (MainContext.Current.SetData != null && MainContext.Current.SetData.IsOpenSync)
                {
                    // Matches by process name, so any running MemoSpaceSync process counts as the
                    // helper.
                    Process[] processes = Process.GetProcessesByName("MemoSpaceSync");
                    if (processes.Length > 0)
                    {
                        // 存在 
                        return;
                    }
                    if (!isStartSyncExe)//暂不启动同步进程
                    {
                        return;
                    }
                    // Settings are reloaded from storage before a restart, replacing the shared
                    // in-memory copy, so a path or init flag changed elsewhere is picked up.
                    MainContext.Current.SetData = settingService.GetSetDatasAsync();
                    // Only an initialised sync setup gets its helper started, and the sync folder
                    // is created first if it is missing.
                    if (MainContext.Current.SetData != null && MainContext.Current.SetData.SyncIsInit)
                    {
                        if (!Directory.Exists(MainContext.Current.SetData.SyncPath))
                        {
                            Directory.CreateDirectory(MainContext.Current.SetData.SyncPath);
                        }
                        SystemLogHelper.WriteLogInfo(@"check memo spaceSyn_Tick:Run Start MemoSpaceSync.exe");
                        SystemHelper.StartMemoSpaceSyn(CommonContext.CommonPathItem.MemoSpaceSyncExePath, MainContext.Current.SetData.SyncPath);
                        CommonFunHelper.Current.IsSyncPathUpdataSyncEvent = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors in a tick are logged by message only, and the timer keeps firing.
                SystemLogHelper.WriteErrorInfo(ex.Message);
            }
        }

        /// <summary>
        /// Handler for SyncIsStartEvent; false pauses automatic restarts of the helper, true
        /// resumes them on the next 5-second tick.
        /// </summary>
        private void OnSyncIsStartEvent(bool isStartSyncExe)
        {
            this.isStartSyncExe = isStartSyncExe;
        }

        /// <summary>
        /// 同步路径迁移结束：恢复同步进程（下次检查时按保存的路径启动）并提示结果
        /// </summary>
        private void OnUpdateSyncIsSuccess(Tuple<bool, SettingFunctionType> result)
        {
            eventAggregator.GetEvent<SyncIsStartEvent>().Publish(true);
            Recreation.CustomControlLibrary.Helper.MessageBoxHelper.Show(Application.Current.Resources[result.Item1 ? "FileMoveSuccessTip" : "FileMoveFailTip"].ToString());
        }

        /// <summary>
        /// 检查升级版本
        /// </summary>
        private void CheckUpdate()
        {
            // When automatic update detection is on, the 24-hour timer is started or restarted;
            // one immediate check always runs on a background STA thread, which does not keep the
            // process alive on exit.
            try
            {
                if (MainContext.Current.SetData.IsAutoDetectUpdate)
                {
                    StartCheckTimer();
                }
                updateThread = new Thread(GetUpdateInfo);
                updateThread.IsBackground = true;
                updateThread.SetApartmentState(ApartmentState.STA);
                updateThread.Start();
            }
            catch (Exception ex) { SystemLogHelper.WriteErrorInfo(ex.Message); }
        }
        /// <summary>
        /// Runs off the UI thread: fetches the latest version info and returns quietly when there
        /// is none or its VersionName is empty.
        /// </summary>
        private void GetUpdateInfo()
        {
            UpGradeSDK.Instance.GetUpGrade();
            if (UpGradeSDK.Instance.NewAppInfo == null)
                return;
            if (string.IsNullOrEmpty(UpGradeSDK.Instance.NewAppInfo.VersionName))
                return;
            bool isAbleToUpGrade = SystemHelper.CompareVersion(App.VersionNumber, UpGradeSDK.Instance.NewAppInfo.VersionName);
            // The window is shown only when auto-detection is on, CompareVersion reports the
            // server version as an upgrade over App.VersionNumber, and no update window is open
            // yet, so checks from the timer and from CheckUpdate never open two.
            if (MainContext.Current.SetData.IsAutoDetectUpdate & isAbleToUpGrade
                && App.UpdateInfoView == null)
            {
                // The window must be created and shown on the UI thread, so the work is marshalled
                // with a blocking Dispatcher.Invoke.
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    App.UpdateInfoView = container.Resolve<AppUpdateInfoView>();
                    eventAggregator.GetEvent<IsUpdateEvent>().Publish(false);
                    App.UpdateInfoView.Show();
                }));
            }
        }
        /// <summary>
        /// 每24小时检查升级包
        /// </summary>
        private void disTimer_Tick(object sender, EventArgs args)
        {
            // Each daily tick runs the same check on its own new background STA thread, so the
            // dispatcher thread is not held up by the check.
            Thread thread = new Thread(GetUpdateInfo)
            {
                IsBackground = true
            };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }
        /// <summary>
        /// Stops the daily update timer if it is running; does nothing otherwise.
        /// </summary>
        public void StopCheckTimer()
        {
            if (timer.IsEnabled)
            {
                timer.Stop();
            }
        }
        /// <summary>
        /// Stopping first resets the countdown, so the next tick comes a full 24 hours after this
        /// call. Example: called 20 hours into an interval, the next check is 24 hours later, not
        /// 4.
        /// </summary>
        public void StartCheckTimer()
        {
            if (timer.IsEnabled)
            {
                timer.Stop();
            }
            timer.Start();
        }
        /// <summary>
        /// Aborts the thread of the last check started by CheckUpdate; threads from the daily tick
        /// keep running.
        /// </summary>
        private void StopCheckUpdate()
        {
            updateThread?.Abort();
        }
        /// <summary>
        /// Restarts the daily countdown from now; the timer runs afterwards even if it was stopped
        /// before.
        /// </summary>
        private void RefreshCheckUpdateTime()
        {
            StopCheckTimer();
            StartCheckTimer();
        }

        /// <summary>
        /// 重新打开同步盘配置向导
        /// </summary>
        private void RestartSyncDisk()
        {
            //隐藏自己
            Recreation.CommonLibrary.SDK.Win32ApiHelper.HideWindowFun(Process.GetCurrentProcess().MainWindowHandle, Recreation.CommonLibrary.SDK.Win32ApiHelper.SW_HIDE);
            // The main window is hidden first, then the in-memory settings are marked as not
            // initialised.
            if (MainContext.Current.SetData != null)
            {
                MainContext.Current.SetData.SyncIsInit = false;
            }
            // A WizardRegion left by an earlier wizard is emptied and removed so the new window
            // can register a region of that name again.
            if (regionManager.Regions.ContainsRegionWithName("WizardRegion"))
            {
                regionManager.Regions["WizardRegion"].RemoveAll();
                regionManager.Regions.Remove("WizardRegion");
            }
            // Reset so the wait started by OnWizardFinished does not end at once on the old Done
            // status.
            MainContext.Current.FullSyncStatus = FullSynchronizationStatus.Unknown;
            WizardWindow dialogWindow = container.Resolve<WizardWindow>();
            // Attaches the shared region manager to the new window so regions declared inside it
            // register with it.
            RegionManager.SetRegionManager(dialogWindow, regionManager);
            dialogWindow.Show();
        }

        /// <summary>
        /// Handler for WizardFinishedEvent that reruns the full-sync wait. BackgroundWorker rejects
        /// RunWorkerAsync while it is busy, so this must not arrive while a previous wait is still
        /// running.
        /// </summary>
        private void OnWizardFinished()
        {
            Status = CheckStatus.UpdatingData;
            initWorker.RunWorkerAsync();
        }
    }
}
