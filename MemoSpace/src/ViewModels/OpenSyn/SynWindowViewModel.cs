/*
 * Runs a three-step wizard that turns on folder synchronization: choosing a local folder, picking
 * cloud folders and starting the sync process. The current step lives in ThisSteps and is mirrored
 * into MainContext.Current.SetData.ThisSyncSteps by ChangeThisStep. ChangeThisStep toggles the
 * three visibility flags and does the step's work. Step 2 loads the folder tree and starts server
 * connection attempts. Step 3 starts the sync process and collects the folders whose check state
 * changed into syncRoot. syncRoot is sent over a named pipe when an IPC InitSuccess notice
 * arrives. Closing either swaps to the main window on first run or just closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CustomControlLibrary.Control;
using Recreation.CustomControlLibrary.Converter;
using Recreation.EntitiesLibrary.Setting;
using Recreation.IService;
using MemoSpace.Events;
using MemoSpace.Helpers;
using MemoSpace.Model;
using MemoSpace.Views;
using MemoSpace.Views.OpenSyn;
using MemoSpace.Views.Setting;
using Application = System.Windows.Application;

namespace MemoSpace.ViewModels.OpenSyn
{
    public class SynWindowViewModel : ViewModelBase
    {
        private Prism.Ioc.IContainerExtension container;
        private Prism.Regions.IRegionManager regionManager;
        private ISettingService SettingServiceInstance;
        private PicConverter picConverter = new PicConverter();

        private IFileService fileService;
        private SynFolderHelper synFolderHelper;
        private string synimage;
        private bool step1show;
        private bool step2show;
        private bool step3show;
        private bool isAllChecked;
        /// <summary>
        /// The default is on, and OpenSyn sets it back to true each time step 3 starts the sync
        /// process.
        /// </summary>
        private bool syncIsAutoBoot = true;
        private ObservableCollection<SynFolder> myFolders;
        /// <summary>
        /// This collects the paths whose checked state changed from its baseline; the constructor
        /// gives it an empty list, so paths is never null when ChangeFolder reads it.
        /// </summary>
        private SyncRoot syncRoot = new SyncRoot();
        private const int secondStep = 2;
        private const int thirdStep = 3;
        /// <summary>
        /// This is the wizard step, 1 to 3 in normal use; ReturnBack can take it lower.
        /// </summary>
        private int ThisSteps = 1;
        private string folderpath;
        /// <summary>
        /// This is how long each image stays shown while the banner flashes, and how long the
        /// calling thread sleeps per image.
        /// </summary>
        private const int millisecondsTimeOut = 1500;
        private SingleThreadHelper SgThread = new SingleThreadHelper();
        private bool IsTruns = false;
        /// <summary>
        /// Set once in the constructor: true only when settings exist and SyncIsInit is false, and
        /// SetLater uses it to pick between switching to the main window and closing the dialog.
        /// </summary>
        private bool IsFristIn = false;
        private IEventAggregator eventAggregator;
        /// <summary>
        /// EnterSyn makes at most this many attempts, and each attempt first sleeps 3000 ms, so the
        /// retries take up to about 15 seconds.
        /// </summary>
        private int InitSyncDiskErrorCount = 5;
        private bool InitSyncDiskIsOK = false;
        /// <summary>
        /// This is a limit in UTF-8 bytes, not characters: CJK characters take 3 bytes each, so a
        /// path of 81 such characters (243 bytes) is rejected.
        /// </summary>
        private const int LimitationsCount = 240;
        private string openSynPath = string.Empty;
        #region 属性
        public string SynImage
        {
            get { return synimage; }
            set { this.SetProperty(ref synimage, value); }
        }

        public bool Step1Show
        {
            get { return step1show; }
            set { this.SetProperty(ref step1show, value); }
        }

        public bool Step2Show
        {
            get { return step2show; }
            set { this.SetProperty(ref step2show, value); }
        }

        public bool Step3Show
        {
            get { return step3show; }
            set { this.SetProperty(ref step3show, value); }
        }
        public bool IsAllChecked
        {
            get { return isAllChecked; }
            set { isAllChecked = value; this.RaisePropertyChanged(); }
        }

        public bool SyncIsAutoBoot
        {
            get { return syncIsAutoBoot; }
            set { syncIsAutoBoot = value; this.RaisePropertyChanged(); }
        }
        public ObservableCollection<SynFolder> MyFolders
        {
            get { return myFolders; }
            set { myFolders = value; this.RaisePropertyChanged(); }
        }
        public string FolderPath
        {
            get { return folderpath; }
            set { this.SetProperty(ref folderpath, value); }
        }
        #endregion
        #region 命令
        /// <summary>
        /// 立即开启Cmd
        /// </summary>
        public DelegateCommand OpenNowCmd { get; set; }
        /// <summary>
        /// 下一步Cmd
        /// </summary>
        public DelegateCommand NextStepCmd { get; private set; }
        /// <summary>
        /// 更改文件夹
        /// </summary>
        public DelegateCommand BtnChangeFolderCmd { get; private set; }
        /// <summary>
        /// 稍后设置Cmd
        /// </summary>
        public DelegateCommand<object> SetLaterCmd { get; private set; }
        /// <summary>
        /// 关闭Cmd
        /// </summary>
        public DelegateCommand<object> CloseSynCmd { get; set; }
        /// <summary>
        /// 返回上1步
        /// </summary>
        public DelegateCommand ReturnBackCmd { get; set; }
        /// <summary>
        /// IsAutoStartCmd
        /// </summary>
        public DelegateCommand<object> IsAutoStartCmd { get; set; }
        /// <summary>
        /// 进入云硬盘
        /// </summary>
        public DelegateCommand<object> EnterSynCmd { get; set; }
        /// <summary>
        /// toggle
        /// </summary>
        public DelegateCommand<SynFolder> ToggleClickCmd { get; set; }
        /// <summary>
        /// 全选
        /// </summary>
        public DelegateCommand<object> AllChoseCmd { get; set; }
        #endregion
        /// <summary>
        /// The constructor shows step 1 through ChangeThisStep, which records the step only when
        /// settings are loaded; the first-run flag is decided afterwards from SyncIsInit.
        /// </summary>
        public SynWindowViewModel(Prism.Ioc.IContainerExtension _container, ISettingService _settingService, Prism.Regions.IRegionManager _regionManager, IFileService _ifileService, IEventAggregator _eventAggregator)
        {
            this.eventAggregator = _eventAggregator;
            fileService = _ifileService;
            synFolderHelper = new SynFolderHelper(_ifileService);
            container = _container;
            regionManager = _regionManager;
            SettingServiceInstance = _settingService;
            FolderPath = CommonFunHelper.Current.CreateDefaultSynPath();
            SynImage =picConverter.ConvertBack("image_banner_001").ToString();
            BtnChangeFolderCmd = new DelegateCommand(UpdateSyncPath);
            OpenNowCmd = new DelegateCommand(OpenNow);
            NextStepCmd = new DelegateCommand(NextStep);
            ReturnBackCmd = new DelegateCommand(ReturnBack);
            SetLaterCmd = new DelegateCommand<object>(SetLater);
            CloseSynCmd = new DelegateCommand<object>(CloseSyn);
            EnterSynCmd = new DelegateCommand<object>(EnterSyn);
            ToggleClickCmd = new DelegateCommand<SynFolder>(ToggleClick);
            AllChoseCmd = new DelegateCommand<object>(AllChose);
            syncRoot.paths = new List<PathsItem>();

            eventAggregator.GetEvent<IPCNoticeEvent>().Subscribe(ChangeFolder);
            ChangeThisStep(ThisSteps);
            if (MainContext.Current.SetData != null && !MainContext.Current.SetData.SyncIsInit)
            {
                IsFristIn = true;

            }
            else
            {
                IsFristIn = false;
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="obj"></param>
        private void CloseSyn(object obj)
        {

            if (ThisSteps == thirdStep)
            { 
                SetSyncIsAutoBoot();
            }
            SetLater(obj);
        }

        /// <summary>
        /// 切换云盘 盘符
        /// </summary>
        /// <param name="data"></param>
        private void ChangeFolder(IPCData data)
        {
            if (data != null && data.Command == CommandStaus.InitSuccess)
            {
                if (syncRoot != null && syncRoot.paths.Count > 0)
                {
                    var data2json = JsonConvert.SerializeObject(syncRoot);
                    IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", (uint)PipeRole.UI, 4, data2json);
                }
            }
        }
        /// <summary>
        /// 设置开机启动
        /// </summary>
        private void SetSyncIsAutoBoot()
        {
            if (SyncIsAutoBoot != MainContext.Current.SetData.SyncIsAutoBoot)
            {
                var programname = System.Windows.Forms.Application.ExecutablePath;
                if (SystemHelper.AutoRunRegistryKey("MemoSpace", programname, SyncIsAutoBoot))
                {
                    MainContext.Current.SetData.SyncIsAutoBoot = SyncIsAutoBoot;
                    SettingServiceInstance.UpdateSetDataAsync(MainContext.Current.SetData);
                }
            }
            var syncstartup = Recreation.CommonLibrary.CommonContext.CommonPathItem.SyncRootPath + @"\MemoSpaceSync.exe " + StringHelper.ToStringHex(MainContext.Current.SetData.SyncPath);
            SystemHelper.AutoRunRegistryKey("MemoSpaceSync", syncstartup, SyncIsAutoBoot);
        }
        /// <summary>
        /// 稍后设置，直接关闭弹框
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private void SetLater(object obj)
        {
            if (this.IsFristIn)
            {
                
                MainContext.Current.SetData.SyncIsInit = MainContext.Current.SetData.ThisSyncSteps == thirdStep;
                SettingServiceInstance.UpdateSetDataAsync(MainContext.Current.SetData);
                Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                Application.Current.MainWindow.Close();
                MainWindow mainWindow = container.Resolve<MainWindow>();
                RegionManager.SetRegionManager(mainWindow, regionManager);
                mainWindow.Show();
                Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            }
            else
            {
                if (obj != null)
                {
                    var view = (obj as SynWindow);
                    view.Close();
                }
            }

        }
        /// <summary>
        /// 重启桌面将重启exploer.exe，以便桌面图标显示未同步.
        /// 只是针对,云盘相关操作
        /// 如果exploer没了,其它都没有用
        /// </summary>
        private void IsRestartDesktop()
        {
            string myinifilepath = Path.Combine(CommonContext.CommonPathItem.DBAppSettingPath, "memosystem.ini");
            var retval = WindowsAPIHelper.ReadIniString("isexplorer", "isexplorer", myinifilepath);
            if (string.IsNullOrEmpty(retval) || retval.Equals("0"))
            {
                SystemHelper.CmdExplorerkill(true);
                Thread.Sleep(10);
                SystemHelper.CmdExplorerkill(false);
                WindowsAPIHelper.WriteIniString("isexplorer", "isexplorer", 1, myinifilepath);
            }
        }

        /// <summary>
        /// 开启错误，开启图片闪烁提示
        /// </summary>
        private void StartTrunsImg()
        {
            SgThread.Start(() =>
            {
                while (IsTruns)
                {
                    ChangeImage(picConverter.ConvertBack("ic_tab_time_nor").ToString());
                    ChangeImage(picConverter.ConvertBack("ic_tab_time_on").ToString());
                    ChangeImage(picConverter.ConvertBack("image_banner_001").ToString());
                }
            });
        }
        /// <summary>
        /// The image is assigned through SgThread, and then the calling thread blocks for 1500 ms,
        /// which is what paces the flashing loop.
        /// </summary>
        private void ChangeImage(string img)
        {
            SgThread.Start(() =>
            {
                SynImage = img;
            });
            Thread.Sleep(millisecondsTimeOut);
        }

        /// <summary>
        /// 确认路径是否可用
        /// </summary>
        /// <returns></returns>
        private bool CheckSyncInitPath()
        {
            if (CheckPathAvailable(FolderPath) == false)
            {
                return false;
            }

            if (!Directory.Exists(FolderPath))
            {
                Directory.CreateDirectory(FolderPath);
                return true;
            }
            else
            {
                if (Directory.Exists(FolderPath) && Directory.GetFiles(FolderPath).Count() <= 0 && Directory.GetDirectories(FolderPath).Count() <= 0)
                {
                    return true;
                }
                else
                {
                    var syncerrfolder = new UCRenameSyncDiskPath(FolderPath, OptionType.Rename);
                    syncerrfolder.ShowDialog();
                    if (!syncerrfolder.RenameResult)
                    {
                        UpdateSyncPath();
                        return false;
                    }
                    return true;
                }
            }
        }

        /// <summary>
        /// 更改文件夹
        /// </summary>
        public void UpdateSyncPath()
        {
            FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            folderDialog.RootFolder = Environment.SpecialFolder.MyComputer;
            if (folderDialog.ShowDialog() == DialogResult.OK)
            {
                var folder = Application.Current.Resources["HomeStorage"].ToString();
                openSynPath = Path.Combine(folderDialog.SelectedPath, folder);
                if (Directory.Exists(openSynPath))
                {
                    var syncerrfolder = new UCRenameSyncDiskPath(openSynPath, OptionType.Rename);
                    syncerrfolder.ShowDialog();
                    if (!syncerrfolder.RenameResult)
                    {
                        UpdateSyncPath();
                        return;
                    }
                }
                if (CheckPathAvailable(openSynPath))
                {
                    Directory.CreateDirectory(openSynPath);
                    FolderPath = openSynPath;
                }
            }
        }
        /// <summary>
        /// 新创建的路径是否可用
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool CheckPathAvailable(string path)
        {
            var tempStr = path.Replace("\\", "").Replace(" ","").Replace(":", "").Replace("(", "").Replace("（", "").Replace(")", "").Replace("）","").Replace("_","").ToArray();
            foreach (var item in tempStr)
            {
                if (Regex.IsMatch(item.ToString(), @"[^_0-9a-zA-Z\u4e00-\u9fa5]"))
                {
                    MessageShowDialog(Application.Current.Resources["Exception_Path"]?.ToString());
                    return false;
                }
            }

            if (UTF8Encoding.UTF8.GetByteCount(path) > LimitationsCount)
            {
                MessageShowDialog(Application.Current.Resources["DirectoryPathIsTooLong"].ToString());
                return false;
            }

            return true;
        }
        /// <summary>
        /// 弹出使用MessageShowDialog
        /// </summary>
        /// <param name="message"></param>
        private WpfMessageBox MessageShowDialog(string message)
        {
            var messageBox = new WpfMessageBox(message, Application.Current.Resources["LoadingTip"]?.ToString(), WpfMessageBoxButtonType.OK)
            {
                OKContentForeground = new SolidColorBrush(Colors.Blue),
            };
            messageBox.ShowDialog();
            return messageBox;
        }

        private void OkTips(string tips)
        {
            WpfMessageBox messageBox = new WpfMessageBox(tips)
            {
                OKContentForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF254FF7")),
            };
            messageBox.ShowDialog();
        }
        /// <summary>
        /// 立即开启
        /// </summary>
        private void OpenNow()
        {
            var isOK = CheckSyncInitPath();
            if (!isOK)
            {
                WpfMessageBox messageBox = new WpfMessageBox(Application.Current.Resources["ResetPath"]?.ToString());
                messageBox.ShowDialog();
                return;
            }
            CommonFunHelper.RemoveCacheData(true);

            IsRestartDesktop();
            ThisSteps = thirdStep;
            ChangeThisStep(ThisSteps);


            //更改标题栏标记
            eventAggregator.GetEvent<SynUsingEvent>().Publish(true);
        }

        /// <summary>
        /// 下一步
        /// </summary>
        private async void NextStep()
        {
            ThisSteps = thirdStep;
            if (MainContext.Current.SetData != null)
            {
                MainContext.Current.SetData.SyncIsInit = true;
                MainContext.Current.SetData.IsOpenSync = true;
                MainContext.Current.SetData.SyncPath = FolderPath;
                await SettingServiceInstance.UpdateSetDataAsync(MainContext.Current.SetData);
                SystemHelper.StartMemoSpaceSyn(Recreation.CommonLibrary.CommonContext.CommonPathItem.MemoSpaceSyncExePath, MainContext.Current.SetData.SyncPath);
            }
            ChangeThisStep(ThisSteps);
        }
        /// <summary>
        /// 返回上1步
        /// </summary>
        private void ReturnBack()
        {
            ThisSteps = ThisSteps - 1;
            ChangeThisStep(ThisSteps);
        }
        /// <summary>
        /// 改变中当前步骤的实际效果
        /// </summary>
        /// <param name="ThisSteps"></param>
        private void ChangeThisStep(int ThisSteps)
        {
            if (MainContext.Current.SetData == null)
            {
                return;
            }
            MainContext.Current.SetData.ThisSyncSteps = ThisSteps;
            switch (ThisSteps)
            {
                case 1:
                    Step1Show = true;
                    Step2Show = false;
                    Step3Show = false;
                    break;
                case secondStep:
                    Step1Show = false;
                    Step2Show = true;
                    Step3Show = false;
                    GetMyFolderData();
                    break;
                case thirdStep:
                    Step1Show = false;
                    Step2Show = false;
                    Step3Show = true;
                    OpenSyn();
                    break;
            }
        }

        /// <summary>
        /// 获取我的文件
        /// </summary>
        /// <returns></returns>
        private async void GetMyFolderData()
        {
            MyFolders = await synFolderHelper.GetFileData();

            IsAllChecked = true;
            InitConnectHDC();
        }
        /// <summary>
        /// 初始化文件
        /// </summary>
        /// <param name="synFolder"></param>
        private void InitFolderData(SynFolder synFolder)
        {
            foreach (SynFolder item in synFolder.Childrens)
            {
                item.TureChecked = true;
                item.IsChecked = true;

                if (item.Childrens.Count > 0)
                {
                    InitFolderData(item);
                }
            }
        }
        /// <summary>
        /// 控件使用内容样式出发
        /// </summary>
        /// <param name="synFolder"></param>
        public void ToggleClick(SynFolder synFolder)
        {
            if (!synFolder.IsExpanded)
            {
                return;
            }
            if (synFolder.Childrens != null && synFolder.Childrens.Count > 0)
            {
                foreach (SynFolder item in synFolder.Childrens)
                {
                    item.IsExpanded = false;
                    if (!item.IsInit)
                    {
                        item.IsChecked = true;
                        item.TureChecked = true;
                    }
                    item.IsInit = true;
                    synFolderHelper.GetCurDirData(item, true);
                }
            }
        }
        /// <summary>
        /// Any running MemoSpaceSync process is killed and the cache cleared before a fresh start.
        /// syncRoot is filled only if the start succeeds, and only from a loaded MyFolders; if step
        /// 2 never ran, nothing is collected and ChangeFolder sends nothing.
        /// </summary>
        private void OpenSyn()
        {
            var processes = Process.GetProcessesByName("MemoSpaceSync");
            if (processes.Count()>0)
            {
                SystemLogHelper.WriteLogInfo("open syn: count > 0 ,kill sync");
                SystemHelper.KillPro("MemoSpaceSync", "syn window view():open syn");
                CommonFunHelper.RemoveCacheData(true);
            }
            SetDataEntify temp = MainContext.Current.SetData;
            temp.SyncPath = FolderPath;
            SyncIsAutoBoot = true;
            if (SystemHelper.StartMemoSpaceSyn(Recreation.CommonLibrary.CommonContext.CommonPathItem.MemoSpaceSyncExePath,temp.SyncPath))
            { 
                temp.IsOpenSync = true;
                MainContext.Current.SetData = temp;
                SettingServiceInstance.UpdateSetDataAsync(temp);
                if (MyFolders!=null)
                {
                    foreach (SynFolder item in MyFolders)
                    {
                        GetSyncRoot(item);
                    }
                }
            }
        }

        /// <summary>
        /// 获取服务器HDC
        /// </summary>
        private void InitConnectHDC()
        {
            //初始化3次缓存服务器HDC配置
            Task.Factory.StartNew(async () =>
            {
                string[] version = App.VersionNumber.Split('.');
                if (version.Length == 0)
                {
                    return;
                }
                var response = await fileService.PostConnectHdcAsync(version[0]);
                if (!string.IsNullOrEmpty(response?.Sessionid))
                {
                    return;
                }
                for (int i = 0; i < 3; i++)
                {
                    var retryResponse = await fileService.PostConnectHdcAsync(version[0]);
                    if (!string.IsNullOrEmpty(retryResponse?.Sessionid))
                    {
                        return;
                    }
                }
            });
        }
        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="check"></param>
        public void AllChose(object check)
        {
            bool choseIschecked = Convert.ToBoolean(check);
            foreach (SynFolder item in MyFolders)
            {
                if (item.IsChecked != choseIschecked)
                {
                    item.IsChecked = choseIschecked;
                }
            }
        }
        /// <summary>
        /// A folder is recorded when IsChecked differs from its baseline TureChecked, and its
        /// subtree is then skipped. The "/file/" root records its children instead of itself. An
        /// unchanged folder is searched recursively.
        /// </summary>
        private void GetSyncRoot(SynFolder synFolder)
        {
            if (synFolder.IsChecked != synFolder.TureChecked)
            {
                if (synFolder.CurDir == "/file/")
                {
                    //添加到syncroot
                    foreach (SynFolder item in synFolder.Childrens)
                    {
                        AddSyncRootData(item);
                    }
                    return;
                }
                AddSyncRootData(synFolder);
                return;
            }
            if (synFolder.Childrens != null && synFolder.Childrens.Count > 0)
            {
                foreach (SynFolder item in synFolder.Childrens)
                {
                    GetSyncRoot(item);
                }
            }
        }

        /// <summary>
        /// Every "/file/" becomes "/", so "/file/Photos/" is stored as "/Photos/"; visible is 1
        /// when checked and 0 when not.
        /// </summary>
        private void AddSyncRootData(SynFolder synFolder)
        {
            PathsItem path = new PathsItem { path = synFolder.CurDir.Replace("/file/","/"), visible = Convert.ToInt32(synFolder.IsChecked) };
            syncRoot.paths.Add(path);
        }

        /// <summary>
        /// 进入云硬盘
        /// </summary>
        /// <param name="obj"></param>
        private void EnterSyn(object obj)
        {
            if (!Directory.Exists(FolderPath))
            {
                Directory.CreateDirectory(FolderPath);
            }
            Task.Factory.StartNew(()=> {
                SetSyncIsAutoBoot();
                //初始化云盘状态接口 开启
                for (int i = 0; i < InitSyncDiskErrorCount; i++)
                {
                    if (InitSyncDiskIsOK)
                    {
                        return;
                    }
                    SetAgingSwitch();
                }
            });
            SetLater(obj);
        }

        /// <summary>
        /// Each call waits 3 seconds, then sends command 12 with "1" over the sync pipe. A reply
        /// whose "code" is "0" sets InitSyncDiskIsOK and saves SyncIsAutoDiskSpace as true. An
        /// empty reply or a parse error is logged, and the flag keeps its value.
        /// </summary>
        private void SetAgingSwitch()
        {
            Thread.Sleep(3000);
            string data = Recreation.CommonLibrary.Infrastructure.IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", (uint)PipeRole.UI, 12, "1");
            if (string.IsNullOrEmpty(data))
            {
                SystemLogHelper.WriteLogInfo("set aging switch: return data is null");
                return;
            }
            try
            {
                var reply = JObject.Parse(data);
                if (reply != null)
                {
                    if ("0".Equals(reply.SelectToken("code")?.Value<string>()))
                    {
                        InitSyncDiskIsOK = true;
                        MainContext.Current.SetData.SyncIsAutoDiskSpace = true;
                        SettingServiceInstance.UpdateSetDataAsync(MainContext.Current.SetData);
                        SystemLogHelper.WriteLogInfo("set aging switch result:open sync auto disk space");
                    }
                    else
                    {
                        InitSyncDiskIsOK = false;
                    }
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteLogInfo("set aging switch failed: "+ex.Message);
            }
        }
    }
}
