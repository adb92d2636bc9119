/*
 * Checks for a newer component version through SetHDCService, shows its details, and downloads the
 * package over HTTP on a BackgroundWorker. Initialize runs from the constructor and on
 * CheckUpdate. It stores the size, relative path and version that Worker_DoWork and
 * Worker_RunWorkerCompleted later use, and it keeps the HasNewHDCVersion setting in step with the
 * result. Update asks for confirmation before starting the worker. The download goes to a
 * temporary file that replaces the target only after all bytes arrive, and on success the stored
 * component version is advanced and the settings are saved through ISettingService.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Prism.Commands;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.ServiceClientLibrary;
using Recreation.CustomControlLibrary.Control;
using Recreation.IService;
using System.Windows.Controls;

namespace MemoSpace.ViewModels.Setting
{
    /// <summary>
    /// 组件更新页面
    /// </summary>
    public class HDCUpdateInfoViewModel : ViewModelBase
    {
        #region Member
        private BackgroundWorker worker;
        /// <summary>
        /// Size in bytes of each read from the response stream.
        /// </summary>
        private const int BufferSize = 1024;
        private const int N100 = 100;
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
        /// <summary>
        /// 表示是否有更新
        /// </summary>
        private bool hasUpdate;
        private bool isLoading;
        /// <summary>
        /// 公共接口
        /// </summary>
        private ISettingService settingService;
        #endregion

        #region Properties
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
        /// 更新地址
        /// </summary>
        private string UpdateUrl { get; set; } = HttpHelper.ReturnUpdateBaseUrl();

        /// <summary>
        /// 新版路径
        /// </summary>
        private string UpdatePath { get; set; }

        /// <summary>
        /// 总大小
        /// </summary>
        private long TotSize { get; set; }

        /// <summary>
        /// 更新大小
        /// </summary>
        private long UpdateSize { get; set; }

        /// <summary>
        /// Version reported by the last check that found an update; it is copied to HDCVersion only
        /// once a download completes.
        /// </summary>
        private string LastEdition { get; set; }

        /// <summary>
        /// 是否正在检查更新
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return isLoading;
            }

            set
            {
                isLoading = value;
                this.RaisePropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// 更新命令
        /// </summary>
        public DelegateCommand UpdateCommand { get; private set; }

        public DelegateCommand CheckUpdateCommand { get; private set; }
        #endregion




        /// <summary>
        /// Initializes a new instance of the HDCUpdateInfoViewModel class.
        /// </summary>
        public HDCUpdateInfoViewModel(ISettingService _settingService)
        {
            settingService = _settingService;
            UpdateCommand = new DelegateCommand(Update);
            CheckUpdateCommand = new DelegateCommand(CheckUpdate);
            worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += new DoWorkEventHandler(Worker_DoWork);
            worker.ProgressChanged += new ProgressChangedEventHandler(Worker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
            // Initialize is async void, so the constructor returns before the check finishes, and
            // its results arrive through property changes.
            Initialize();
        }


        /// <summary>
        /// 页面初始化
        /// </summary>
        private async void Initialize()
        {
            TotSize = 0;
            UpdateSize = 0;
            HasUpdate = false;

            // Remains the shown text if the service returns null, since no branch below replaces
            // it then.
            string updateInfo = "VersionData is null";
            try
            {
                IsLoading = true;
                string version = MainContext.Current.SetData.HDCVersion;
                var response = await SetHDCService.Instance.GetHDCVersionAsync(version);
                if (response != null)
                {
                    // Code 0 is handled as an update being available and 1 as already latest; for
                    // any other code the service's Des text is shown.
                    if (response.Code == 0)
                    {
                        updateInfo = GetUpdateInfo(response);
                        TotSize = response.Data.UpdateSize;
                        UpdatePath = response.Data.UpdatePath;
                        LastEdition = response.Data.UpdateVersion;
                        MainContext.Current.SetData.HasNewHDCVersion = true;
                        ChangeSetSqlData();
                        HasUpdate = true;
                    }
                    else if (response.Code == 1)
                    {
                        updateInfo = Application.Current.Resources["IsLasterVersion"].ToString();
                    }
                    else
                    {
                        updateInfo = response.Des;
                    }
                }
                // Brings the stored flag in line with the outcome. After code 0 it already
                // matches, so this saves only when a flag left true by an earlier check must be
                // cleared, which includes a null response.
                if (MainContext.Current.SetData.HasNewHDCVersion != HasUpdate)
                {
                    MainContext.Current.SetData.HasNewHDCVersion = HasUpdate;
                    ChangeSetSqlData();
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged. The finally block still shows the default text
                // unless a branch had already replaced it.
                SystemLogHelper.WriteErrorInfo("check hdc exception：" + ex.Message);
            }
            finally
            {
                IsLoading = false;
                UpdateInfo = updateInfo;
            }
        }


        /// <summary>
        /// 获取描述更新信息的字符串
        /// </summary>
        /// <param name="version">版本数据</param>
        /// <returns></returns>
        private string GetUpdateInfo(Recreation.EntitiesLibrary.Setting.VersionDataEntify version)
        {
            // Returns an empty string when there is no data; Initialize calls this only for code
            // 0.
            if (version == null || version.Data == null)
            {
                return string.Empty;
            }
            StringBuilder info = new StringBuilder();

            info.AppendLine(Application.Current.Resources["FindNewHDCVersion"].ToString()); info.AppendLine();

            // UpdateSizeStr is shown exactly as the service supplied it, unlike the numeric
            // UpdateSize that is kept in TotSize for the progress calculation.
            string updateInfo = Application.Current.Resources["Version"].ToString() + "：" + version.Data.UpdateVersion + Environment.NewLine
           + Application.Current.Resources["Size"].ToString() + "：" + version.Data.UpdateSizeStr;

            info.AppendLine(updateInfo); info.AppendLine();

            info.AppendLine(Application.Current.Resources["UpdateDetails"].ToString() + Environment.NewLine + version.Data.UpdateDetails);
            return info.ToString();
        }

        /// <summary>
        /// 重新从远程服务器获取最新版本
        /// </summary>
        private void CheckUpdate()
        {
            // Rechecks without resetting ProgressValue or IsFinished.
            Initialize();
        }


        /// <summary>
        /// 更新程序
        /// </summary>
        private void Update()
        {
            string title = (System.Windows.Application.Current.Resources["HomeStorage"]).ToString();
            WpfMessageBox wpfMessageBox = new WpfMessageBox((System.Windows.Application.Current.Resources["UpdateMessage"]).ToString(), title, WpfMessageBoxButtonType.OKAndCancel, null)
            {
                OKContent = (System.Windows.Application.Current.Resources["CloseAndUpdate"]).ToString(),
                OKContentForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF254FF7")),
                CancelContent = (System.Windows.Application.Current.Resources["Cancel"]).ToString(),
                CancelContentForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF254FF7")),
            };
            wpfMessageBox.ShowDialog();

            // Only a Cancel result stops here; any other result starts the download.
            if (wpfMessageBox.WpfMessageBoxResult == WpfMessageBoxResult.Cancel)
            {
                return;
            }
            IsFinished = false;//更新未完成只是开始更新，设置状态为未完成更新
            IsUpdating = true;//正在更新
            // RunWorkerAsync throws InvalidOperationException while a previous download is still
            // running.
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// 下载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            // Worker_DoWork sets Result both at the end of its try block and in its catch. On
            // success, the downloaded version becomes the stored HDCVersion and the new-version
            // flag is cleared before the settings are saved.
            if ((bool)args.Result)
            {
                IsFinished = true;//更新完成
                MainContext.Current.SetData.HDCVersion = LastEdition;
                MainContext.Current.SetData.HasNewHDCVersion = false;
                ChangeSetSqlData();
            }
        }

        private async void ChangeSetSqlData()
        {
            // Callers do not await this, so the save finishes after they return; the whole SetData
            // object is written.
            await settingService.UpdateSetDataAsync(MainContext.Current.SetData);
        }

        /// <summary>
        /// 更新进度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs args)
        {
            ProgressValue = args.ProgressPercentage;
            // UserState is supplied only by the catch in Worker_DoWork. It carries the percentage
            // reached and the error message, and that text replaces the update description.
            if (args.UserState != null)
            {
                UpdateInfo = args.UserState.ToString();//下载失败的原因
            }
        }

        /// <summary>
        /// 工作线程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void Worker_DoWork(object sender, DoWorkEventArgs args)
        {
            // UpdateUrl and UpdatePath are joined as plain strings, so the separator must already
            // be present in one of them. The file is saved under SystemHelper.CurrentPersonal
            // using the file name from the URL.
            string downloadPath = this.UpdateUrl + this.UpdatePath;
            string downFile = SystemHelper.CurrentPersonal + "\\" + System.IO.Path.GetFileName(downloadPath);
            int progress = 0;
            try
            {
                //用于刷新下载进度
                string tempPath = Path.GetDirectoryName(downFile) + "\\temp";
                Directory.CreateDirectory(tempPath);
                // A leftover temp file is deleted so that the Append mode below starts from an
                // empty file.
                string tempFile = tempPath + "\\" + System.IO.Path.GetFileName(downFile) + ".temp"; //临时文件
                if (File.Exists(tempFile))
                {
                    File.Delete(tempFile);    //存在则删除
                }
                using FileStream softFile = new FileStream(tempFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                WebRequest requestToDownLoad = WebRequest.Create(downloadPath);
                using HttpWebResponse downloadResponse = (HttpWebResponse)requestToDownLoad.GetResponse();
                using Stream responseStream = downloadResponse.GetResponseStream();
                byte[] buffer = new byte[BufferSize];
                int readCount = responseStream.Read(buffer, 0, buffer.Length);
                int lastProgress = 0;
                while (readCount > 0)
                {
                    softFile.Write(buffer, 0, readCount);
                    UpdateSize += readCount;
                    lastProgress = progress;
                    // UpdateSize accumulates across reads and is reset only by Initialize. With a
                    // TotSize of 2048, the first 1024-byte read gives 0.5 and so 50. A TotSize of
                    // 0 makes the ratio infinite, Convert.ToInt32 throws, and the catch reports
                    // failure.
                    progress = Convert.ToInt32(Math.Round((float)UpdateSize / TotSize * 100));
                    // Progress is reported only when the rounded percentage changes, so each value
                    // produces at most one ProgressChanged call in a row.
                    if (progress != lastProgress)
                    {
                        worker.ReportProgress(progress);
                    }
                    readCount = responseStream.Read(buffer, 0, buffer.Length);
                }
                // The temp file is closed explicitly before File.Move, because the open write
                // handle would block the move; the using declarations alone would dispose it only
                // when the method exits.
                softFile.Close();
                responseStream.Close();
                // File.Delete does nothing when the target is missing, so a first download moves
                // straight into place, and an existing file is replaced.
                File.Delete(downFile);
                File.Move(tempFile, downFile);
                args.Result = true;    //执行后Result返回值作为RunWorkerCompleted中RunWorkerCompletedEventArgs.Result的值
            }
            catch (Exception ex)
            {
                // Reports the last computed percentage with a "percent%,message" text that
                // Worker_ProgressChanged shows as UpdateInfo; a Result of false keeps the
                // completion handler from marking the update done.
                worker.ReportProgress(progress, progress + "%," + ex.Message);
                args.Result = false;    //执行后Result返回值作为RunWorkerCompleted中RunWorkerCompletedEventArgs.Result的值
            }
        }
    }
}
