/*
 * Checks whether a newer application build exists, shows its description, downloads the installer
 * in the background while reporting progress, and on success launches an elevated updater program.
 * Initialize starts a thread-pool task that queries UpGradeSDK and fills UpdateInfo and HasUpdate.
 * The update commands then start a BackgroundWorker whose DoWork begins the download on a separate
 * task and polls the size of the partial file to drive ProgressValue. The download task and the
 * polling loop share isSuccessDownload, isStopWorker and the worker field. Either of them can
 * detach the completion handler so that no install follows a stop or a failure, and a retry
 * replaces the worker with a fresh instance.
 */
using MemoSpace.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.SDK;
using Recreation.CustomControlLibrary.Control;
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace MemoSpace.ViewModels.Setting
{
    /// <summary>
    /// 备忘录更新页面
    /// </summary>
    public class AppUpdateInfoViewModel : NavigationViewModelBase
    {
        /// <summary>
        /// Progress percentage treated as complete. The polling loop runs until progress reaches
        /// it, and the download task reports it on both success and failure.
        /// </summary>
        private const int ComplateStatus = 100;

        #region Member
        /// <summary>
        /// Replaced with a new instance by AginUpdate. Worker_UpdateRptProcess copies it into a
        /// local at start, while StartDownload and Worker_NewWork read the field at the moment they
        /// run.
        /// </summary>
        private BackgroundWorker worker;
        /// <summary>
        /// 更新的名称
        /// </summary>
        private string updateInfo;

        /// <summary>
        /// 更新状态
        /// </summary>
        private bool isUpdating;
        /// <summary>
        /// 进度值
        /// </summary>
        private double progressValue;
        /// <summary>
        /// 是否完成
        /// </summary>
        private bool isFinished;
        bool isCheckUpdate = true;
        /// <summary>
        /// 表示是否有更新
        /// </summary>
        private bool hasUpdate;
        /// <summary>
        /// 总大小
        /// </summary>
        private long totSize;
        /// <summary>
        /// 更新大小
        /// </summary>
        private long updateSize;
        private IContainerProvider container;
        #endregion

        #region Properties
        /// <summary>
        /// 文件名称
        /// </summary>
        private const string UpdataFileName = "update";
        //安装正在下载资源
        private const string updateAppName = "MemoSpaceSetup.crdownload";
        /// <summary>
        /// Resolved from the application resources once, when the view model is constructed.
        /// </summary>
        string alreadyNewVersion = Application.Current.Resources["IsLasterVersion"].ToString();
        /// <summary>
        /// The download folder is deleted and recreated for each download; basePath and the
        /// saveZipPath built in Worker_UpdateRptProcess both point at the partial installer inside
        /// it.
        /// </summary>
        string baseDir = Path.Combine(CommonContext.CommonPathItem.ProgramDataPath, UpdataFileName);
        string basePath = Path.Combine(CommonContext.CommonPathItem.ProgramDataPath, UpdataFileName, updateAppName);
        /// <summary>
        /// Return code from UpgradeDownLoad that IsDownLoadApp treats as failure; any code other
        /// than 0 also yields false.
        /// </summary>
        const int Fail = -1;
        /// <summary>
        /// Pause in milliseconds after each file removed by DeleteFile.
        /// </summary>
        int SleepUpdataTime = 100;
        /// <summary>
        /// Polling interval in milliseconds of the progress loop in Worker_UpdateRptProcess.
        /// </summary>
        int SleepTime = 300;
        /// <summary>
        /// 更新的名称
        /// </summary>
        public string UpdateInfo
        {
            get { return updateInfo; }
            set
            {
                updateInfo = value;
                this.RaisePropertyChanged("UpdateInfo");
            }
        }

        /// <summary>
        /// 更新状态
        /// </summary>
        public bool IsUpdating
        {
            get { return isUpdating; }
            set
            {
                isUpdating = value;
                this.RaisePropertyChanged("IsUpdating");
            }
        }


        /// <summary>
        /// 进度值
        /// </summary>
        public double ProgressValue
        {
            get
            {
                return progressValue;
            }
            set
            {
                progressValue = value;
                this.RaisePropertyChanged("ProgressValue");
            }
        }

        /// <summary>
        /// 是否完成
        /// </summary>
        public bool IsFinished
        {
            get { return isFinished; }
            set
            {
                isFinished = value;
                this.RaisePropertyChanged("IsFinished");
            }
        }

        /// <summary>
        /// 表示是否有更新
        /// </summary>
        public bool HasUpdate
        {
            get
            {
                return hasUpdate;
            }
            set
            {
                hasUpdate = value;
                this.RaisePropertyChanged("HasUpdate");
            }
        }

        /// <summary>
        /// 更新命令
        /// </summary>
        public DelegateCommand UpdateCommand { get; private set; }

        public DelegateCommand CheckUpdateCommand { get; private set; }

        public DelegateCommand ClickLaterCommand { get; private set; }

        public DelegateCommand AginUpdateCommand { get; private set; }

        public DelegateCommand StopWorkerCommand { get; private set; }
        
        #endregion

        /// <summary>
        /// Initializes a new instance of the AppUpdateInfoViewModel class.
        /// </summary>
        public AppUpdateInfoViewModel(IEventAggregator _eventAggregator,
             IRegionManager _regionManager) : base(_regionManager, _eventAggregator)
        {

            UpdateCommand = new DelegateCommand(Update);

            CheckUpdateCommand = new DelegateCommand(CheckUpdate);
            //只是首页入口显示窗口过来后检查更新
            eventAggregator.GetEvent<IsUpdateEvent>().Subscribe(NeedCheckUpda);

            // The worker reports progress and honours cancellation. AginUpdate repeats this same
            // wiring for each fresh worker, so a change here must be mirrored there.
            worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += new DoWorkEventHandler(Worker_NewWork);
            worker.ProgressChanged += new ProgressChangedEventHandler(Worker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
            ClickLaterCommand = new DelegateCommand(ClickLater);
            AginUpdateCommand = new DelegateCommand(AginUpdate);
            StopWorkerCommand = new DelegateCommand(StoperWorker);
        }

        /// <summary>
        /// 页面初始化
        /// </summary>
        private void Initialize()
        {
            totSize = 0;
            updateSize = 0;
            HasUpdate = false;

            // StartCheckUpdate only queues a task, so this catch sees failures to schedule it;
            // errors inside the task are caught and logged there.
            try
            {
                StartCheckUpdate();
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo(
                    $"start check update exception：{ex}");
            }
        }

        /// <summary>
        /// 启动开始检查更新
        /// </summary>
        private void StartCheckUpdate()
        {
            // Runs on a thread-pool task, so the method returns before UpdateInfo, HasUpdate and
            // IsLoading are settled.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Directory.CreateDirectory(baseDir);
                    IsLoading = true;
                    bool isNewVersion = false;
                    //检查是否有新的版本
                    UpGradeSDK.Instance.GetUpGrade();
                    // With an empty VersionName the comparison is skipped and isNewVersion stays
                    // false, so the latest-version text is shown.
                    if (!string.IsNullOrEmpty(UpGradeSDK.Instance.NewAppInfo.VersionName))
                    {
                        // A true result from comparing the running App.VersionNumber with the
                        // reported VersionName is treated as an update being available.
                        isNewVersion = SystemHelper.CompareVersion(App.VersionNumber, UpGradeSDK.Instance.NewAppInfo.VersionName);
                    }
                    //文件已经是最新的
                    if (!isNewVersion)
                    {
                        IsLoading = false;
                        HasUpdate = false;
                        IsUpdating = false;
                        UpdateInfo = alreadyNewVersion;
                        return;
                    }
                    //从远程服务器获取最新版本的信息
                    UpdateInfo = GetUpdateInfo(UpGradeSDK.Instance.NewAppInfo);
                    IsLoading = false;
                    HasUpdate = true;//有新的更新
                    IsUpdating = false;
                }
                catch (Exception ex)
                {
                    SystemLogHelper.WriteErrorInfo($"check update exception：{ex}");
                    IsLoading = false;
                    // The as cast yields null instead of throwing when the resource is missing or
                    // is not a string.
                    UpdateInfo = Application.Current.Resources["UpdateError"] as string;
                }
            });

        }


        /// <summary>
        /// 获取描述更新信息的字符串
        /// </summary>
        /// <param name="version">版本信息</param>
        /// <returns></returns>
        private string GetUpdateInfo(UpdateAppInfo version)
        {
            // A null version yields the same latest-version text that is used when no update is
            // found.
            if (version == null)
            {
                return alreadyNewVersion;
            }
            StringBuilder info = new StringBuilder();

            info.AppendLine(Application.Current.Resources["FindNewAppVersion"].ToString()); info.AppendLine();

            // The version line and the size line are joined with a newline; the byte size is
            // formatted for display by SizeConversionHelper.
            string updateInfo = string.Concat(
                Application.Current.Resources["Version"].ToString(), ("：" + version.VersionName), Environment.NewLine,
                Application.Current.Resources["Size"].ToString(), ("：" + MemoSpace.Helpers.SizeConversionHelper.ByteConversionGBMBKB(version.Size)));

            info.AppendLine(updateInfo); info.AppendLine();

            if (!string.IsNullOrEmpty(version.NewFeatures))
            {
                // The feature text is re-encoded through StringHelper, and each "??" pair becomes
                // the two characters backslash and n. The result is then split on that
                // two-character sequence, not on a real newline, so text holding a literal
                // backslash-n between "a" and "b" yields the lines "a" and "b".
                string[] updateDetails = StringHelper.ConvertUTF8(StringHelper.ConvertISO88591ToEncoding(version.NewFeatures)).Replace("??", ("\\n")).Split(new string[] { "\\n" }, StringSplitOptions.None);
                info.Append(Application.Current.Resources["UpdateDetails"].ToString());

                // Each piece goes on its own line under the UpdateDetails heading;
                // StringSplitOptions.None keeps empty pieces, which become blank lines.
                foreach (string item in updateDetails)
                {
                    info.AppendLine();
                    info.Append(item);
                }

            }
            return info.ToString();
        }


        /// <summary>
        /// 重新从远程服务器获取最新版本
        /// </summary>
        private void CheckUpdate()
        {
            eventAggregator.GetEvent<StopCheckUpdateEvent>().Publish();
            IsLoading = true;
            Initialize();
        }


        /// <summary>
        /// 更新程序
        /// </summary>
        private void Update()
        {
            IsFinished = false;//更新未完成只是开始更新，设置状态为未完成更新
            IsUpdating = true;//正在更新
            isStopWorker = false;
            // RunWorkerAsync throws InvalidOperationException if this worker is still busy.
            // isStopWorker is cleared first so the polling loop does not exit at once because of
            // an earlier stop.
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// 勾选自动检查或手动检查
        /// </summary>
        /// <param name="isNeedCheck"></param>
        private void NeedCheckUpda(bool isNeedCheck)
        {
            // Each IsUpdateEvent publication starts a new check through Initialize.
            isCheckUpdate = isNeedCheck;
            IsLoading = false;
            Initialize();
        }

        /// <summary>
        /// 更新进度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs args)
        {
            ProgressValue = args.ProgressPercentage;
        }
        /// <summary>
        /// 下载完毕内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            //出错、取消或未下载成功时不安装
            if (args.Cancelled || args.Error != null)
            {
                // Setting args.Cancel in DoWork, as Worker_UpdateRptProcess and Worker_NewWork do,
                // makes Cancelled true here, so no install is attempted.
                return;
            }
            IsFinished = true;//更新完成

            // The updater executable is looked for in the application root. If it is absent, the
            // downloaded installer stays in place and nothing is launched.
            string path = Path.Combine(CommonContext.CommonPathItem.AppRootPath, "SoftUpdataApp.exe");
            if (!File.Exists(path))
            {
                return;
            }

            try
            {
                // The runas verb asks Windows for elevation. Declining the prompt throws, which is
                // logged and returns before the KillPro call.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = path,
                    Arguments = UpGradeSDK.Instance.NewAppInfo.VersionName,
                    Verb = "runas"
                });
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"start update app exception:{ex}");
                return;
            }
            // Reached only after the updater process has been started.
            SystemHelper.KillPro("memospace.exe", "app update info():worker run worker completed");
        }
        /// <summary>
        /// 刷新进度
        /// </summary>
        /// <param name="args"></param>
        private void Worker_UpdateRptProcess(DoWorkEventArgs args)
        {
            BackgroundWorker worker = this.worker;//重试会换新的worker，本次进度只用本次的worker
            // Removes the previous download folder so the size check below measures only the new
            // file; DeleteDir returns false without error when the folder does not exist.
            DeleteDir(baseDir);
            worker.ReportProgress(0);
            string saveZipPath = Path.Combine(baseDir, updateAppName);
            //开始下载文件
            StartDownload();
            // The reported size is the denominator of the progress ratio, so zero cancels the run
            // instead of reaching a decimal division by zero.
            long lengthSize = UpGradeSDK.Instance.NewAppInfo.Size;

            if (lengthSize == 0)
            {
                SystemLogHelper.WriteErrorInfo(
                    $"UpdateRptProcess size err, {lengthSize}, {saveZipPath}");
                args.Cancel = true;
                return;
            }

            int progress = 0;

            // The loop ends on a stop request, when isSuccessDownload turns true, or when progress
            // exceeds 100. Progress can exceed 100 only if the file outgrows the reported size,
            // since exactly 100 is held at 99.
            while (progress < ComplateStatus)
            {
                // Detaching Worker_RunWorkerCompleted before cancelling keeps a stopped run from
                // reaching the install step.
                if (isStopWorker || worker.CancellationPending)
                {
                    worker.RunWorkerCompleted -= Worker_RunWorkerCompleted;
                    worker.CancelAsync();
                    break;
                }

                DirectoryInfo d = new DirectoryInfo(basePath);
                d.Refresh();
                // Written by the StartDownload task. When it is true, 100 is reported and the loop
                // exits without cancelling, so RunWorkerCompleted goes on to the install.
                if (isSuccessDownload)
                {
                    worker.ReportProgress(ComplateStatus);
                    break;
                }
                //检查文件是否存在
                if (File.Exists(saveZipPath))
                {
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(saveZipPath);
                    // The ratio is rounded to two decimals and then scaled. For example, 512 of
                    // 1024 bytes gives 0.50 and so 50, while 1020 of 1024 gives 1.00 and so 100,
                    // which is held at 99 so that only the isSuccessDownload branch reports 100.
                    decimal tempDecimal = Math.Round((decimal)fileInfo.Length / lengthSize, 2) * 100;
                    progress = (int)Math.Round(tempDecimal) == 100 ? 99 : (int)Math.Round(tempDecimal);
                }
                else
                {
                    progress = 0;
                }

                worker.ReportProgress(progress);
                Thread.Sleep(SleepTime);
            }
        }
        /// <summary>
        /// 工作线程 新更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void Worker_NewWork(object sender, DoWorkEventArgs args)
        {
            try
            {
                Worker_UpdateRptProcess(args);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"update exception:{ex.ToString()}");

                // After CancelAsync, CancellationPending is true because the worker supports
                // cancellation, so HandleException then offers a retry; args.Cancel makes the
                // completion handler skip the install.
                worker.CancelAsync();
                args.Cancel = true;

                if (worker.CancellationPending)
                {
                    HandleException();
                }
            }
        }

        private void HandleException()
        {
            // Without an open update view there is nothing to hide or reopen, so no retry prompt
            // is shown.
            if (App.UpdateInfoView == null)
            {
                return;
            }

            //注意:在非UI线程调用UI元素，所以需要调用UI线程来处理UI元素
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Invoke blocks the calling background thread until the dialog is answered. OK
                // shows the view again and starts a fresh worker through AginUpdate; any other
                // answer closes the view and clears App.UpdateInfoView, so later failures skip
                // this prompt.
                App.UpdateInfoView.Hide();
                WpfMessageBox wpfMessageBox = new WpfMessageBox(Application.Current.Resources["UpdateError"] as string)
                {
                    ButtonType = WpfMessageBoxButtonType.OKAndCancel,
                    IconType = WpfMessageBoxIconType.Error,
                    OKContent = Application.Current.Resources["Retry"] as string,
                    OKContentForeground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue),
                    CancelContentForeground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue)
                };
                wpfMessageBox.ShowDialog();

                if (wpfMessageBox.WpfMessageBoxResult == WpfMessageBoxResult.OK)
                {
                    App.UpdateInfoView.Show();
                    AginUpdate();
                }
                else
                {
                    App.UpdateInfoView.Close();
                    App.UpdateInfoView = null;
                }

            }));
        }


        private void StartDownload()
        {
            // IsDownLoadApp blocks until UpgradeDownLoad returns, so it runs on its own task while
            // the worker thread polls the file size. On failure the task reports 100, cancels,
            // detaches the completion handler so nothing is installed, and offers a retry. A stop
            // noticed after the download also detaches the handler and cancels.
            Task.Factory.StartNew(() =>
            {
                isSuccessDownload = IsDownLoadApp();
                if (!isSuccessDownload)
                {
                    worker.ReportProgress(ComplateStatus);
                    worker.CancelAsync();
                    worker.RunWorkerCompleted -= Worker_RunWorkerCompleted;
                    HandleException();
                    return;
                }

                if (isStopWorker)
                {
                    worker.RunWorkerCompleted -= Worker_RunWorkerCompleted;
                    worker.CancelAsync();
                    return;
                }

                worker.ReportProgress(ComplateStatus);
            });
        }
        /// <summary>
        /// Set by StoperWorker and cleared by Update and AginUpdate; read by both the polling loop
        /// and the download task.
        /// </summary>
        private bool isStopWorker;
        /// <summary>
        /// Written only by the StartDownload task and read by the polling loop.
        /// </summary>
        private bool isSuccessDownload;
        /// <summary>
        /// 下载应用
        /// </summary>
        /// <returns></returns>
        public bool IsDownLoadApp()
        {

            bool result = false;
            try
            {
                if (!Directory.Exists(baseDir))
                {
                    Directory.CreateDirectory(baseDir);
                }
                // The target folder is passed with a trailing backslash. Only a return of 0 counts
                // as success, so Fail and any other code both give false.
                int downloadResult = DllUpdateMemospace.UpgradeDownLoad(UpGradeSDK.Instance.NewAppInfo.DownUrl, baseDir + "\\", UpGradeSDK.Instance.NewAppInfo.VersionName);
                if (downloadResult == Fail)
                {
                    return result;
                }
                if (downloadResult == 0)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"download app exception:{ex.ToString()}");
            }
            return result;
        }


        /// <summary>
        /// 删除文件夹
        /// </summary>
        /// <param name="file">文件名</param>
        public bool DeleteDir(string file)
        {
            // Files inside the folder are removed first by DeleteFile, which recurses back into
            // DeleteDir for subfolders, because Directory.Delete without the recursive flag throws
            // on a non-empty folder. Any exception is logged and reported as false.
            try
            {
                //判断文件夹是否还存在
                if (!Directory.Exists(file))
                    return false;
                DirectoryInfo dir = new DirectoryInfo(file);
                dir.Attributes = FileAttributes.Normal & FileAttributes.Directory;
                File.SetAttributes(file, FileAttributes.Normal);
                //去除文件夹和子文件的只读属性  
                //清空文件夹
                if (Directory.Exists(file))
                {
                    DeleteFile(file);
                }
                //删除文件夹
                Directory.Delete(file);
                return true;
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"delete dir exception:{ex.ToString()}");
            }

            return false;
        }

        private void DeleteFile(string file)
        {
            foreach (string tempUrl in Directory.GetFileSystemEntries(file))
            {
                //判断是否文件
                if (File.Exists(tempUrl))
                {
                    FileInfo fileInfo = new FileInfo(tempUrl);
                    // The comparison is exact, so the attribute is reset only when read-only is
                    // the file's sole attribute.
                    if (fileInfo.Attributes == FileAttributes.ReadOnly)
                    {
                        fileInfo.Attributes = FileAttributes.Normal;
                    }
                    File.Delete(tempUrl);
                    Thread.Sleep(SleepUpdataTime);
                }
                else
                {
                    //删除子文件夹
                    DeleteDir(tempUrl);
                }
            }
        }

        private void ClickLater()
        {
            // The command has an effect only when automatic detection is on; in that case it
            // publishes RefreshCheckUpdateTimeEvent.
            if (MainContext.Current.SetData.IsAutoDetectUpdate)
            {
                eventAggregator.GetEvent<RefreshCheckUpdateTimeEvent>().Publish();
            }
        }

        private void AginUpdate()
        {
            IsFinished = false;//更新未完成只是开始更新，设置状态为未完成更新
            IsUpdating = true;//正在更新
            HasUpdate = true;//有新的更新
            isStopWorker = false;

            // HandleException calls this while the failed worker's DoWork is still blocked in
            // Dispatcher.Invoke, so that worker is still busy and could not be restarted. That
            // worker may also have lost its completion handler, so a new one is built and wired.
            worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += new DoWorkEventHandler(Worker_NewWork);
            worker.ProgressChanged += new ProgressChangedEventHandler(Worker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);


            worker.RunWorkerAsync();
        }

        private void StoperWorker()
        {
            // Only sets the flag. The polling loop notices it within one SleepTime interval, and
            // the download task checks it after UpgradeDownLoad returns.
            isStopWorker= true;
        }
    }
}
