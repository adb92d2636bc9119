/*
 * Backs the main window: it relays back and forward commands as event-aggregator events, starts
 * background startup checks once the window has loaded, and runs the various shutdown and sign-out
 * paths. Handlers for stop-service and sync-path changes set flags on CommonFunHelper.Current and
 * send a ClientExit message over the named pipe. OnSyncDeleteCacheDataFileEvent later reads those
 * flags in a fixed order and runs the matching cleanup. Most exit paths call APPDispose to tear
 * down the tray, heartbeat, Kcp server and SDK context before ending the process. Sync settings
 * live in MainContext.Current.SetData, which several handlers change and then save through the
 * setting service.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.SDK;
using Recreation.CustomControlLibrary.Control;
using Recreation.EntitiesLibrary.Device;
using Recreation.EntitiesLibrary.Photo;
using Recreation.EntitiesLibrary.Setting;
using Recreation.IService;
using Recreation.Service;
using Recreation.ServiceClientLibrary;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using MemoSpace.Core;
using MemoSpace.Events;
using MemoSpace.Helpers;
using Recreation.CommonLibrary.Model;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Infrastructure;
using static Recreation.CommonLibrary.CommonContext;
using System.Threading.Tasks;

namespace MemoSpace.ViewModels
{
    /// <summary>
    /// Holds no UI logic of its own: the view binds to the commands and the two enable flags, and
    /// the real work happens in the event handlers subscribed in the constructor.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        private IRegionManager regionManager;
        private IEventAggregator eventAggregator;

        private bool isGoBackEnable;

        public bool IsGoBackEnable
        {
            get { return isGoBackEnable; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            set
            {
                isGoBackEnable = value;
                this.RaisePropertyChanged("IsGoBackEnable");
            }
        }

        private bool isGoForwardEnable;

        public bool IsGoForwardEnable
        {
            get { return isGoForwardEnable; }
            set
            {
                isGoForwardEnable = value;
                this.RaisePropertyChanged("IsGoForwardEnable");
            }
        }

        ISyncService syncService;
        IStatusService statusService;
        ISettingService settingService;
        IThisSettingService thisSettingService;
        IClientAgreementService clientAgreementService;

        public DelegateCommand GoForwardCmd { get; private set; }
        public DelegateCommand GoBackCmd { get; private set; }

        public DelegateCommand LoadedCommand { get; private set; }

        /// <summary>
        /// Subscribe is called with Prism's defaults, so each handler runs on the publisher's
        /// thread. Handlers that touch WPF objects therefore marshal through
        /// Application.Current.Dispatcher themselves.
        /// </summary>
        public MainWindowViewModel(IRegionManager _regionManager, IEventAggregator _eventAggregator, ISyncService _syncService, ISettingService _settingService, IThisSettingService _thisSettingService, IStatusService _statusService, IClientAgreementService _clientAgreementService)
        {
            this.regionManager = _regionManager;
            this.eventAggregator = _eventAggregator;
            this.thisSettingService = _thisSettingService;
            this.statusService = _statusService;
            this.syncService = _syncService;
            this.settingService = _settingService;
            this.clientAgreementService = _clientAgreementService;
            this.GoForwardCmd = new DelegateCommand(this.GoForward);
            this.GoBackCmd = new DelegateCommand(this.GoBack);
            this.LoadedCommand = new DelegateCommand(this.Loaded);
            this.eventAggregator.GetEvent<NavigatedEnableEvent>().Subscribe(this.OnNavigatedEnableChanged);
            this.eventAggregator.GetEvent<ShowMessageEvent>().Subscribe(this.OnMessageShow);
            this.eventAggregator.GetEvent<DataChangedEvent>().Subscribe(this.OnDataChanged);
            this.eventAggregator.GetEvent<NavigatedShowWindowEvent>().Subscribe(this.OnNavigatedShowWindowEvent);
            this.eventAggregator.GetEvent<ExitAppClientEvent>().Subscribe(OnCloseAPPEvent);
            this.eventAggregator.GetEvent<ExitAppEvent>().Subscribe(OnExitAppEvent);
            this.eventAggregator.GetEvent<StopServiceEvent>().Subscribe(OnStopServiceEvent);
            this.eventAggregator.GetEvent<UpdateSyncCacheDataEvent>().Subscribe(OnUpdateSyncCacheDataEvent);
            this.eventAggregator.GetEvent<SyncDeleteCacheDataFileEvent>().Subscribe(OnSyncDeleteCacheDataFileEvent);
        }

        /// <summary>
        /// Only publishes; whichever view subscribes to GoForwardEvent does the actual navigation.
        /// </summary>
        private void GoForward()
        {
            this.eventAggregator.GetEvent<GoForwardEvent>().Publish();
        }

        private void GoBack()
        {
            this.eventAggregator.GetEvent<GoBackEvent>().Publish();
        }

        /// <summary>
        /// First shows UCCheckView in the right-hand region, passing isLoaded=true. The startup
        /// checks then run off the UI thread so they cannot block the first render.
        /// </summary>
        private void Loaded()
        {
            NavigationParameters parm = new NavigationParameters
            {
                { "isLoaded", true }
            };

            this.regionManager.RequestNavigate("MainRightContentRegion", "UCCheckView", parm);
            // The four calls run one after another on a single pool thread.
            // DiskFormatProcessEventAsync is async void, so the later calls start as soon as it
            // reaches its first await, not when it finishes.
            Task.Run(() =>
            {
                this.RegisterHdcChangeInfo();
                this.DiskFormatProcessEventAsync();
                this.GetParticipateStatus();
                AppCrashHandler.CheckAndHanleDumpFile();
            });
        }

        private void SetAPPRunTyp(IntPtr intPtr)
        {
            // Hides the window only when AppRunType is set and a real handle was given; a zero
            // handle is ignored.
            if (CommonFunHelper.AppRunType && intPtr != IntPtr.Zero)
            {
                Win32ApiHelper.HideWindowFun(intPtr, Win32ApiHelper.SW_HIDE);
            }
        }

        /// <summary>
        /// Item1 and Item2 are passed on unchanged as the action and module codes of the pipe
        /// message, in the same positions that OnStopServiceEvent uses for ActionType and
        /// ModuleName. Item3 additionally turns off sync and removes its autorun entry. A null
        /// tuple returns before anything is sent.
        /// </summary>
        private void OnCloseAPPEvent(Tuple<uint, uint, bool> tuple)
        {
            SystemLogHelper.WriteLogInfo("app close event wait");
            if (tuple == null)
            {
                return;
            }
            SystemLogHelper.WriteLogInfo("app close event ipc sync service");
            IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", tuple.Item1, tuple.Item2, string.Empty);
            SystemLogHelper.WriteLogInfo("app close event ipc sync end");
            if (tuple.Item3)
            {
                SystemLogHelper.WriteLogInfo("syncdisk close from app exit");
                MainContext.Current.SetData.IsOpenSync = false;
                MainContext.Current.SetData.SyncIsInit = false;
                // The async save runs on a pool thread and Wait blocks until it completes, so the
                // cleared flags are stored before the process is disposed and killed. Task.Run
                // keeps the save's continuations off the caller's synchronization context.
                Task.Run(() => this.settingService.UpdateSetDataAsync(MainContext.Current.SetData)).Wait();
                string pathItem = CommonContext.CommonPathItem.AppRootPath;
                SystemHelper.AutoRunRegistryKey("MemoSpaceSync", pathItem, false);
            }
            this.APPDispose();
            SystemHelper.KillPro(string.Empty, "main window:on close app event");
        }

        /// <summary>
        /// Publishes SyncIsStartEvent(false) so subscribers see sync as stopped, then ends the sync
        /// process by name. Unlike OnCloseAPPEvent, it neither calls APPDispose nor saves settings
        /// first.
        /// </summary>
        private void OnExitAppEvent()
        {
            SystemLogHelper.WriteLogInfo("app exit event");
            MainContext.Current.EventAggregator.GetEvent<SyncIsStartEvent>().Publish(false);
            SystemHelper.KillPro("MemoSpaceSync", "main window:on app exit event");
            SystemHelper.KillPro(string.Empty, "main window:on app exit event");
        }

        /// <summary>
        /// Reads CommonContext.Current.UserInfo.Account directly, so a user must be set. The
        /// setting record is fetched before the tables are deleted and the pool is released, so the
        /// folder path is already in hand when that cleanup runs.
        /// </summary>
        private void ClearUserCacheDataEvent()
        {
            SystemLogHelper.WriteLogInfo("clear user data begin");
            ThisSettingServiceEntify thisSettingInfo = this.thisSettingService.GetInfo(CommonContext.Current.UserInfo.Account);
            // Each risky step has its own try block, so a failure while deleting tables is logged
            // and the folder deletion still runs. DBPool.Release and RemoveCacheData sit outside
            // any try, and their exceptions propagate to the caller.
            try
            {
                var dbPath = Path.Combine(CommonContext.CommonPathItem.DBAppSettingPath, "MemoManage.db");
                if (File.Exists(dbPath))
                    SysInitService.Instance.DeleteTable();
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo(string.Format(" logout:{0}", ex));
            }
            DBPool.Release();
            CommonFunHelper.RemoveCacheData(false);
            try
            {
                // If the record is null, has no FilePath, or the folder does not exist, the
                // deletion is skipped; otherwise the folder is removed recursively.
                if (!string.IsNullOrEmpty(thisSettingInfo?.FilePath) && Directory.Exists(thisSettingInfo.FilePath))
                    Directory.Delete(thisSettingInfo.FilePath, true);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo(string.Format( "logout:{0}", ex));
            }
            SystemLogHelper.WriteLogInfo("clear user data begin end");
        }

        /// <summary>
        /// The flags are checked in a fixed priority, and only the first one that is set is handled
        /// and cleared. For example, if IsLogoutCloseSyncEvent and IsExitAppEvent are both true,
        /// only the logout branch runs and IsExitAppEvent stays set for a later event. If no flag
        /// is set, nothing happens.
        /// </summary>
        private void OnSyncDeleteCacheDataFileEvent()
        {
            if (CommonFunHelper.Current.IsLogoutCloseSyncEvent)
            {
                // The flag is cleared before the cleanup, so a later event will not take this
                // branch again even if the cleanup throws.
                CommonFunHelper.Current.IsLogoutCloseSyncEvent = false;
                SystemLogHelper.WriteLogInfo("logout back close sync event");
                ClearUserCacheDataEvent();
                // Passive exit: unless the user has logged out, ExitAppMesg shows the account-exit
                // dialog instead of killing the process at once.
                ExitAppMesg(true);
            }
            else
            if (CommonFunHelper.Current.IsSyncPathUpdataSyncEvent)
            {
                CommonFunHelper.Current.IsSyncPathUpdataSyncEvent = false;
                SystemLogHelper.WriteLogInfo("sync back close updata path event");
                // The new path is saved only if cache removal succeeded. Result blocks this thread
                // until the update returns, and a count above zero counts as success. Either way,
                // subscribers get a (success, SetPath) tuple; for example, a failed removal
                // publishes (false, SetPath) and leaves the stored path unchanged.
                if (CommonFunHelper.RemoveCacheData(true))
                {
                    var moveResult = settingService.UpdateBySyncPathAsync(CommonFunHelper.Current.UpdateNewSynPath).Result > 0;
                    var setTuple = Tuple.Create(moveResult, SettingFunctionType.SetPath);
                    eventAggregator.GetEvent<UpdateSyncIsSuccessEvent>().Publish(setTuple);
                }
                else
                    eventAggregator.GetEvent<UpdateSyncIsSuccessEvent>().Publish(Tuple.Create(false, SettingFunctionType.SetPath));
            }
            else
            if (CommonFunHelper.Current.IsExitAppEvent)
            {
                CommonFunHelper.Current.IsExitAppEvent = false;
                SystemLogHelper.WriteLogInfo("sync back close exit app event");
                // The return value is ignored here. ExitAPP then falls back to the device-deleted
                // message, the Exit button text and the error icon.
                CommonFunHelper.RemoveCacheData(false);
                ExitAPP();
            }
            else
            if (CommonFunHelper.Current.IsSettingCloseSyncDiskEvent)
            {
                SettingCloseSyncDiskEvent();
            }
        }

        /// <summary>
        /// Turns off sync and autorun first, then picks an exit path. Restore is checked before
        /// format: both clear user data and show an information dialog with their own message.
        /// Otherwise the pool is released, the cache removed, and ExitAppMesg(false) kills the
        /// process without a dialog.
        /// </summary>
        private void SettingCloseSyncDiskEvent()
        {
            CommonFunHelper.Current.IsSettingCloseSyncDiskEvent = false;
            SystemLogHelper.WriteLogInfo("syncback close sync file event");
            CloseSyncDisk();
            if (CommonFunHelper.Current.IsDiskRestoreEvent)
            {
                ClearUserCacheDataEvent();
                ExitAPP((Application.Current.Resources["Understood"]) as string,
                    (Application.Current.Resources["DevErrCode_Restore"]) as string, WpfMessageBoxIconType.Information);
            }
            else
            if (CommonFunHelper.Current.IsDiskFormatEvent)
            {
                ClearUserCacheDataEvent();
                ExitAPP((Application.Current.Resources["Understood"]) as string,
                    (Application.Current.Resources["DevErrCode_NotReady"]) as string, WpfMessageBoxIconType.Information);
            }
            else
            {
                DBPool.Release();
                CommonFunHelper.RemoveCacheData(false);
                ExitAppMesg(false);
            }
        }

        /// <summary>
        /// Empty arguments are replaced with resource strings, so a call with no arguments shows
        /// Exception_DeviceDeleted with an Exit button and the error icon. Services are disposed
        /// before the dialog appears, so they are already stopped while the user reads it.
        /// </summary>
        private void ExitAPP(string buttonText = "", string message = "", WpfMessageBoxIconType type = WpfMessageBoxIconType.Error)
        {
            if (string.IsNullOrEmpty(message))
                message = (Application.Current.Resources["Exception_DeviceDeleted"] as string);
            if (string.IsNullOrEmpty(buttonText))
                buttonText = (Application.Current.Resources["Exit"] as string);
            APPDispose();
            ConfirmTip(buttonText, message, type);            
        }

        /// <summary>
        /// Exceptions from APPDispose are logged and swallowed, so the finally block always decides
        /// how to exit. The process is killed directly when the user has logged out or the exit is
        /// not passive; only a passive exit without logout shows AccountExit.
        /// </summary>
        private void ExitAppMesg(bool isPassive)
        {
            try
            {
                APPDispose();
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteLogInfo("show mesg exit error:" + ex.ToString());
            }
            finally
            {
                if (CommonContext.Current.IsUserLogOut || !isPassive)
                    SystemHelper.KillPro(string.Empty, "main window:on close app event");
                else
                {
                    SystemLogHelper.WriteLogInfo("show mesg exit");
                    AccountExit();
                }
            }
        }

        /// <summary>
        /// Writes a log line before each step, so the log shows the last step reached if one hangs
        /// or throws. The Kcp server is stopped before it is disposed. Only ExitAppMesg catches
        /// exceptions from this method.
        /// </summary>
        private void APPDispose()
        {
            SystemLogHelper.WriteLogInfo("app exit dispose");
            TrayHelper.Current.Dispose();
            SystemLogHelper.WriteLogInfo("app exit beat stop");
            HeartBeatServer.Instance.Stop();
            SystemLogHelper.WriteLogInfo("app exit kcp stop");
            KcpServer.Instance.Stop(false);
            SystemLogHelper.WriteLogInfo("app exit kcp dispose");
            KcpServer.Instance.Dispose();
            SystemLogHelper.WriteLogInfo("app exit sdk unint");
            HilinkSDK.Instance.UnintCtx();
            SystemLogHelper.WriteLogInfo("app exit dispos finish");
        }

        private void ConfirmTip(string buttonText, string message, WpfMessageBoxIconType type)
        {
            // Dispatcher.Invoke is synchronous, so the calling thread waits until the dialog
            // closes. With the close button hidden, OK is the usual way out, and the process is
            // killed only when the result is OK.
            Application.Current.Dispatcher.Invoke(new Action(delegate ()
            {
                var caption = Application.Current.Resources["LoadingTip"] as string;
                var messageBox = new WpfMessageBox(string.Empty, message, caption, WpfMessageBoxButtonType.OK)
                {
                    IsShowClose = Visibility.Hidden,
                    IconType = type,
                    OKContent = buttonText,
                    OKContentForeground = new SolidColorBrush(Colors.Blue)
                };
                messageBox.ShowDialog();
                if (messageBox.WpfMessageBoxResult == WpfMessageBoxResult.OK)
                {
                    SystemHelper.KillPro(string.Empty,"confirm tip：event close");
                }
            }));
        }

        private void AccountExit()
        {
            Application.Current.Dispatcher.Invoke(new Action(delegate ()
            {
                // ToString on a resource lookup throws if the key is missing, whereas the `as
                // string` lookups in ConfirmTip and ExitAPP just give null.
                string caption = Application.Current.Resources["LoadingTip"].ToString();
                string content = Application.Current.Resources["MmsExitClientTip"].ToString();
                string description = Application.Current.Resources["MmsExitAccountDescp"].ToString();
                string title = Application.Current.Resources["ExitAccountTip"].ToString();

                var messageBox = new WpfMessageBox(content, description, title, caption, WpfMessageBoxButtonType.OK)
                {
                    IsShowClose = Visibility.Collapsed,
                    OKContent = Application.Current.Resources["Understood"].ToString(),
                    OKContentForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0A59F7"))
                };
                messageBox.ShowDialog();
                if (messageBox.WpfMessageBoxResult == WpfMessageBoxResult.OK)
                {
                    SystemHelper.KillPro(string.Empty, "confirm tip：hms event close");
                }
            }));
        }

        private void OnStopServiceEvent()
        {
            SystemLogHelper.WriteLogInfo("syncdisk close from stop service");
            // Sets the logout flag so that OnSyncDeleteCacheDataFileEvent takes its logout branch
            // when it next runs. The save on the following lines is not awaited, so the pipe
            // message is sent without waiting for it.
            CommonFunHelper.Current.IsLogoutCloseSyncEvent = true;
            MainContext.Current.SetData.IsOpenSync = false;
            MainContext.Current.SetData.SyncIsInit = false;
            this.settingService.UpdateBySyncInitAsync(MainContext.Current.SetData);
            SystemLogHelper.WriteLogInfo("syncdisk close from stop service ipc sync wait");
            IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", (uint)Constant.ActionType.ClientExit, (uint)Constant.ModuleName.Normal, string.Empty);
        }

        /// <summary>
        /// Saves the new path and sets the flag that OnSyncDeleteCacheDataFileEvent consumes in its
        /// path-update branch. The pipe message is sent only after the path is stored.
        /// </summary>
        private void OnUpdateSyncCacheDataEvent(string newSynPath)
        {
            SystemLogHelper.WriteLogInfo("on update sync cache data event");
            MainContext.Current.EventAggregator.GetEvent<SyncIsStartEvent>().Publish(false);
            CommonFunHelper.Current.IsSyncPathUpdataSyncEvent = true;
            CommonFunHelper.Current.UpdateNewSynPath = newSynPath;
            IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", (uint)Constant.ActionType.ClientExit, (uint)Constant.ModuleName.Normal, string.Empty);
        }

        /// <summary>
        /// Disables both autorun entries, clears all three sync flags, and blocks until the
        /// settings are saved. Both autorun calls pass the entry name as their second argument too,
        /// unlike the app-root path used in OnCloseAPPEvent.
        /// </summary>
        private void CloseSyncDisk()
        {
            SystemLogHelper.WriteLogInfo("sync disk close from app exit");
            SystemHelper.AutoRunRegistryKey("MemoSpaceSync", "MemoSpaceSync", autorun: false);
            SystemHelper.AutoRunRegistryKey("MemoSpace", "MemoSpace", autorun: false);
            MainContext.Current.SetData.IsOpenSync = false;
            MainContext.Current.SetData.SyncIsInit = false;
            MainContext.Current.SetData.SyncIsAutoBoot = false;
            Task.Run(() => this.settingService.UpdateBySyncInitAsync(MainContext.Current.SetData)).Wait();
        }

        /// <summary>
        /// Being async void, it cannot be awaited by Loaded, so every exception is caught and
        /// logged here. A null Data in the result also throws inside the try and ends up in the
        /// log.
        /// </summary>
        private async void DiskFormatProcessEventAsync()
        {
            try
            {
                var condition = StringHelper.ToJSON(new { type = new List<int>() { -1 }, timeOut = 0 });
                var result = await DeviceHDCService.Instance.DiskFormatProcess(condition);
                // Stops quietly when there is no result, a nonzero code, or no FormatProcess list.
                if (result == null || result.Code != 0 || result.Data.FormatProcess == null) return;
                // Continues only if at least one entry has FormatState 8. The modal dialog then
                // runs on the UI thread, and the process is killed after it closes.
                if (!result.Data.FormatProcess.Where(t => t.FormatState == 8).Any()) return;
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    new WpfMessageBox(Application.Current.Resources["DevErrCode_NotReady"].ToString(), WpfMessageBoxButtonType.OK)
                    {
                        OKContent = System.Windows.Application.Current.Resources["Understood"].ToString(),
                        OKBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0A59F7")),
                        OKContentForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"))
                    }.ShowDialog();
                    SystemHelper.KillPro(string.Empty, "disk format event close");
                }));
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("disk format info:" + ex.ToString());
            }
        }

        public void OnNavigatedShowWindowEvent()
        {
            Process instance = null;
            Process current = Process.GetCurrentProcess();
            // If this is the only process with the name, it is the current one. Otherwise the list
            // is scanned in order until the current process is reached. The last earlier entry
            // whose main module path matches this assembly's location becomes the instance. For
            // example, with [A, current, B] only A is checked, and if the current process comes
            // first, instance stays null and the method returns.
            var pros = Process.GetProcessesByName(current.ProcessName);

            if (pros != null && pros.Length == 1)//只有一个进程，肯定是instance
            {
                instance = pros[0];
            }
            else
            {
                foreach (var item in pros)
                {
                    if (item.Id == current.Id)//当前进程
                    {
                        break;
                    }
                    else
                    {
                        // Forward slashes are turned into backslashes so the path can match
                        // MainModule.FileName. The comparison is ordinal and case-sensitive.
                        if (Assembly.GetExecutingAssembly().Location.Replace("/", "\\") == item.MainModule.FileName)
                            instance = item;
                    }
                }
            }

            if (instance == null) return;

            var hWnd = IntPtr.Zero;
            // Uses the handle stored by the status service when it is positive, otherwise looks it
            // up by process id, then restores the window with SW_RESTORE.
            var statusEntify = statusService.GetInfo();
            if (statusEntify == null || statusEntify.ProHwnd <= 0)
                hWnd = Win32ApiHelper.GetCurrentWindowHandle(Convert.ToUInt32(instance.Id));
            else
                hWnd = new IntPtr(statusEntify.ProHwnd);
            Win32ApiHelper.ShowAPP(hWnd, Win32ApiHelper.SW_RESTORE);
        }

        private void OnNavigatedEnableChanged(Tuple<bool, bool> tuple)
        {
            if (tuple == null)
            {
                return;
            }
            // Item1 drives the back button and Item2 the forward button; a null tuple changes
            // neither.
            this.IsGoBackEnable = tuple.Item1;
            this.IsGoForwardEnable = tuple.Item2;
        }

        private void OnMessageShow(string msg)
        {
            // Null, empty or whitespace-only messages are ignored. Message and IsOpen come from
            // ViewModelBase.
            if (!string.IsNullOrWhiteSpace(msg))
            {
                this.Message = msg;
                this.IsOpen = true;
            }
        }

        private void OnDataChanged()
        {
            // StartNew with an async lambda returns a Task<Task>, and neither task is awaited
            // here, so the sync runs in the background. A null result skips the publish; otherwise
            // subscribers receive the data on the UI thread.
            Task.Factory.StartNew(async () =>
            {
                var datas = await this.syncService.IncPhotosSync();
                if (datas != null)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        this.eventAggregator.GetEvent<BroadcastDataEvent>().Publish(datas);
                    }));
                }
            });
        }

        /// <summary>
        /// disk hdc event change monitor
        /// </summary>
        private void RegisterHdcChangeInfo()
        {
            // Registers four callbacks, all under deviceDataChanged, one for each subtype. Each
            // callback passes the device id and payload on to the matching HDCExceptionHandler
            // check.
            HilinkSDK.Instance.RegisterHdcEvtCallback("deviceDataChanged", "repairModeSwitch", (devId, data) => HDCExceptionHandler.CheckRepairMode(devId, data));
            HilinkSDK.Instance.RegisterHdcEvtCallback("deviceDataChanged", "diskChange", (devId, data) => HDCExceptionHandler.CheckDiskChange(devId, data));
            HilinkSDK.Instance.RegisterHdcEvtCallback("deviceDataChanged", "format", (devId, data) => HDCExceptionHandler.CheckFormat(devId, data));
            HilinkSDK.Instance.RegisterHdcEvtCallback("deviceDataChanged", "restore", (devId, data) => HDCExceptionHandler.CheckRestore(devId, data));
        }

        /// <summary>
        /// Gets device ImprovementResult
        /// </summary>
        private void GetParticipateStatus()
        {
            // With no user signed in, the setting and the reporting switch are left as they are.
            // Otherwise the agreement result is stored in SetData and copied to
            // BIDataCounter.EnableReport, so reporting follows the user's choice.
            if (CommonContext.Current.UserInfo == null) return;
            MainContext.Current.SetData.IsParticipatePlan = clientAgreementService.ClientImprovementResult(CommonContext.Current.UserInfo.Account);
            BIDataCounter.EnableReport = MainContext.Current.SetData.IsParticipatePlan;
        }
    }
}
