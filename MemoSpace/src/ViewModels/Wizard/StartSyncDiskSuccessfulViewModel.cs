/*
 * Final wizard step. It runs when the user enters the sync disk, through the command or a
 * WizardEnterSyncDiskEvent. It makes sure the chosen folder exists, then writes autostart registry
 * entries and retries enabling smart disk space saving over the sync pipe in the background. When
 * the main window is a MainWindow, it also closes the wizard and restores that window. The folder
 * path arrives as the "path" navigation parameter in OnNavigatedTo, so folder creation depends on
 * that navigation having happened first.
 */
namespace MemoSpace.ViewModels.Wizard
{
    using MemoSpace.Events;
    using Newtonsoft.Json.Linq;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Regions;
    using Recreation.CommonLibrary;
    using Recreation.CommonLibrary.Infrastructure;
    using Recreation.CommonLibrary.SDK;
    using Recreation.IService;
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Interop;

    public class StartSyncDiskSuccessfulViewModel : ViewModelBase, IConfirmNavigationRequest, INavigationAware, IJournalAware
    {
        /// <summary>
        /// 最大重试次数
        /// </summary>
        private const int MAX_RETRY_COUNT = 5;

        private string syncDiskLocation = string.Empty;

        /// <summary>
        /// Starts true, so both autorun entries are written unless the user turns this off.
        /// </summary>
        private bool autoStartup = true;

        private IRegionManager RegionManager;

        private IEventAggregator EventAggregator;

        public bool AutoStartup
        {
            get
            {
                return this.autoStartup;
            }

            set
            {
                this.autoStartup = value;
                this.RaisePropertyChanged("AutoStartup");
            }
        }

        public DelegateCommand EnterSyncDiskCommand { get; private set; }

        private ISettingService SettingService;

        public StartSyncDiskSuccessfulViewModel(
            IRegionManager _regionManager,
            IEventAggregator _eventAggregator,
            ISettingService _settingService)
        {
            this.RegionManager = _regionManager;
            this.EventAggregator = _eventAggregator;
            this.SettingService = _settingService;

            this.EnterSyncDiskCommand = new DelegateCommand(this.EnterSyncDisk);
            // Removed again only in EnterSyncDisk, and only when the main-window branch runs.
            this.EventAggregator.GetEvent<WizardEnterSyncDiskEvent>().Subscribe(this.EnterSyncDisk);
        }

        private void EnterSyncDisk()
        {
            // Empty when no "path" parameter was received, in which case no folder is created.
            if (!string.IsNullOrEmpty(this.syncDiskLocation) && !Directory.Exists(this.syncDiskLocation))
            {
                Directory.CreateDirectory(this.syncDiskLocation);
            }

            // The task is not awaited, so the wizard can close before the registry writes and pipe
            // calls finish.
            Task.Factory.StartNew(() =>
            {
                this.AutoStartupSyncDisk(this.AutoStartup);

                // Stops at the first success; after five failures it gives up, leaving only the
                // log entries.
                for (int i = 0; i < MAX_RETRY_COUNT; i++)
                {
                    if (this.SetSmartDiskSpaceSaving())
                    {
                        break;
                    }
                }
            });

            /// 安装向导会重新走ShellViewModel的自动侦测用户的操作逻辑，导致启动后没有及时更新UI
            /// 需要重新刷新下界面
            if (Application.Current.MainWindow != null && Application.Current.MainWindow.GetType().Name == "MainWindow")
            {
                this.EventAggregator.GetEvent<CloseWizardEvent>().Publish();
                this.EventAggregator.GetEvent<WizardFinishedEvent>().Publish();
                this.EventAggregator.GetEvent<WizardEnterSyncDiskEvent>().Unsubscribe(this.EnterSyncDisk);
                // WindowInteropHelper supplies the main window's native handle for the Win32
                // restore call.
                var windowInteropHelper = new WindowInteropHelper(Application.Current.MainWindow);
                Win32ApiHelper.ShowAPP(windowInteropHelper.Handle, Win32ApiHelper.SW_RESTORE);
            }
        }

        private void AutoStartupSyncDisk(bool autoStartup)
        {
            // The app's own autorun entry is changed only when the choice differs from the stored
            // setting. The setting is saved only if the registry write returns true.
            if (autoStartup != MainContext.Current.SetData.SyncIsAutoBoot)
            {
                var exePath = System.Windows.Forms.Application.ExecutablePath;
                if (SystemHelper.AutoRunRegistryKey("MemoSpace", exePath, autoStartup))
                {
                    MainContext.Current.SetData.SyncIsAutoBoot = autoStartup;
                    this.SettingService.UpdateSetDataAsync(MainContext.Current.SetData);
                }
            }

            // The sync process entry is written every time. Its value is the sync executable under
            // SyncRootPath followed by SyncPath converted by StringHelper.ToStringHex.
            var args = $"{Recreation.CommonLibrary.CommonContext.CommonPathItem.SyncRootPath}\\MemoSpaceSync.exe {StringHelper.ToStringHex(MainContext.Current.SetData.SyncPath)}";
            SystemHelper.AutoRunRegistryKey("MemoSpaceSync", args, autoStartup);
        }

        private bool SetSmartDiskSpaceSaving()
        {
            // Pauses before every attempt, including the first.
            Thread.Sleep(3000);
            var result = IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", (uint)PipeRole.UI, 12u, "1");
            if (string.IsNullOrEmpty(result))
            {
                SystemLogHelper.WriteLogInfo("set smart disk space saving failed, result is empty");
                return false;
            }

            try
            {
                JToken reply = JToken.Parse(result);
                if (reply != null)
                {
                    var code = "0";
                    // Succeeds only when the reply JSON has a "code" token equal to the string
                    // "0". A missing token gives null and fails; a reply that is not JSON throws,
                    // which is logged and returns false.
                    if (code.Equals(reply.SelectToken("code")?.Value<string>()))
                    {
                        MainContext.Current.SetData.SyncIsAutoDiskSpace = true;
                        this.SettingService.UpdateSetDataAsync(MainContext.Current.SetData);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("set smart disk space saving exception", ex);
            }

            return false;
        }

        public bool PersistInHistory() => true;

        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            // Always lets navigation leave this step.
            continuationCallback(true);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters.ContainsKey("path"))
            {
                this.syncDiskLocation = navigationContext.Parameters.GetValue<string>("path");
            }

            this.EventAggregator.GetEvent<WizardStepChangedEvent>().Publish(WizardStepType.EnterSyncDisk);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
    }
}
