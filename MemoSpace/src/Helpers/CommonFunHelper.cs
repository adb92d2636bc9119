/*
 * Keeps app-wide helper operations for a WPF client that works alongside a separate sync process.
 * It maps the signed-in account's HDC device list and connection data into the shared
 * CommonContext and MainContext singletons. It builds a JSON configuration from that shared data
 * and sends it over a named pipe, retrying on failure. It also starts and stops the client and the
 * sync process, runs batch files and regsvr32 to register shell components, deletes per-account
 * cache folders and finds running instances. A second static class finds WPF controls by private
 * field name through reflection and maps a hit-test point to a list item. SetHDCConnectInfo must
 * fill the connection data before SetModelToJson reads it.
 */
using MemoSpace.Events;
using MemoSpace.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CommonLibrary.SDK;
using Recreation.CustomControlLibrary.Helper;
using Recreation.EntitiesLibrary.Setting;
using Recreation.IService;
using Recreation.Service;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MemoSpace.Helpers
{
    /// <summary>
    /// Mixes instance members, reached through the Current singleton, with static members that can
    /// be called without it.
    /// </summary>
    public class CommonFunHelper
    {
        #region 属性定义

        /// <summary>
        /// CloseSync writes its flag on this instance, so code that reads the flags or subscribes
        /// to ConfigChanged must use Current rather than a new CommonFunHelper.
        /// </summary>
        public static CommonFunHelper Current { get; } = new CommonFunHelper();

        private static IThisSettingService _ThisSettingService = null;

        /// <summary>
        /// The service is created on the first read and reused afterwards; GetThisSettingDBKey
        /// reads per-account settings through it.
        /// </summary>
        public static IThisSettingService ThisSettingServiceInstance
        {
            get
            {
                return _ThisSettingService ?? (_ThisSettingService = new ThisSettingService());
            }
        }
        /// <summary>
        /// True when the application property "RunType" equals "/S", ignoring case and surrounding
        /// whitespace, so " /s " gives true. The property must be set before any read, because
        /// ToString is called on the looked-up value. HideWindows, ShowWindows and SetAPPRunTyp act
        /// only when this is true.
        /// </summary>
        public static bool AppRunType
        {
            get
            {
                string s = App.Current.Properties["RunType"].ToString();
                return string.Equals(s.TrimStart().TrimEnd(), "/S", StringComparison.OrdinalIgnoreCase);
            }
        }
        #endregion

        #region Event

        /// <summary>
        /// Config change event
        /// </summary>
        public event EventHandler ConfigChanged;

        #endregion

        #region 常量

        private const string InitErroCode = "90001";
        /// <summary>
        /// The number of attempts IPCClientSend makes. With the 100 ms pause after each failure,
        /// five failed attempts take at least half a second.
        /// </summary>
        private const int InitTryNum = 5;

        /// <summary>
        /// The UTF-8 byte limit for the folder path that OpenSyncDiskDirectory opens. The same
        /// number is shown in the warning text.
        /// </summary>
        private const int LimitationsCount = 200;
        #endregion

        #region 事件

        /// <summary>
        /// 注销中，帐号面板下的准备退出客户端，触发关闭同步盘service的命令时置为false,防止未能收到ipc回调事件不会关闭客户端，回调完成设置为false
        /// </summary>
        public bool IsLogoutCloseSyncEvent = false;

        public bool IsSyncPathUpdataSyncEvent = false;

        public bool IsExitAppEvent = false;
        /// <summary>
        /// 系统退出，异常退出的客户端运行设置，判断是否是退出客户端和退出同步盘service
        /// </summary>
        public bool IsSettingCloseSyncDiskEvent = false;

        public bool IsDiskRestoreEvent = false;

        public bool IsDiskFormatEvent = false;

        #endregion

        /// <summary>
        /// 获取HDC列表
        /// </summary>
        public List<HdcDeviceInfo> GetHdcs(out RequestCode requestCode)
        {
            // Copies each SDK record into an HdcDeviceInfo and sorts by DeviceStatus descending,
            // so higher status values come first. requestCode carries the SDK result out to the
            // caller.
            List<HdcDeviceInfo> lstDevice = HilinkSDK.Instance.GetLoginAccountHdcsWithCallback(out requestCode).Select(info => new HdcDeviceInfo
            {
                ProductType = info.ProductType,
                Productid = info.Productid,
                ProductName = info.ProductName,
                DeviceSN = info.DeviceSN,
                Deviceid = info.Deviceid,
                Deviceid_SHA = info.Deviceid_SHA,
                DeviceName = info.DeviceName,
                DeviceStatus = info.DeviceStatus,
                Role = info.Role,
                MemberGroupStatus = info.MemberGroupStatus,
                HomeType=info.HomeType
            }).OrderByDescending(item => item.DeviceStatus).ToList();   
           // The converted list is also stored on MainContext, so other views see the same devices
           // that this method returns.
           MainContext.Current.HDCConnectInfos = DataSourceHelper.ConvertCollection(lstDevice);

            return lstDevice;
        }


        public void SetHDCConnectInfo(PushHdcConnectInfo model, string devid, string deviceSN, string role)
        {
            PushHdcConnectInfoEncrypted info = model.Encrypted;
            // When the push carries no Encrypted part, the method returns with no change and no
            // event, so the previous connection data stays in place.
            if (info == null)
            {
                return;
            }

            // Replaces the whole shared connection record. devid and deviceSN come from the
            // caller, not from the push, and CertInfo is always empty. A null role maps to the
            // default RoleType value.
            CommonContext.Current.HDCConnectInfo = new HDCConnectInfoModel
            {
                HDCDevId = devid,
                DeviceSN=deviceSN,
                Token = info.Token,
                User = info.User,
                DevId = info.DevId,
                CertInfo = string.Empty,
                DataHttpUrl = info.DataHttpUrl,
                DataHttpsUrl = info.DataHttpsUrl,
                DataSession = info.DataSession,
                DataToken = info.DataToken,
                HttpUrl = info.HttpUrl,
                HttpsUrl = info.HttpsUrl,
                Session = info.Session,
                Status = info.Status,
                TunlId = info.TunlId,
                CertChallenge = info.CertChallenge,
                CertIssuer = info.CertIssuer,
                SafeMode = info.SafeMode,
                Role = (role != null ? role.ToEnum<RoleType>() : default(RoleType)),
            };
            // Raised through the delegate's asynchronous BeginInvoke, so handlers run off the
            // calling thread and this method does not wait for them.
            ConfigChanged?.BeginInvoke(this, new EventArgs(), null, null);
        }  
        /// <summary>
        /// 隐藏窗口
        /// </summary>
        public void HideWindows()
        {
            // Unlike ShowWindows, this does not go through the Dispatcher, so it must run on the
            // UI thread. SetAPPRunTyp calls it inside its own Dispatcher call.
            if (Application.Current.MainWindow != null && AppRunType)
            {
                Application.Current.MainWindow.Hide();
            }
        }
        /// <summary>
        /// 显示隐藏窗口
        /// </summary>
        public void ShowWindows()
        {
            // Marshals to the UI thread with the synchronous Invoke, so a caller on a worker
            // thread blocks until the window is shown.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (Application.Current.MainWindow != null && AppRunType)
                {
                    Application.Current.MainWindow.Show();
                }
            });
        }
        /// <summary>
        /// 判断是否是隐藏模式启动
        /// </summary>
        public void SetAPPRunTyp()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (AppRunType)
                {
                    SystemLogHelper.WriteLogInfo("loaded window:runtype silence");
                    HideWindows();
                }
            });
        }

        /// <summary>
        /// IPC通讯发送配置消息
        /// </summary>
        public void IPCClientSend()
        {
            // Runs on a background task, so the caller returns at once. Up to five sends are tried
            // and the loop stops at the first success. A log line and a 100 ms sleep follow each
            // failure. Final failure is not reported back to the caller.
            Task.Factory.StartNew(() =>
            {
                for (int i = 0; i < InitTryNum; i++)
                {
                    if (SendConfigToSyncDisk())
                    {
                        break;
                    }
                    SystemLogHelper.WriteLogInfo("send config to sync disk，retry count：" + (i + 1));
                    Thread.Sleep(100);

                }

            });


        }

        private bool SendConfigToSyncDisk()
        {
            try
            {
                // A fresh configuration is built on every attempt, which also refreshes
                // CommonContext.Current.SyncKey. It is sent as a SetConfig action on the sync
                // pipe.
                string reply = IPCHelper.IPCClientSend(@"\\.\pipe\MemoSpaceSyncPipe", (uint)Constant.ActionType.SetConfig, (uint)Constant.ModuleName.Act, SetModelToJson(MainContext.Current.SetData.SyncPath));
                if (!string.IsNullOrEmpty(reply))
                {
                    // Success requires a reply that parses as JSON with a Code token whose text is
                    // "0". An empty reply, any other code or a parse exception gives false.
                    JToken jo = JToken.Parse(reply);
                    if ("0".Equals(jo.SelectToken("Code")?.ToString()))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo("send config to sync disk exception", e);
            }
            return false;
        }

        /// <summary>
        /// 创建默认同步路径
        /// </summary>
        /// <returns></returns>
        public string CreateDefaultSynPath()
        {
            // Joins whatever SystemHelper.GetMaxDiskSpace returns with the localized HomeStorage
            // folder name, using a backslash. No folder is created here.
            return SystemHelper.GetMaxDiskSpace() + "\\" + Application.Current.Resources["HomeStorage"].ToString();
        }

        #region 数据配置

        /// <summary>
        /// 获取当前的访问key，同账号+硬盘sn
        /// </summary>
        public string GetThisSettingDBKey()
        {
            // The lookup uses the account and the connected device's serial number, so UserInfo
            // and HDCConnectInfo must both be set first.
            ThisSettingServiceEntify entify = ThisSettingServiceInstance.GetInfo(CommonContext.Current.UserInfo.Account, CommonContext.Current.HDCConnectInfo.DeviceSN);
            // The stored key is reused only when both DeviceSN and SyncDoor are non-empty.
            // Otherwise a new key comes from DPAPIHelper.RandomNumberKey, and this method does not
            // store it.
            if (entify != null && !string.IsNullOrEmpty(entify.DeviceSN) && !string.IsNullOrEmpty(entify.SyncDoor))
            {
                SystemLogHelper.WriteLogInfo("get this setting db key:this db key exist");
                return entify.SyncDoor;
            }
            SystemLogHelper.WriteLogInfo("get this setting db key:this db not key, auto create");
            return DPAPIHelper.RandomNumberKey();
        }

        /// <summary>
        /// 发送配置文件到同步盘
        /// </summary>
        public string SetModelToJson(string syncFilePath)
        {
            // The per-account database folder sits under DBSyncServicePath. It and the log folder
            // are created when absent, so the configuration names directories that exist.
            string syncDbBasePath = Path.Combine(CommonContext.CommonPathItem.DBSyncServicePath, CommonContext.Current.UserInfo.Account);
            if (!Directory.Exists(CommonContext.CommonPathItem.LogSyncServicePath))
            {
                Directory.CreateDirectory(CommonContext.CommonPathItem.LogSyncServicePath);
            }
            if (!Directory.Exists(syncDbBasePath))
            {
                Directory.CreateDirectory(syncDbBasePath);
            }
            // Every call overwrites the shared SyncKey with the result of GetThisSettingDBKey.
            CommonContext.Current.SyncKey = GetThisSettingDBKey();
            // The three directory paths and the CA path pass through ToStringHex before
            // serializing. URLs, tokens and session values go in as returned. LastSyncTime and
            // Type are fixed at 0.
            SyncNetInfo info = new SyncNetInfo
            {
                SyncDiskConfig = new SyncDiskConfig
                {
                    UserBaseDir = syncDbBasePath.ToStringHex(),
                    UserDataDir = syncFilePath.ToStringHex(),
                    UserLogDir = CommonContext.CommonPathItem.LogSyncServicePath.ToStringHex(),
                    Key =CommonContext.Current.SyncKey ,                         
                    ClientInfo = new ClientInfo
                    {
                        Name = Environment.UserName,
                        Mac = SystemHelper.GetFirstMacAddress(),
                        Ip = SystemHelper.GetInternalIP().ToString(),
                        Disksn = SystemHelper.GetDiskSN(),
                        LastSyncTime = 0
                    }
                },
                NetConnection = new NetConnection
                {
                    CertInfo = string.Empty,
                    DataHttpUrl = HttpHelper.GetDataHttpAddress(),
                    DataHttpsUrl = HttpHelper.GetDataHttpsAddress(),
                    DataSession = CommonContext.Current.HDCConnectInfo.DataSession,
                    DataToken = CommonContext.Current.HDCConnectInfo.DataToken,
                    HttpUrl = HttpHelper.GetHttpAddress(),
                    HttpsUrl = HttpHelper.GetHttpsAddress(),
                    Session = CommonContext.Current.HDCConnectInfo.Session,
                    Token = CommonContext.Current.HDCConnectInfo.Token,
                    User = CommonContext.Current.HDCConnectInfo.User,
                    Status = CommonContext.Current.HDCConnectInfo.Status,
                    Type = 0,
                    CertChallenge = CommonContext.Current.HDCConnectInfo.CertChallenge,
                    CertIssuer = CommonContext.Current.HDCConnectInfo.CertIssuer,
                    SafeMode = CommonContext.Current.HDCConnectInfo.SafeMode,
                    CaPath = (CommonContext.CommonPathItem.AppRootPath + @"config\ca.pem").ToStringHex()

                }
            };
            return $"{StringHelper.ToJSON(info).Replace('"', '\"')}";
        }



        #endregion

        #region 功能操作方法

        /// <summary>
        /// 结束MemoSpaceClient客户端
        /// </summary>
        /// <param name="onlyProcess"></param>
        public static void StopApp(bool onlyProcess)
        {
            // The database pool is released first in both branches. With onlyProcess, the process
            // is ended through SystemHelper.KillPro with an empty name. Otherwise a ClientExit
            // tuple is published, and subscribers of ExitAppClientEvent carry out the shutdown.
            DBPool.Release();
            if (onlyProcess)
            {
                SystemHelper.KillPro(string.Empty, "load window:on close app event");
            }
            else
            {
                Tuple<uint, uint, bool> parms = Tuple.Create<uint, uint, bool>((uint)Constant.ActionType.ClientExit, 0, true);
                MainContext.Current.EventAggregator.GetEvent<ExitAppClientEvent>().Publish(parms);
            }
        }
        /// <summary>
        /// 删除本地文件；文件夹同步盘，下载目录，日志文件，隐私柜；
        /// </summary>
        public static bool RemoveCacheData(bool isServiceFile=false)
        {
            bool isRmCahce = false;
            List<string> files = new List<string>();
            try
            {
                string syncBasePath = Path.Combine(CommonContext.CommonPathItem.DBSyncServicePath, CommonContext.Current.UserInfo.Account);

                // A missing account folder returns false at once, before any process is touched.
                if (string.IsNullOrEmpty(syncBasePath) || !Directory.Exists(syncBasePath))
                {
                    return isRmCahce;
                }
                // Any running MemoSpaceSync process is ended, followed by a 50 ms pause, before
                // deletion starts.
                if (Process.GetProcessesByName("MemoSpaceSync").Count() > 0)
                {
                    SystemHelper.KillPro("MemoSpaceSync", "remove sync cache");
                    Thread.Sleep(50);
                }                 
                DirectoryInfo currenceSyncDirectory = new DirectoryInfo(syncBasePath);
                // Only subfolders are deleted; files directly in the account folder stay. With
                // isServiceFile set, the GalvorioMemo subfolder is also kept.
                foreach (var item in currenceSyncDirectory.GetDirectories())
                {
                    if (isServiceFile && "GalvorioMemo".Equals(item.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    if (SystemHelper.ExecDeleteFile(item.FullName))
                        isRmCahce = true;
                    else
                        files.Add(item.FullName);
                }
                // The result comes only from the retry of the folders that failed. With two
                // folders where one fails twice, the result is false. When no folder failed, the
                // retry list is empty and the result is true.
                isRmCahce = RemoveCacheDataDeleFile(files);
            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo($"remove cache data file error:{e}");
                // After an exception, the folders queued so far still get their retry, and that
                // retry decides the result.
                isRmCahce = RemoveCacheDataDeleFile(files);
            }
           
            return isRmCahce;
        }

        private static bool RemoveCacheDataDeleFile(List<String> files)
        {
            // Walks backwards so that RemoveAt does not shift entries not yet visited. The result
            // is true only when the list ends up empty.
            for (int j = files.Count - 1; j >= 0; j--)
            {
                if (SystemHelper.ExecDeleteFile(files[j]))
                    files.RemoveAt(j);
            }
            return files.Any() ? false : true;
        }

        public static void CloseSync()
        {
            // Subscribers are told that sync has stopped before the exit command goes out.
            MainContext.Current.EventAggregator.GetEvent<SyncIsStartEvent>().Publish(false);
            SystemLogHelper.WriteLogInfo("begin sync close command ");
            // Set on Current before the send, so anything that reacts to the sync process exiting
            // already sees it. The pipe reply is not read.
            CommonFunHelper.Current.IsSettingCloseSyncDiskEvent = true;
            IPCHelper.IPCClientSend(@"\\.\pipe\MemoSpaceSyncPipe", (uint)Constant.ActionType.ClientExit, (uint)Constant.ModuleName.Normal, string.Empty);
            SystemLogHelper.WriteLogInfo("begin sync close command wait back event");
        }
        #endregion

        #region 其它功能
        /// <summary> 
        /// 重启软件 
        /// </summary> 
        /// <param name="onlyProcess">是否只结束进程</param>
        public static void RestartApp(bool onlyProcess)
        {
            // The new copy of the executable is started while this process is still alive, and
            // only then is the current process killed.
            System.Diagnostics.Process.Start(CommonContext.CommonPathItem.MemoSpaceExePath);
            Process.GetCurrentProcess().Kill();
            HilinkSDK.Instance.UnintCtx();
        }
        /// <summary>
        /// 打开中转目录
        /// </summary> 
        public static void OpenSyncDiskDirectory(string syncDiskPath)
        {
            if (string.IsNullOrEmpty(syncDiskPath))
            {
                return;
            }
            // A trailing backslash is added before both checks.
            string path = $"{syncDiskPath}\\";
            if (Directory.Exists(path))
            {
                // Counts UTF-8 bytes, not characters. A path of 70 three-byte characters is 210
                // bytes, plus the slash makes 211, so it is refused even though it has only 71
                // characters.
                if (Encoding.UTF8.GetByteCount(path) > LimitationsCount)
                {
                    MessageBoxHelper.Show(string.Format(Application.Current.Resources["FileNameMustLess"].ToString(), LimitationsCount));
                }
                else
                {
                    System.Diagnostics.Process.Start(path);
                }
            }
            else
            {
                MessageBoxHelper.Show(Application.Current.Resources["SyncDiskPathNotExist"].ToString());
            }
        }
        #endregion
        public void SyncServiceManage(string path)
        {
            // Does nothing unless dev.txt exists. path is joined to the file name by plain
            // concatenation, so it must end with a separator, while the DLL path below uses
            // Path.Combine.
            string setupDevFile = path + "dev.txt";
            if (!File.Exists(setupDevFile))
                return;
           
                // Registration runs in a fixed order: context menus, copy hook, thumbnail,
                // service, then the shell extension through silent regsvr32. Each step waits for
                // its process to end before the next starts.
                MemoSpaceSyncContextMenus();
                MemoSpaceSyncCopyHook();
                MemoSpaceSyncThumbnail();
                MemoSpaceSyncService();                     
                ExecuteCmd("regsvr32 -s",Path.Combine(path,"MemoSpaceSyncShellExtension.dll"));        
            
           
        }

        private static string ExecuteCmd(string cmd,string path,bool isDll=true)
        {
            string result = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(cmd) || string.IsNullOrEmpty(path))
                    return result;
                // With isDll, the command comes before the quoted path; otherwise the quoted path
                // comes first. Quotes inside path and trailing ampersands are stripped, so the
                // path stays one quoted argument. For example, "regsvr32 -s" with C:\a b\x.dll
                // becomes regsvr32 -s "C:\a b\x.dll" &exit.
                if (isDll)
                {
                    cmd = $"{cmd.Trim()} \"{path.Trim().Replace("\"", string.Empty).TrimEnd('&')}\" &exit";
                }
                else
                {
                    cmd = $"\"{path.Trim().Replace("\"", string.Empty).TrimEnd('&')}\" {cmd.Trim()} &exit";
                }
                using (Process pc = new Process())
                {
                    pc.StartInfo.FileName = @"cmd.exe";
                    pc.StartInfo.UseShellExecute = false;
                    pc.StartInfo.RedirectStandardInput = true;
                    pc.StartInfo.RedirectStandardOutput = true;
                    pc.StartInfo.RedirectStandardError = true;
                    pc.StartInfo.CreateNoWindow = true;
                    pc.StartInfo.Verb = "runas";
                    pc.Start();
                    // The command is typed into cmd's redirected input. The trailing &exit closes
                    // the shell, which lets ReadToEnd and WaitForExit finish.
                    pc.StandardInput.WriteLine(cmd);
                    pc.StandardInput.AutoFlush = true;
                    result = pc.StandardOutput.ReadToEnd();
                    pc.WaitForExit();
                    pc.Close();
                }
            }
            catch
            {
            }
            // Any exception is swallowed. If it happens before the output is read, the result is
            // empty text.
            return result;
        }

        private void MemoSpaceSyncService(bool isRegister=true)
        {
            string inputPath = string.Empty;
            // The batch file name depends on isRegister. An existing file is run as it is; only a
            // missing file is written.
            if(isRegister)
                inputPath= Path.Combine(CommonContext.CommonPathItem.SyncRootPath, "registerServicere.bat");
            else
                inputPath = Path.Combine(CommonContext.CommonPathItem.SyncRootPath, "registerServiceun.bat");
            if (!File.Exists(inputPath))
            {
                var fcb = new StringBuilder();
                // The written file first changes to its own folder with cd /d %~dp0, so the
                // executable is found next to the batch file.
                fcb.Append("cd /d %~dp0");
                fcb.Append("\r\n");
                fcb.Append(@"MemoSpaceSyncService.exe /install");
                // Writing the file is outside the try, so a write failure propagates to the
                // caller.
                System.IO.File.WriteAllText(inputPath, fcb.ToString());
            }
            try
            {
                Process p = new Process();
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = inputPath;
                p.StartInfo.CreateNoWindow = true;
                // Runs through the shell with elevation and waits for the batch to finish. A
                // declined elevation prompt surfaces as an exception, which is logged and not
                // rethrown.
                p.StartInfo.Verb = "runas";
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                p.Start();
                p.WaitForExit();
                p.Close();
            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo("sync thumbnail exception:" + e.ToString());
            }
        }

        private void MemoSpaceSyncThumbnail(bool isRegister=true)
        {
            string inputPath = string.Empty;
            if (isRegister)
                inputPath = Path.Combine(CommonContext.CommonPathItem.SyncRootPath, "registerMenure.bat");
            else
                inputPath = Path.Combine(CommonContext.CommonPathItem.SyncRootPath, "registerMenuun.bat");
            if (!File.Exists(inputPath))
            {
                var fcb = new StringBuilder();
                fcb.Append("cd /d %~dp0");
                fcb.Append("\r\n");
                // The written command passes /RegServer when registering and /unRegServer
                // otherwise.
                fcb.Append(@"MemoSpaceSyncThumbnail.exe /"+ (isRegister? "RegServer":"unRegServer"));
                System.IO.File.WriteAllText(inputPath, fcb.ToString());
            }
            try
            {
                Process p = new Process();
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = inputPath;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.Verb = "runas";
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                p.Start();
                p.WaitForExit();
                p.Close();
            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo("sync thumbnail exception:" + e.ToString());
            }
        }
        private void MemoSpaceSyncContextMenus()
        {
            // Follows the same pattern as the other registration helpers: write the batch file
            // only when missing, then run it elevated and wait.
            string inputPath = Path.Combine(CommonContext.CommonPathItem.SyncRootPath, "registerMenuOpen.bat");
            if (!File.Exists(inputPath))
            {
                var fcb = new StringBuilder();
                fcb.Append("cd /d %~dp0");
                fcb.Append("\r\n");
                fcb.Append(@"regsvr32 MemoSpaceSyncContextMenus.dll");
                System.IO.File.WriteAllText(inputPath, fcb.ToString());
            }
            try
            {
                Process synCtxPr = new Process();
                synCtxPr.StartInfo.UseShellExecute = true;
                synCtxPr.StartInfo.FileName = inputPath;
                synCtxPr.StartInfo.CreateNoWindow = true;
                synCtxPr.StartInfo.Verb = "runas";
                synCtxPr.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                synCtxPr.Start();
                synCtxPr.WaitForExit();
                synCtxPr.Close();
            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo("sync filehome context menus exception:" + e.ToString());
            }
        }
        private void MemoSpaceSyncCopyHook()
        {
            // Registers the copy hook DLL the same way, from a batch file in SyncRootPath.
            string inputPath = Path.Combine(CommonContext.CommonPathItem.SyncRootPath, "registerCopyHook.bat");
            if (!File.Exists(inputPath))
            {
                var fcb = new StringBuilder();
                fcb.Append("cd /d %~dp0");
                fcb.Append("\r\n");
                fcb.Append(@"regsvr32 MemoSpaceSyncCopyHook.dll");
                System.IO.File.WriteAllText(inputPath, fcb.ToString());
            }
            try
            {
                Process synCtxPr = new Process();
                synCtxPr.StartInfo.UseShellExecute = true;
                synCtxPr.StartInfo.FileName = inputPath;
                synCtxPr.StartInfo.CreateNoWindow = true;
                synCtxPr.StartInfo.Verb = "runas";
                synCtxPr.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                synCtxPr.Start();
                synCtxPr.WaitForExit();
                synCtxPr.Close();
            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo("memo space sync copyhook exception:" + e.ToString());
            }
        }

        /// <summary>
        /// 返回主程序运行的实例；isThisProcess true:是当前程序，false:默认
        /// </summary>
        /// <returns></returns>
        public Process RunningInstance(bool isThisProcess=false)
        {
            Process current = Process.GetCurrentProcess();
            // Lists every process that has this process's name.
            Process[] processes = Process.GetProcessesByName(current.ProcessName);
            // With isThisProcess and exactly one match, that match is the current process and it
            // is returned.
            if (processes.Length == 1 && isThisProcess)
            {
                return processes[0];
            }
            // Otherwise the first other process is returned whose main module path equals this
            // assembly's location, with forward slashes turned into backslashes. If none matches,
            // the result is null.
            foreach (Process process in processes)
            {
                if (process.Id != current.Id &&
                Assembly.GetExecutingAssembly().Location.Replace("/", "\\") ==
                    process.MainModule.FileName)
                {
                      return process;
                }
            }
            return null;
        }
        public bool IsSetupRunning()
        {
            // Returns true only when a MemoSpaceSetup process exists and the install section's
            // schedule value in memosystem.ini is exactly "0". Any other value gives false.
            if (Process.GetProcessesByName("MemoSpaceSetup").Length == 0)
            {
                //没有运行安装文件
                return false;
            }
            //运行了安装文件
            //需要读取ini文件，判断计划任务是否执行完
            string iniPath = Path.Combine(CommonContext.CommonPathItem.DBAppSettingPath, "memosystem.ini");
            //读取schdule
            string schedule = WindowsAPIHelper.ReadIniString("install", "schedule", iniPath);
            if (string.Equals("0", schedule))
            {
                return true; //没有执行完成
            }

            return false;
        }
        public string UpdateNewSynPath = string.Empty;
    }

    public class ControlOperationHelper
    {
        /// <summary>
        /// 获取控件
        /// </summary>
        /// <param name="ie">实例化对象</param>
        /// <param name="controlName">button名称/控制方式</param>
        /// <returns>UIElement</returns>
        public static UIElement GetControlButton(System.Collections.IEnumerable ie, string controlName)
        {
            try
            {
                foreach (var it in ie)
                {
                    // A missing field, or a value of another type, throws here. The exception is
                    // logged and null is returned, so later objects are not tried.
                    ContentControl element = (ContentControl)it.GetType().GetField(controlName, BindingFlags.NonPublic | BindingFlags.IgnoreCase | BindingFlags.Instance).GetValue(it);
                    if (element != null)
                    {
                        return element;
                    }
                }
            }
            catch (Exception e)
            {               
                SystemLogHelper.WriteErrorInfo(e.Message);
            }
            return null;
        }

        /// <summary>
        /// Works like GetControlButton but casts the field value to Grid. A missing field or a
        /// wrong type likewise ends the search with null.
        /// </summary>
        public static UIElement GetControlGrid(System.Collections.IEnumerable ie, string controlName)
        {
            try
            {
                foreach (var it in ie)
                {
                    Grid element = (Grid)it.GetType().GetField(controlName, BindingFlags.NonPublic | BindingFlags.IgnoreCase | BindingFlags.Instance).GetValue(it);
                    if (element != null)
                    {
                        return element;
                    }
                }
            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo(e.Message);                
            }
            return null;
        }

        /// <summary>
        /// 获取点击位置的元素（指标）
        /// </summary>
        /// <param name="itemsControl"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static object GetElementFromPoint(ItemsControl itemsControl, System.Windows.Point point)
        {
            // point is in itemsControl's own coordinates. The walk starts at the element hit there
            // and climbs the visual tree.
            UIElement element = itemsControl.InputHitTest(point) as UIElement;
            while (element != null)
            {
                if (element == itemsControl)
                {
                    return null;
                }
                // ItemFromContainer returns DependencyProperty.UnsetValue for elements that are
                // not item containers, so the walk moves on to the parent. Reaching itemsControl
                // itself, or a null parent, gives null.
                object item = itemsControl.ItemContainerGenerator.ItemFromContainer(element);
                if (!item.Equals(DependencyProperty.UnsetValue))
                {
                    return item;
                }
                element = (UIElement)System.Windows.Media.VisualTreeHelper.GetParent(element);
            }
            return null;
        }
    }
}
