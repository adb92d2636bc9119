/*
 * Drives startup and the whole life of the tray sync client's WPF application. OnStartup runs a
 * fixed chain: the single-instance and setup checks, the HMS Core install, privacy consent, then
 * an SDK login. That login completes through callbacks, OnLoginStatusChanged and CheckLoginStatus,
 * which start the link service and run the Bootstrapper on the UI thread. Login state lives in
 * static fields and in the runstatus value of an ini file, which a second launch reads before
 * surfacing the running window. Pipe messages from the sync process enter through GetSyncPushData,
 * go to handlers added with RegisterIpcEvent, and are republished on the event aggregator, while
 * tray menu clicks only publish events.
 */
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CommonLibrary.SDK;
using Recreation.CustomControlLibrary.Control;
using Recreation.EntitiesLibrary.Setting;
using Recreation.IService;
using Recreation.Service;
using Newtonsoft.Json.Linq;
using MemoSpace.Events;
using MemoSpace.Helpers;
using MemoSpace.Model;
using MemoSpace.Properties;
using MemoSpace.ViewModels.Agreement;
using MemoSpace.Views.Agreement;
using MemoSpace.Views.Setting;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace MemoSpace
{    
    public partial class App : Application
    {
        public const string FilePath = "/file/";
        public const string FileDocumentPath = "/file/My_Document/";
        public const string FileAudioPath = "/file/My_Audio/";
        /// <summary>
        /// Local named-pipe path (the \\.\pipe\ prefix addresses the local machine) that
        /// StartIpcServer hands to the sync import together with the push callback.
        /// </summary>
        private const string TranSyncServerPipeName = @"\\.\pipe\MemoSpaceSyncTran";
        /// <summary>
        /// Together with LoginErrorTime this bounds the retry loop for status -1 in
        /// CheckLoginStatus: at most 3 re-logins, 3000 ms apart, so one burst blocks its thread for
        /// about 9 seconds.
        /// </summary>
        private const int LoginErrorCount = 3;
        private const int LoginErrorTime = 3000;
        /// <summary>
        /// Number of dated log folders DeleteTimeOutLogFolders keeps, counting the folder for
        /// today.
        /// </summary>
        private const int logRemainDays = 7;

        #region fileds
        public static string VersionNumber { get; set; } = "3.0.0.131";
        private static bool IsHmsCore = false;
        /// <summary>
        /// Starts at 1 and counts re-login attempts across -1 callbacks; it is reset to 1 only when
        /// status 1 arrives.
        /// </summary>
        private static int LoginErrorNum = 1;
        private static bool LoginIsError = false;
        /// <summary>
        /// Kept in a static field so the delegate handed to StartIpcServer stays reachable, and is
        /// not collected, while the pipe can still call it.
        /// </summary>
        private static GetTranSyncCallback getTranSyncCallback;
        public static ManualResetEvent SignManualResetEvent;
        /// <summary>
        /// Handler lists per command, filled by RegisterIpcEvent and run in registration order by
        /// GetSyncPushData.
        /// </summary>
        private static Dictionary<CommandStaus, List<Action<string>>> ipcEventMap = new Dictionary<CommandStaus, List<Action<string>>>();
        #endregion

        #region property
        /// <summary>
        /// Each service instance is created on first access and then reused for the rest of the
        /// process.
        /// </summary>
        public static ISettingService SettingServiceInstance
        {
            get { return _ssInstance ?? (_ssInstance = new SettingService()); }
        }

        public static IHDCService HDCServiceInstance
        {
            get { return _IHDCService ?? (_IHDCService = new HDCService()); }
        }

        public static IClientAgreementService ClientAgreementService
        {
            get { return _clientAgreementService ?? (_clientAgreementService = new ClientAgreementService()); }
        }

        public static IStatusService StatusServiceInstance
        {
            get { return _IStatusService ?? (_IStatusService = new StatusService()); }
        }

        public static Views.Setting.AppUpdateInfoView UpdateInfoView { get; set; }
        #endregion

        private static ISettingService _ssInstance = null;
        private static IHDCService _IHDCService = null;
        private static IClientAgreementService _clientAgreementService = null;
        private static IStatusService _IStatusService = null;
        /// <summary>
        /// Set only in OnLoginStatusChanged; it stops the bootstrapper from running twice and
        /// decides what statuses 0 and -1 do in CheckLoginStatus.
        /// </summary>
        private static bool LoginIsSuccess = false;

        private const int MaxLoginRetryCount = 5;
        /// <summary>
        /// Counts status callbacks that arrived without a usable token; it goes back to 0 after a
        /// successful sign-in.
        /// </summary>
        private int loginRetryCount = 0;

        private Bootstrapper bootstrapper;
        public App()
        {
            // Application.Current already refers to this instance inside the constructor, so both
            // handlers are attached before OnStartup runs.
            Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }


        #region event
        protected override void OnStartup(StartupEventArgs args)
        {
            base.OnStartup(args);
            SystemLogHelper.WriteLogInfo("on status app begin");
            // A non-null result means another instance is already running; both PermissionUsing
            // and ShowProcessAPP receive it.
            Process process = CommonFunHelper.Current.RunningInstance();
            if (!PermissionUsing(process))
            {
                Environment.Exit(0);
                return;
            }
            if (CommonFunHelper.Current.IsSetupRunning())                
            {
                SystemLogHelper.WriteLogInfo("app exit : setup is running !");
                Environment.Exit(0);
                return;
            }
            // Stays empty unless a first argument is given; spaces are stripped from it, so an
            // argument "/run a" would be stored as "/runa".
            this.Properties["RunType"] = string.Empty;//修改启动类型
            if (args.Args != null && args.Args.Count() > 0)
            {
                this.Properties["RunType"] = args.Args[0].Replace(" ", "");
            }
            // Returns true only when no other instance exists; otherwise this process surfaces the
            // existing window and exits.
            if (!ShowProcessAPP(process))
            {
                Environment.Exit(0);
                return;
            }
            // Without HMS Core, startup stops here before any consent or login step.
            if (!CheckHMSCoreInstalled())
            {
                Current.Shutdown();
                return;
            }
            SystemLogHelper.WriteLogInfo("on startup:run app, versionNumber:" + VersionNumber);
            //插入客户体验计划            
            CheckClientAgreement();
            //写状态数据
            StatusServiceInstance.UpdateStatus(false);
            // A true result only means the SDK accepted the request; the main view is built later,
            // in OnLoginStatusChanged, once status 1 arrives with a token.
            if (!Login())
            {
                // When the login is rejected, the SDK context is released and the process is
                // ended, after the user has dismissed the error box that Login showed.
                HilinkSDK.Instance.UnintCtx();
                SystemHelper.KillPro(string.Empty, "login failed to exit process");
                return;
            }
            //清理time_out日志
            Thread timeOutThread = new Thread(DeleteTimeOutLogFolders)
            {
                IsBackground = true
            };
            // Runs on a background thread so pruning logs does not delay startup and cannot keep
            // the process alive at exit.
            timeOutThread.Start();
            BIDataCounter.p2pModel.KeyAppVer = App.VersionNumber;
            BIDataCounter.p2pModel.KeyPluginVer = App.VersionNumber;
        }

        private bool ShowProcessAPP(Process process)
        {
            // Every branch inside this block ends the process, so the method returns true only
            // when no other instance was found.
            if (process != null)
            {                
                //判断当前是否存在运行程序
                if (!IsLogoutStatus(0))//是否存在退出完成标志
                {
                    // A stored runstatus of 0, written by CheckLoginStatus on status 0, makes this
                    // launch exit without touching the running window.
                    Environment.Exit(0);
                    return false;
                }
                StatusConfigEntify entity = StatusServiceInstance.GetInfo();
                if (entity == null || !entity.IsStart)
                {
                    SystemLogHelper.WriteLogInfo("on startup:status db data null");
                    Environment.Exit(0);
                    return false;
                }
                // A stored handle of 0 or less is replaced by the window found from the running
                // process id, for this call only; the record is not written back.
                if (entity.ProHwnd <= 0)
                {
                    entity.ProHwnd = (long)Win32ApiHelper.GetCurrentWindowHandle(Convert.ToUInt32(process.Id));
                }
                SystemLogHelper.WriteLogInfo("on status start show app with pid : " + entity.ProHwnd);
                Win32ApiHelper.ShowAPP(new IntPtr(entity.ProHwnd));
                Environment.Exit(0);
                return false;
            }
            return true;
        }

        /// <summary>
        /// In read mode, returns false only when the ini value app/runstatus reads exactly "0", and
        /// true for any other value read. In write mode, stores hmsLoginStatus and always returns
        /// true.
        /// </summary>
        private bool IsLogoutStatus(int hmsLoginStatus= 0, bool isRead= true)
        {
            string path = System.IO.Path.Combine(CommonContext.CommonPathItem.DBAppSettingPath, "memosystem.ini");
            if (isRead)
            {
                if (WindowsAPIHelper.ReadIniString("app", "runstatus", path).Equals(0.ToString()))
                {
                    SystemLogHelper.WriteLogInfo("wait app logout...");
                    return false;
                }
                return true;
            }
            WindowsAPIHelper.WriteIniString("app", "runstatus", hmsLoginStatus, path);
            SystemLogHelper.WriteLogInfo("wait logout app write");
            return true;
        }

        #region private function

        private bool PermissionUsing(Process process)
        {            
            // When SystemHelper.CheckHasSoftWare reports false, the APP_LoginProhibit text is
            // shown modally and OnStartup then exits.
            if (!SystemHelper.CheckHasSoftWare())
            {
                MessageBoxShow(Application.Current.Resources["APP_LoginProhibit"] as string);
                return false;
            }
            return true;
        }



        private void SortFolderName(ref DirectoryInfo[] dirs)
        {
            // Sorts ascending by the date parsed from each folder name, so the oldest folders come
            // first and the deletion loop can take from the front.
            Array.Sort(dirs, (x, y) =>
            {
                return StringHelper.ToDateTime(x.Name).CompareTo(StringHelper.ToDateTime(y.Name));
            });
        }

        /// <summary>
        /// 清理time_out 日志文件夹
        /// </summary>
        private void DeleteTimeOutLogFolders()
        {
            string logPath = CommonContext.CommonPathItem.LogAppPath;
            if (!Directory.Exists(logPath))
            {
                return;
            }
            // Today's folder is created before the listing, so it counts among the folders that
            // are kept.
            string timeOutPath = Path.Combine(logPath, DateTime.Now.ToString("yyyy-MM-dd"));
            if (!Directory.Exists(timeOutPath))
            {
                Directory.CreateDirectory(timeOutPath);
            }

            DirectoryInfo directoryInfo = new DirectoryInfo(logPath);
            // Only subfolders whose names pass RexHelper.IsDate are candidates; files and other
            // folders are never removed.
            DirectoryInfo[] dateInfos = directoryInfo.GetDirectories().Where(ele => RexHelper.IsDate(ele.Name)).ToArray();
            SortFolderName(ref dateInfos);
            // With 10 dated folders, the loop deletes indices 0 to 2, the three oldest, and keeps
            // the newest 7; with 7 or fewer, nothing is deleted.
            if (dateInfos.Length > logRemainDays)
            {
                for (int i = 0; i < dateInfos.Length - logRemainDays; i++)
                {
                    try
                    {
                        // Recursive delete; a failure on one folder is swallowed so the remaining
                        // old folders are still tried.
                        dateInfos[i].Delete(true);
                    }
                    catch
                    {

                    }
                }
            }
        }

        private bool InstallHmsCore(bool isMHSCore)
        {
            // A caller that already found HMS Core gets true without anything being run.
            if (isMHSCore)
            {
                return true;
            }
            IsHmsCore = false;
            string exe = string.Format(@"{0}HMSCore\{1}", CommonContext.CommonPathItem.AppRootPath, "HMSCoreSetup_Release.exe");
            try
            {
                // A missing installer under AppRootPath\HMSCore counts as a failure and throws
                // nothing.
                if (!File.Exists(exe))
                {
                    return false;
                }
                if (IsHmsCore)
                {
                    return true;
                }
                // IsHmsCore stays true while the installer is running and goes back to false once
                // it exits.
                IsHmsCore = true;                
                // The runas verb asks Windows for elevation; if the user declines the prompt,
                // Process.Start throws and the catch below returns false.
                Process pro = System.Diagnostics.Process.Start(new ProcessStartInfo
                {
                    FileName = exe,
                    Arguments = " /S", //安装引导接口切换到静默安装接口情况下，拉起安装包时需要加上 /S 的参数，表示安装过程不弹出界面。
                    Verb = "runas"
                });
                // Blocks until the installer exits; success here means only that the installer ran
                // to completion, since its exit code is not read.
                pro.WaitForExit();
                IsHmsCore = false;
                return true;
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("install hms core exception:" + ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// 登录状态操作
        /// </summary>
        /// <param name="status"></param>
        private bool CheckLoginStatus(int status)
        {
            SystemLogHelper.WriteLogInfo("check login status: " + status);
            // Every status is persisted to runstatus before anything else, whatever its value; a
            // second launch's ShowProcessAPP reads this value.
            IsLogoutStatus(status,false);
            // Status 0 always yields false and only acts when an earlier sign-in succeeded.
            if (status == 0)
            {
                if (LoginIsSuccess)//是否登录成功
                {
                    //退出app
                    if (CommonContext.Current.IsUserLogOut)
                    {
                        // Invoke runs the window work on the UI thread, whichever thread raised
                        // the status: it shows the exit message, closes the main window and hides
                        // the tray icon.
                        Current.Dispatcher.Invoke(() =>
                        {
                            SystemLogHelper.WriteLogInfo("user auto logout");
                            LoadMessageBox loadMessageBox = new LoadMessageBox((System.Windows.Application.Current.FindResource("ExitAppMsg")).ToString());
                            loadMessageBox.Show();
                            System.Windows.Application.Current.MainWindow.Close();
                            MemoSpace.Helpers.TrayHelper.Current.Hide();
                        });
                    }
                    // Published for every status 0 after a successful sign-in, whether or not the
                    // exit dialog was shown.
                    MainContext.Current.EventAggregator.GetEvent<StopServiceEvent>().Publish();
                    return false;
                }
                else
                {
                    SystemLogHelper.WriteLogInfo("check login status: " + status + ",last login:" + LoginIsSuccess);
                }
                return false;
            }
            else if (status == 1)
            {
                // Status 1 resets both error values, so a later -1 burst gets its full retry
                // budget again.
                LoginErrorNum = 1;
                LoginIsError = false;
                return true;
            }
            else if (status == 2)//取消登录
            {
                SystemLogHelper.WriteLogInfo("cancel login,close app");
                SystemHelper.KillPro(string.Empty, "cancel login,close app");
                return false;
            }
            else if (status == -1)//错误
            {
                // Trace starting from LoginErrorNum 1: three passes each log, sleep 3000 ms and
                // call Login, which leaves LoginErrorNum at 4, and then false is returned. A
                // further -1 finds 3 < 4 on its first pass and returns false at once, until status
                // 1 resets the counter.
                for (int i = 0; i < LoginErrorCount; i++)
                {
                    if (LoginIsSuccess)//通过过阶段自动登录登录成功了就跳出
                    {
                        return true;
                    }
                    if (LoginErrorCount < LoginErrorNum)
                    {
                        SystemLogHelper.WriteLogInfo("on log in status changed:login error stop");
                        return false;
                    }
                    SystemLogHelper.WriteLogInfo("on log in status changed:login error for num > " + LoginErrorNum);
                    LoginIsError = true;
                    LoginErrorNum++;
                    Thread.Sleep(LoginErrorTime);
                    HilinkSDK.Instance.Login();
                }
            }
            else if(status == 11)//被顶下线
            {
                // After this, a following status 0 skips the exit dialog but still publishes
                // StopServiceEvent.
                CommonContext.Current.IsUserLogOut = false;//必须设为否，该字段用于标示是否为用户手动退出
            }
            return false;
        }

        /// <summary>
        /// 登录状态变化
        /// </summary>
        /// <param name="status"></param>
        private void OnLoginStatusChanged(int status)
        {
            // CheckLoginStatus returns true only for status 1, or for -1 when a sign-in already
            // succeeded; every other status stops here.
            if(!CheckLoginStatus(status))
            {
                return;
            }
            // A status without a token counts as a retry. On the fifth one in a row, login_Error
            // is shown and KillPro is called; before that, each one requests a new SDK login.
            if (CommonContext.Current.UserInfo == null || string.IsNullOrEmpty(CommonContext.Current.UserInfo.Token))
            {
                LoginIsSuccess = false;
                SystemLogHelper.WriteLogInfo("on login status changed:userinfo : null");
                loginRetryCount++;
                if (loginRetryCount >= MaxLoginRetryCount)
                {
                    string mest = System.Windows.Application.Current.Resources["login_Error"].ToString();
                    MessageBoxShow(mest);
                    SystemHelper.KillPro(string.Empty, "on login status changed:Max Count," + mest);
                    return;
                }
                HilinkSDK.Instance.Login();//登录
                return;
            }
            // Repeated status 1 callbacks after a success return here, so the link service start
            // and the bootstrapper run only once.
            if (LoginIsSuccess)
            {
                return;
            }
            // Only status 1 can reach this line, because -1 passes CheckLoginStatus only when
            // LoginIsSuccess is already true and returns above; the flag therefore becomes true.
            LoginIsSuccess = (status == 1);
            loginRetryCount = 0;
            SystemLogHelper.WriteLogInfo("on login status changed:login > success");

            //开启linke service
            int errorCode = DllHilinkSvcImportCore.PcHilinkSvcStart();
            // A non-zero code from starting the link service shows NoDataOtherMsg and ends the
            // process before any view is created.
            if (errorCode != 0)
            {
                string mest = MemoSpace.Properties.Resources.NoDataOtherMsg;
                MessageBoxShow(mest);
                SystemHelper.KillPro(string.Empty, "on login status changed:" + mest);
                return;
            }
            SystemLogHelper.WriteLogInfo("on login status changed:loading view");
            // The Bootstrapper builds the main view, so it runs through Dispatcher.Invoke on the
            // UI thread, and this method waits until it finishes.
            Current.Dispatcher.Invoke(() =>
            {              
                bootstrapper = new Bootstrapper();
                bootstrapper.Run();
            });
            CommonFunHelper.Current.SetAPPRunTyp();
        }

        /// <summary>
        /// 注册IPC命令事件
        /// </summary>
        /// <param name="command"></param>
        /// <param name="action"></param>
        public static void RegisterIpcEvent(CommandStaus command, Action<string> action)
        {
            // Handlers accumulate: registering the same action twice makes it run twice per
            // message, and nothing here removes them.
            if (!ipcEventMap.ContainsKey(command))
            {
                ipcEventMap[command] = new List<Action<string>>();
            }
            ipcEventMap[command].Add(action);
        }
        /// <summary>
        /// 启动IpcServer
        /// </summary>
        public static void StartIpcServer()
        {
            // A failure to start is logged and not rethrown, so startup carries on.
            try
            {
                //注册命令事件
                getTranSyncCallback = new GetTranSyncCallback(GetSyncPushData);
                DllSyncAccountImportCore.StartIpcServer(TranSyncServerPipeName, getTranSyncCallback);
                GC.KeepAlive(getTranSyncCallback);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("startipcserver error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Callback for every pipe message. Registered handlers run first, then any
        /// command-specific work, then an IPCNoticeEvent carrying msgType, command and data is
        /// published. The returned string goes back to the caller and is empty except for
        /// GetSyncPathCommand.
        /// </summary>
        private static string GetSyncPushData(int msgType,int command ,string data)
        {
            try
            {
                // Any int casts without error; a value with no handlers and no case still reaches
                // the IPCNoticeEvent publish.
                var commandEnum = (CommandStaus)command;
                if (ipcEventMap.ContainsKey(commandEnum))
                {
                    foreach (var action in ipcEventMap[commandEnum])
                    {
                        action(data);
                    }
                }
                switch (command)
                {
                    case (int)CommandStaus.PauseOrCloseSyncTask:
                        //暂停同步、关闭云空间（注销、同步路径）、（文件路径修改关闭同步、退出app）、设置云空间（退出app）、断开同步
                        if (CommonFunHelper.Current.IsLogoutCloseSyncEvent || CommonFunHelper.Current.IsSyncPathUpdataSyncEvent || CommonFunHelper.Current.IsExitAppEvent || CommonFunHelper.Current.IsSettingCloseSyncDiskEvent)
                        {
                            //关闭云空间
                            SystemLogHelper.WriteLogInfo("syncdisk command back event close success");
                            // The cache cleanup event fires only when one of the four closing
                            // flags is set; otherwise this command only produces the general
                            // event.
                            MainContext.Current.EventAggregator.GetEvent<SyncDeleteCacheDataFileEvent>().Publish();
                        }
                        break;
                    //获取同步同步路径
                    case (int)CommandStaus.GetSyncPathCommand:
                        // Returns the sync path as JSON immediately, so this command never
                        // produces an IPCNoticeEvent.
                        return CommonFunHelper.Current.SetModelToJson(MainContext.Current.SetData.SyncPath);
                    case (int)CommandStaus.GetSyncPathDataReceived:
                        break;
                    case (int)CommandStaus.SyncPathStatusDataReceived:
                        break;
                    case (int)CommandStaus.GetFullSynchronizationStatusCommand:
                        // Updates MainContext.Current.FullSyncStatus before the general event is
                        // published, so subscribers already see the new value.
                        OnFullSynchronizationStatusReceived(data);
                        break;
                    case (int)CommandStaus.GetFullSynchronizationStatusDataReceived:
                        break;
                }
                //IPC数据传输回来统一发布事件
                MainContext.Current.EventAggregator.GetEvent<IPCNoticeEvent>().Publish(new IPCData { MsgType = msgType, Command = (CommandStaus)command, Data = data });

            }
            catch (Exception ex)
            {
                // An exception from any handler skips the remaining handlers, the switch and the
                // event publish; the caller then gets an empty string.
                SystemLogHelper.WriteErrorInfo("receive push data exception:", ex);
            }
            return string.Empty;

        }

        #region 异常处理
        /// <summary>
        /// 线程异常处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs args)
        {
            SystemLogHelper.WriteFatalInfo(string.Format("dispatcher unhandled exception！{0}{1}", Environment.NewLine, args.Exception.ToString()));
            // Marking the exception handled keeps the application running after an exception on
            // the UI thread.
            args.Handled = true;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            Exception ex = args.ExceptionObject as Exception;
            // Only logs; an unhandled exception on a non-UI thread still ends the process.
            SystemLogHelper.WriteFatalInfo(string.Format("current domain unhandled exception！{0}{1}", Environment.NewLine, ex.ToString()));
        }
        #endregion

        #endregion

        #region open sync
        /// <summary>
        /// 打开同步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void MIOpenSync_Click(object sender, RoutedEventArgs args)
        {
            // Click handlers for the TrayMenu, TrayMenuPaused and TrayMenuSyncing context menus in
            // the application resources each only publish events. This one clears the menu
            // selection before asking for the window to be shown.
            MainContext.Current.EventAggregator.GetEvent<SelectedMenuEvent>().Publish(new SelectedMenuEventArgs(MenuType.NoSelectedMenu, SelectedMenuOperate.Selected));
            MainContext.Current.EventAggregator.GetEvent<NavigatedShowWindowEvent>().Publish();
        }
        #endregion
        #region start sync
        /// <summary>
        /// 启动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void MIStartSync_Click(object sender, RoutedEventArgs args)
        {
            // Offered only by the TrayMenuPaused menu.
            MainContext.Current.EventAggregator.GetEvent<StartSyncingEvent>().Publish();
        }
        #endregion

        #region pausesyncfor30min
        /// <summary>
        /// 暂停同步30分钟
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void MIPauseSyncingForThirtyMinutes_Click(object sender, RoutedEventArgs args)
        {
            // The four pause items differ only in the PauseTime value passed to PauseSyncingEvent,
            // and only TrayMenuSyncing offers them.
            MainContext.Current.EventAggregator.GetEvent<PauseSyncingEvent>().Publish(PauseTime.ThirtyMinutes);
        }
        #endregion

        #region pausesyncfor1hour
        /// <summary>
        /// 暂停同步一个小时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void MIPauseSyncingForOneHour_Click(object sender, RoutedEventArgs args)
        {
            MainContext.Current.EventAggregator.GetEvent<PauseSyncingEvent>().Publish(PauseTime.OneHour);
        }
        #endregion
        #region pausesyncfor3hour
        /// <summary>
        /// 暂停同步三个小时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void MIPauseSyncingForThreeHours_Click(object sender, RoutedEventArgs args)
        {
            MainContext.Current.EventAggregator.GetEvent<PauseSyncingEvent>().Publish(PauseTime.ThreeHours);
        }
        #endregion
        #region pausesyncfor12hour
        /// <summary>
        /// 暂停同步十二个小时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void MIPauseSyncingForTwelveHours_Click(object sender, RoutedEventArgs args)
        {
            MainContext.Current.EventAggregator.GetEvent<PauseSyncingEvent>().Publish(PauseTime.TwelveHours);
        }
        #endregion
        #region setting
        /// <summary>
        /// 设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void MISetting_Click(object sender, RoutedEventArgs args)
        {
            // The same two events as Open, but with the Setting menu selected.
            MainContext.Current.EventAggregator.GetEvent<SelectedMenuEvent>().Publish(new SelectedMenuEventArgs(MenuType.Setting, SelectedMenuOperate.Selected));
            MainContext.Current.EventAggregator.GetEvent<NavigatedShowWindowEvent>().Publish();
        }
        #endregion
        #region about
        /// <summary>
        /// 关于
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void MIAbout_Click(object sender, RoutedEventArgs args)
        {
            // The window is brought up first, then UCPrivacy is shown modally; the handler returns
            // when that dialog closes.
            MainContext.Current.EventAggregator.GetEvent<NavigatedShowWindowEvent>().Publish();
            UCPrivacy privacyView = new UCPrivacy();
            privacyView.ShowDialog();
        }
        #endregion

        #region exit account
        /// <summary>
        /// 退出账号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void MIExitAccount_Click(object sender, RoutedEventArgs args)
        {
            MainContext.Current.EventAggregator.GetEvent<NavigatedShowWindowEvent>().Publish();
            string titleMest = Application.Current.Resources["ExitDevice"].ToString();//退出设备
            string confirmMest = Application.Current.Resources["ExitAccount"].ToString();//退出账号：
            string detailsMest = Application.Current.Resources["ExitAccountDescp"].ToString();
            string tipMest = Application.Current.Resources["ExitAccountTip"].ToString();//去账号中心退出账号
            WpfMessageBox exitAccountMB = new WpfMessageBox(confirmMest, detailsMest, tipMest, titleMest, WpfMessageBoxButtonType.OKCancel, null)
            {
                OKContent = Application.Current.Resources["GoToAccountCenter"].ToString(),
                OKContentForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF")),
                OKBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0A59F7")),
                CancelContentForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0A59F7"))
            };
            // ShowDialog blocks until the user picks a button; only OK goes on to the account
            // center.
            exitAccountMB.ShowDialog();
            //启动账号中心
            if (exitAccountMB.WpfMessageBoxResult == WpfMessageBoxResult.OK)
            {
                // The account-center call runs on a thread-pool task so the UI thread is not
                // blocked; its return value is discarded.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    return HilinkSDK.Instance.PullUpAccountCenter();
                });
            }
        }
        #endregion

        #region exit app
        /// <summary>
        /// 退出客户端
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void MIExitApp_Click(object sender, RoutedEventArgs args)
        {
            try
            {
                MainContext.Current.EventAggregator.GetEvent<NavigatedShowWindowEvent>().Publish();
                string titleMest = Application.Current.Resources["ExitClientTitle"] as string;//退出客户端
                string confirmMest = Application.Current.Resources["ExitClientTip"] as string;//退出客户端
                string detailsMest = Application.Current.Resources["ExitClient"] as string;
                WpfMessageBox exitClientMB = new WpfMessageBox(titleMest, confirmMest, detailsMest, WpfMessageBoxButtonType.OKCancel, null)
                {
                    OKContent = Application.Current.Resources["Exit"] as string,//退出
                    OKContentForeground = new SolidColorBrush(Colors.Red),
                    CancelContentForeground = new SolidColorBrush(Colors.Blue)
                };

                exitClientMB.ShowDialog();

                // Only OK publishes ExitAppEvent; the shutdown itself is left to the subscribers
                // of that event.
                if (exitClientMB.WpfMessageBoxResult == WpfMessageBoxResult.OK)
                {
                    MainContext.Current.EventAggregator.GetEvent<ExitAppEvent>().Publish();//退出事件
                }
            }
            catch (Exception ex)
            {
                // Errors from resource lookups or the dialog are logged here instead of reaching
                // the dispatcher handler.
                SystemLogHelper.WriteErrorInfo("exit client exception：" + ex.ToString());
            }           
        }
        #endregion
        #endregion

        #region helper


        /// <summary>
        /// 是否弹窗协议界面
        /// </summary>
        private void CheckClientAgreement()
        {
            // Both tables are created before reading, so GetInfo has a table to query on first
            // run.
            ClientAgreementService.CreateTableForClientArgeement();//协议
            ClientAgreementService.CreateTableForClientImprovement();//体验计划
            ClientAgreementEntity enity = ClientAgreementService.GetInfo();
            // No stored record, or IsAgree false, shows the consent dialog; Dispatcher.Invoke with
            // ShowDialog makes OnStartup wait until it closes.
            if (enity == null || !enity.IsAgree)
            {
                Current.Dispatcher.Invoke(() =>
                {
                    // The dialog is the first window: closing it must not end the application.
                    Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                    PrivacyAgreementWindow agreementWindow = new PrivacyAgreementWindow();
                    PrivacyAgreementWindowViewModel viewModel = new PrivacyAgreementWindowViewModel(true);
                    agreementWindow.DataContext = viewModel;
                    agreementWindow.ShowDialog();
                    Current.ShutdownMode = ShutdownMode.OnLastWindowClose;
                });
            }
        }

        /// <summary>
        /// 检测网络是否可用
        /// </summary>
        /// <returns></returns>
        private bool CheckHostNetwork()
        {
            // Shows TheNetworkUnavailable modally and returns false when no connection is
            // reported.
            if (!NetworkHelper.CheckHostNetworkConnected())
            {
                WpfMessageBox wpfMessageBox = new WpfMessageBox(Application.Current.FindResource("TheNetworkUnavailable").ToString(), null)
                {
                    Topmost = true,
                    OKContentForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0A59F7"))
                };
                wpfMessageBox.ShowDialog();
                return false;
            }
            return true;
        }

        private bool CheckHMSCoreInstalled()
        {
            // Detection is by the installed-software name "HMS Core". If it is absent,
            // InstallHmsCore runs the bundled installer, and a true result from it is accepted
            // without checking again.
            var isMHSCore = SystemHelper.CheckHasInstalledSoftWare("HMS Core");
            if (isMHSCore)
            {
                return true;
            }
            isMHSCore = InstallHmsCore(isMHSCore);
            if (!isMHSCore)
            {
                SystemLogHelper.WriteLogInfo("hms core install failed");
                WpfMessageBox wpfMessageBox = new WpfMessageBox(MemoSpace.Properties.Resources.HMSCoreFailed, null)
                { Topmost = true, OKContentForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0A59F7")) };
                wpfMessageBox.ShowDialog();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 开始登录
        /// </summary>
        /// <returns></returns>
        private bool Login()
        {
            SystemLogHelper.WriteLogInfo("begin login app");
            LoginIsSuccess = false;
            // Removing the handler before adding it keeps exactly one subscription, even if Login
            // runs more than once.
            HilinkSDK.Instance.LoginedStatusChanged -= OnLoginStatusChanged;
            HilinkSDK.Instance.LoginedStatusChanged += OnLoginStatusChanged;
            //挪出阻塞(全局变量或作用域出问题，状态经常异常)
            int errorCode = HilinkSDK.Instance.Login();
            // Codes 0 and 6 both count as a started login; the real outcome arrives later through
            // LoginedStatusChanged.
            if (errorCode == 0 ||
                errorCode == 6)
            {
                return true;
            }
            SystemLogHelper.WriteLogInfo($"login failed, error code is {errorCode}");
            string tips = string.Empty;
            // Every other code picks a message: for example, code 10 shows TheNetworkUnavailable,
            // 15 shows HasBeenLogined, and an unlisted code such as 2 falls to RetryLogin.
            switch (errorCode)
            {
                case 1:
                case 3:
                case 5:
                    tips = Application.Current.FindResource("RetryLogin").ToString();
                    break;
                case 7:
                case 10:
                case 16:
                    tips = Application.Current.FindResource("TheNetworkUnavailable").ToString();
                    break;
                case 9:
                    tips = Application.Current.FindResource("HMSCoreException").ToString();
                    break;
                case 15:
                    tips = Application.Current.FindResource("HasBeenLogined").ToString();
                    break;
                default:
                    tips = Application.Current.FindResource("RetryLogin").ToString();
                    break;
            }
            WpfMessageBox wpfMessageBox = new WpfMessageBox(tips, null)
            {
                Topmost = true,
                OKContentForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0A59F7"))
            };
            wpfMessageBox.ShowDialog();
            return false;
        }

        private void MessageBoxShow(string mest,bool isShowButton = true,System.Windows.Visibility isShowClose= System.Windows.Visibility.Visible,bool isShowDialog = true)
        {
            // Invoke marshals the work to the UI thread, so callers on any thread can use this.
            // With isShowDialog true, the caller waits until the box closes; otherwise Show
            // returns at once.
            Current.Dispatcher.Invoke(() =>
            {
                WpfMessageBox wpfMessageBox = new WpfMessageBox(mest, null)
                {
                    Topmost = true,
                    IsShowButton = isShowButton,
                    IsShowClose = isShowClose,
                    OKContentForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0A59F7"))
                };
                if (isShowDialog)
                {
                    wpfMessageBox.ShowDialog();
                }
                else
                {
                    wpfMessageBox.Show();
                }
            });
        }
        #endregion

        /// <summary>
        /// 全量状态修改 数据交换状态
        /// </summary>
        /// <param name="data"></param>
        static void OnFullSynchronizationStatusReceived(string data)
        {
            SystemLogHelper.WriteLogInfo("receive full synchronization msg：" + data);
            // Empty data, a missing MetaSyncStatus token and content that fails to parse all fall
            // back to Idle.
            if (string.IsNullOrEmpty(data))
            {
                MainContext.Current.FullSyncStatus = FullSynchronizationStatus.Idle;
                return;
            }
            try
            {
                var datajson = JToken.Parse(data);
                var Status = datajson.SelectToken("MetaSyncStatus");
                if (Status == null)
                {
                    MainContext.Current.FullSyncStatus = FullSynchronizationStatus.Idle;
                    return;
                }
                string statusstr = Status.ToString();
                // Enum.Parse accepts a member name or a numeric string. {"MetaSyncStatus":"Idle"}
                // gives Idle, a number gives that value cast even when no member has it, and an
                // unknown name throws and lands in the catch.
                MainContext.Current.FullSyncStatus = (FullSynchronizationStatus)Enum.Parse(typeof(FullSynchronizationStatus), statusstr);
            }
            catch (Exception ex)
            {
                MainContext.Current.FullSyncStatus = FullSynchronizationStatus.Idle;
                SystemLogHelper.WriteErrorInfo("full synchronization status exception", ex);
            }
        }
    }
}
