/*
 * Runs the loading window's startup sequence. On load it fetches the HDC devices bound to the
 * signed-in account on a background thread and picks one: the previously bound device, the only
 * device, or the user's choice from a list. For that device it prepares the per-device database,
 * gets its connection info, checks the privacy agreement, then probes near and remote reachability
 * before opening the sync setup window or the main window. Failures set ErrMsg and Status through
 * the dispatcher so the bound view can switch to a failed, retryable or device-list state. SDK
 * events registered while fetching devices remove deleted devices' local records and folders, and
 * stop the sync process when the connected device is affected.
 */
using MemoSpace.Core;
using MemoSpace.Helpers;
using MemoSpace.Model;
using MemoSpace.Views;
using MemoSpace.Views.Agreement;
using MemoSpace.Views.OpenSyn;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Extend;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CommonLibrary.Model;
using Recreation.CommonLibrary.SDK;
using Recreation.CustomControlLibrary.Control;
using Recreation.EntitiesLibrary.Setting;
using Recreation.IService;
using Recreation.Service;
using Recreation.ServiceClientLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace MemoSpace.ViewModels
{
    /// <summary>
    /// View model behind the loading window; its commands are the only entry points, and most of
    /// the work runs on background threads that marshal UI updates through
    /// Application.Current.Dispatcher.
    /// </summary>
    public class LoadWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Attempts made by CheckNearNetwork; the loop stops early as soon as one heartbeat
        /// succeeds.
        /// </summary>
        private const int MAX_LOCAL_HB_RETRY_COUNT = 2;
        /// <summary>
        /// Attempts made by CheckFarNetwork, each with its own heartbeat timeout of 5000.
        /// </summary>
        private const int MAX_REMOTE_HB_RETRY_COUNT = 3;
        /// <summary>
        /// Upper bound compared with kcpRetryCount in OnKcpSessionFailed; a restart is allowed
        /// while the incremented count is still at or below this value.
        /// </summary>
        private const int MAX_KCP_RETRY_COUNT = 3;
        /// <summary>
        /// Counts KCP open attempts for the current CheckNetwork run; CheckNetwork resets it to 0
        /// and OnKcpSessionFailed increments it before comparing with MAX_KCP_RETRY_COUNT.
        /// </summary>
        private int kcpRetryCount = 0;

        /// <summary>
        /// 隐私协议查询失败时待重试连接的设备
        /// </summary>
        private HdcDeviceInfo retryDevice;

        /// <summary>
        /// Connection info saved by GetHdcIPInfo together with retryDevice, so Retry can call
        /// ConnectDevice again without asking the SDK for the info a second time.
        /// </summary>
        private PushHdcConnectInfo retryHdcInfo;

        private const string InitErroCode = "90001";
        private LoadStatus status;
        /// <summary>
        /// 负载状态
        /// </summary>
        public LoadStatus Status
        {
            // The setter raises PropertyChanged on every assignment, even when the value does not
            // change; background threads therefore assign it inside Dispatcher.Invoke.
            get { return status; }
            set { status = value; RaisePropertyChanged(nameof(Status)); }
        }
        /// <summary>
        /// 错误信息
        /// </summary>
        private string errMsg;
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrMsg
        {
            get { return errMsg; }
            set { errMsg = value; RaisePropertyChanged(nameof(ErrMsg)); }
        }

        /// <summary>
        /// Filled only when the account has more than one device; Loaded treats an empty collection
        /// as "not fetched yet" and starts the fetch thread.
        /// </summary>
        private ObservableCollection<HdcDeviceInfo> hdcDevices;
        /// <summary>
        /// Hdc列表
        /// </summary>
        public ObservableCollection<HdcDeviceInfo> HdcDevices
        {
            get { return hdcDevices; }
            set { hdcDevices = value; RaisePropertyChanged(nameof(HdcDevices)); }
        }

        /// <summary>
        /// Set to the first device when the list is shown, so the list opens with a selection
        /// already made.
        /// </summary>
        private HdcDeviceInfo selectedDevice;
        /// <summary>
        /// 当前登录账号下选中的Hdc设备
        /// </summary>
        public HdcDeviceInfo SelectedDevice
        {
            get { return selectedDevice; }
            set { selectedDevice = value; RaisePropertyChanged(nameof(SelectedDevice)); }
        }


        public DelegateCommand LoadedCommand { get; private set; }
        public DelegateCommand CloseCommand { get; private set; }
        public DelegateCommand RetryCommand { get; private set; }
        public DelegateCommand<object> SelectDeviceCommand { get; private set; }
        /// <summary>
        /// Used both as the near-heartbeat timeout argument and as the Thread.Sleep pause, in
        /// milliseconds, between privacy-query attempts.
        /// </summary>
        const int TimeSile = 1000;
        private IContainerProvider container;
        private IRegionManager regionManager;
        IHDCService hdcService;
        IThisSettingService thisSettingService;
        ISettingService settingService;
        /// <summary>
        /// Prism injects the region manager, the container and the setting service, while the HDC
        /// and per-account setting services are created directly; the container and region manager
        /// are kept so OpenMainWindow can resolve the next window and attach regions to it.
        /// </summary>
        public LoadWindowViewModel(IRegionManager _regionManager, IContainerProvider _container, ISettingService _settingService)
        {
            hdcService = new Recreation.Service.HDCService();
            thisSettingService = new ThisSettingService();
            container = _container;
            regionManager = _regionManager;
            settingService = _settingService;
            HdcDevices = new ObservableCollection<HdcDeviceInfo>();
            LoadedCommand = new DelegateCommand(Loaded);
            CloseCommand = new DelegateCommand(Close);
            RetryCommand = new DelegateCommand(Retry);
            SelectDeviceCommand = new DelegateCommand<object>(SelectDevice);
            // Runs during construction, so it happens before any command can fire.
            CommonFunHelper.Current.SetAPPRunTyp();
        }

        /// <summary>
        /// Bound to the view's Loaded event; it shows the loading state and, on the first load,
        /// starts the device fetch on a background thread so the network calls do not block the UI.
        /// </summary>
        private void Loaded()
        {
            SystemLogHelper.WriteLogInfo("loaded:view begin");
            Status = LoadStatus.Loading;
            // Guards against a second fetch when the view is loaded again after the device list
            // has already been filled.
            if (HdcDevices.Count == 0)
            {
                Thread thread =
                new Thread(new ThreadStart(GetHdcDevices));
                // As a background thread it will not keep the process alive if the application
                // exits while the fetch is still running.
                thread.IsBackground = true;
                thread.Start();
            }
            // Runs on the UI thread while the fetch thread works, so a broken database can raise
            // its restart prompt right away.
            CheckDBAvailable(false);
        }

        /// <summary>
        /// Handles a pick from the device list; any argument that is not an HdcDeviceInfo is
        /// ignored, and the rest of the connection runs on a new background thread through
        /// GetDeviceInfo.
        /// </summary>
        private void SelectDevice(object obj)
        {
            if (obj != null)
            {
                if (obj is HdcDeviceInfo info)
                {
                    Thread thread =
                    new Thread(new ParameterizedThreadStart(GetDeviceInfo));
                    thread.IsBackground = true;
                    thread.Start(info);
                    Status = LoadStatus.Loading;
                }
            }
        }

        /// <summary>
        /// Ends the process instead of closing only the window; CheckDBAvailable also uses it when
        /// the user declines the restart.
        /// </summary>
        private void Close()
        {
            SystemHelper.KillPro(string.Empty, "coad window wiew:close");
        }

        /// <summary>
        /// Bound to the FailedRetry state that QuerySignPrivacy sets; it repeats only the privacy
        /// query and then resumes ConnectDevice with the info saved by GetHdcIPInfo.
        /// </summary>
        private void Retry()
        {
            Status = LoadStatus.Loading;
            // Moves off the UI thread because QuerySignPrivacy sleeps between attempts and blocks
            // on dispatcher dialogs.
            Task.Run(() =>
            {
                if (QuerySignPrivacy())
                {
                    ConnectDevice(retryHdcInfo, retryDevice);
                }
            });
        }

        #region 添加hdc事件
        /// <summary>
        /// Subscribes to the SDK's device events; the sid strings registered here are the keys that
        /// OnHDCRemoveEventChanged switches on, so a rename in one place has to be made in both.
        /// </summary>
        private void RegisterEventFun()
        {
            try
            {
                HilinkSDK.Instance.RegisterHdcEvtCallback("deviceDataChanged", "fileChange");
                HilinkSDK.Instance.RegisterHdcEvtDeviceStatusCallback("deviceStatus", "deviceStatus");
                HilinkSDK.Instance.RegisterHdcEvtDeviceDeletedCallback("deviceDeleted", "deviceDeleted");
                HilinkSDK.Instance.RegisterHdcEvtDeleteHomeDeviceCallback("deleteHomeDevice", "deleteHomeDevice");
                HilinkSDK.Instance.RegisterHdcEvtMultiHome_deleteDeviceCallback("multiHome_deleteDevice", "multiHome_deleteDevice");
                HilinkSDK.Instance.RegisterHdcEvtMultiHome_deleteMemberCallback("multiHome_deleteMember", "multiHome_deleteMember");
                HilinkSDK.Instance.RegisterHdcEvtdeleteHomeMemberCallback("deleteHomeMember", "deleteHomeMember");
                // Every call adds another subscription to the event; the method runs each time
                // GetLoginAccountHdcs runs.
                HilinkSDK.Instance.HDCRemoveEventChanged += OnHDCRemoveEventChanged;
                // The indexer throws if the resource key is missing, and the catch below then logs
                // the error instead of letting it reach the caller.
                var data = Application.Current.Resources["HomeStorage"].ToString();
                HilinkSDK.Instance.SetLogoutDescription(data, "");
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("register event fun exception: " + ex.ToString());
            }
        }

        /// <summary>
        /// Routes one SDK event by its Sid to the handler for that event; null bodies and unknown
        /// sids are dropped, and handler exceptions are logged so they do not reach the SDK.
        /// </summary>
        private void OnHDCRemoveEventChanged(BodyModel infoModel)
        {
            try
            {
                if (infoModel == null)
                    return;
                switch (infoModel.Sid)
                {
                    case "deviceStatus":
                        EventHDCStatus(infoModel);
                        break;
                    case "deviceDeleted":
                        EventHDCDeviceDeleted(infoModel);
                        break;
                    case "deleteHomeDevice":
                        EventHDCdeleteHomeDevice(infoModel);
                        break;
                    // Three sids (multiHome_deleteDevice, multiHome_deleteMember and
                    // deleteHomeMember) share one handler, which compares local records with the
                    // current device list rather than reading details from the event body.
                    case "multiHome_deleteDevice":
                        EventHDCmultiHome_deleteMember(infoModel);
                        break;
                    case "multiHome_deleteMember":
                        EventHDCmultiHome_deleteMember(infoModel);
                        break;
                    case "deleteHomeMember":
                        EventHDCmultiHome_deleteMember(infoModel);
                        break;
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("on hdc remove event changed error:", ex);
            }
        }

        /// <summary>
        /// Acts only when the event concerns the connected device; it publishes a DeviceOffline
        /// message with IsRecover true when the status, upper-cased, equals StringHelper.HdcStatus,
        /// and false for any other status.
        /// </summary>
        private void EventHDCStatus(BodyModel infoModel)
        {
            if (infoModel != null
                && !string.IsNullOrEmpty(infoModel.DevId)
                && infoModel.DevId == CommonContext.Current.HDCConnectInfo.HDCDevId)
            {
                MainContext.Current.EventAggregator
                .GetEvent<Events.ExceptionChangedEvent>()
                .Publish(new Events.ExceptionMessage
                {
                    Code = Events.ExceptionCode.DeviceOffline,
                    IsRecover = infoModel.Status.ToUpper() == StringHelper.HdcStatus
                });
            }
        }

        /// <summary>
        /// Runs the removal on the UI thread; the local record and folder of the deleted device are
        /// removed, and the sync process is stopped only if that device is the one currently
        /// connected.
        /// </summary>
        private void EventHDCDeviceDeleted(BodyModel infoModel)
        {
            if (infoModel == null || string.IsNullOrEmpty(infoModel.DevId))
                return;
            Application.Current.Dispatcher.Invoke(() =>
            {
                EventDeleteHdcById(infoModel.DevId);
                if (infoModel.DevId == CommonContext.Current.HDCConnectInfo.HDCDevId)
                {
                    ExitSyncService();
                }
            });

        }

        /// <summary>
        /// Records are keyed by the SHA-256 of the device id, so the raw id is hashed before the
        /// lookup; the folder is removed only after the record is deleted for the current account.
        /// </summary>
        private void EventDeleteHdcById(string devId)
        {
            if (string.IsNullOrEmpty(devId))
                return;
            var devdata = thisSettingService.GetInfoByDevId(StringHelper.GetSHA256HashFromString(devId));
            if (devdata != null && !string.IsNullOrEmpty(devdata.DeviceSN))
            {
                if (thisSettingService.Delete(devdata.DeviceSN, CommonContext.Current.UserInfo.Account))
                {
                    if (string.IsNullOrEmpty(devdata.FilePath))
                    {
                        return;
                    }
                    if (Directory.Exists(devdata.FilePath))
                    {
                        // Releases pooled database handles before the recursive delete, because
                        // the device folder holds the database files and they must not be held
                        // open while the folder is removed.
                        DBPool.Release();
                        Directory.Delete(devdata.FilePath, true);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the stored record whose serial matches hdcSN, ignoring case, for the current
        /// account. The loop stops after the first match whose delete succeeds and has a file path.
        /// When the delete fails or the path is empty, the loop goes on checking the remaining
        /// records.
        /// </summary>
        private void EventDeleteHdcBySn(string hdcSN)
        {
            if (string.IsNullOrEmpty(hdcSN))
                return;
            var lstThisSns = thisSettingService.GetDatas(CommonContext.Current.UserInfo.Account);
            if (lstThisSns == null || !lstThisSns.Any())
            {
                return;
            }
            foreach (var item in lstThisSns)
            {
                if (!string.Equals(item.DeviceSN, hdcSN, StringComparison.OrdinalIgnoreCase))
                    continue;
                if (thisSettingService.Delete(item.DeviceSN, CommonContext.Current.UserInfo.Account)
                    && !string.IsNullOrEmpty(item.FilePath))
                {
                    // Stops the loop even when the folder is already gone, because the record has
                    // been deleted.
                    if (!Directory.Exists(item.FilePath))
                        break;
                    DBPool.Release();
                    Directory.Delete(item.FilePath, true);
                    break;
                }
            }
        }

        /// <summary>
        /// Handles a home-device removal: only entries that match the connected device are acted
        /// on, and only when the event's user, hashed, equals the stored account or the event role
        /// is owner, compared without case.
        /// </summary>
        private void EventHDCdeleteHomeDevice(BodyModel infoModel)
        {
            string strOwner = "owner";
            bool isDel = false;           
            if (infoModel == null
                || infoModel.Devices == null
                || infoModel.Devices.Count <= 0)
                return;
            string account = CommonContext.Current.UserInfo.Account;
            if (string.IsNullOrEmpty(account))
                return;
            foreach (var item in infoModel.Devices)
            {
                if (item.DevId == CommonContext.Current.HDCConnectInfo.HDCDevId)
                {
                    // The account is compared against the SHA-256 of the event's UserId, which
                    // shows that the stored account holds the hashed id rather than the raw one.
                    if (string.Equals(StringHelper.GetSHA256HashFromString(infoModel.UserId), account, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(infoModel.Role, strOwner, StringComparison.OrdinalIgnoreCase))
                    {
                        isDel = true;
                        EventDeleteHdcById(item.DevId);
                    }
                }
            }
            // The sync process is stopped once, after the loop, even if several entries matched.
            if (isDel)
            {
                ExitSyncService();
            }
        }

        /// <summary>
        /// Compares the locally stored device records with MainContext.Current.HDCConnectInfos and
        /// deletes every record whose serial is no longer listed there.
        /// </summary>
        private void EventHDCmultiHome_deleteMember(BodyModel infoModel)
        {
            if (infoModel == null)
                return;
            // Queries the account's HDCs again; the returned list and request code are not used
            // below, and the loop reads MainContext.Current.HDCConnectInfos.
            CommonFunHelper.Current.GetHdcs(out RequestCode requestCode);
            var lstThisSns = thisSettingService.GetDatas(CommonContext.Current.UserInfo.Account);
            if (lstThisSns == null || !lstThisSns.Any())
                return;

            bool isDel = false;
            string strSn = string.Empty;
            string strdevid = string.Empty;
            foreach (var item in lstThisSns)
            {
                // Both values start from the record and are blanked if the serial is found in the
                // current list, so the check that follows skips devices the account still has.
                strSn = item.DeviceSN;
                strdevid = item.DevId;
                foreach (var it in MainContext.Current.HDCConnectInfos)
                {
                    if (string.Equals(item.DeviceSN, it.DeviceSN, StringComparison.OrdinalIgnoreCase))
                    {
                        strdevid = string.Empty;
                        strSn = string.Empty;
                        break;
                    }
                }
                if (string.IsNullOrEmpty(strSn) || string.IsNullOrEmpty(strdevid))
                    continue;
                // An empty account stops the loop entirely, since deletion is keyed by account.
                if (string.IsNullOrEmpty(CommonContext.Current.UserInfo.Account))
                    break;
                // Stored DevId values are hashes, so the connected raw id is hashed before
                // comparing; a match means the active device lost access and sync must stop.
                // Example: if the connected device is no longer listed, its record is deleted by
                // serial here and isDel leads to ExitSyncService.
                if (strdevid == StringHelper.GetSHA256HashFromString(CommonContext.Current.HDCConnectInfo.HDCDevId))
                {
                    isDel = true;
                }
                EventDeleteHdcBySn(strSn);
            }
            if (isDel)
            {
                ExitSyncService();
            }
        }

        /// <summary>
        /// 退出Sync服务
        /// </summary>
        private void ExitSyncService()
        {
            IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", 
                (uint)Constant.ActionType.ClientExit, (uint)Constant.ModuleName.Normal, string.Empty);
            CommonFunHelper.Current.IsExitAppEvent = true;
        }


        /// <summary>
        /// Shows a modal notice on the UI thread with the close button hidden, so OK, labelled with
        /// the Exit resource, is the way out; choosing it ends the process.
        /// </summary>
        private void ConfirmTip(string message)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var cancelText = Application.Current.Resources["LoadingTip"] as string;
                WpfMessageBox winTip =
                new WpfMessageBox(string.Empty, message, cancelText, WpfMessageBoxButtonType.OK);
                winTip.IsShowClose = Visibility.Hidden;
                winTip.OKContent = Application.Current.Resources["Exit"] as string;
                winTip.OKContentForeground = new SolidColorBrush(Colors.Blue);
                winTip.ShowDialog();
                if (winTip.WpfMessageBoxResult == WpfMessageBoxResult.OK)
                {
                    SystemHelper.KillPro(string.Empty, "load window view:confirm tip");
                }
            });
        }
        #endregion

        /// <summary>
        /// Starts event registration on a worker task in parallel with the device query, so the
        /// query result does not wait for the callbacks to be set up.
        /// </summary>
        private List<HdcDeviceInfo> GetLoginAccountHdcs(out RequestCode requestCode)
        {
            Task.Factory.StartNew(() =>
            {
                RegisterEventFun();
            });
            return CommonFunHelper.Current.GetHdcs(out requestCode);
        }

        /// <summary>
        /// Returns false and shows the failed state when the account has no devices, or when every
        /// device's upper-cased status differs from StringHelper.HdcStatus. Example: three devices
        /// that all report an offline status give a filtered count of 3, which equals data.Count,
        /// so the "no online device" message is used.
        /// </summary>
        private bool ExceptionHdcMesg(List<HdcDeviceInfo> data)
        {
            if (data.Count == 0)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Brings the loading window to the foreground before showing the error; in the
                    // all-offline branch the same call is made outside the dispatcher.
                    CommonFunHelper.Current.ShowWindows();
                    ErrMsg = Application.Current.TryFindResource("HdcNotDta")?.ToString();
                    Status = LoadStatus.Failed;
                });
                return false;
            }
            else if (data.Where(item => item.DeviceStatus?.ToUpper() != StringHelper.HdcStatus).Count() == data.Count())
            {
                CommonFunHelper.Current.ShowWindows();
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ErrMsg = Application.Current.TryFindResource("HdcNotNetDta")?.ToString();
                    Status = LoadStatus.Failed;
                });
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs on the fetch thread. It checks the request code and device availability first, then
        /// chooses a device: the previously bound one if it is listed, otherwise the only device,
        /// otherwise a list for the user to pick from.
        /// </summary>
        private void GetHdcDevices()
        {
            var data = GetLoginAccountHdcs(out RequestCode requestCode);
            SystemLogHelper.WriteLogInfo($"get hdc devices:hdc count > {data.Count}");
            if (!CheckLoginAccountHdcsOutRequestCode(requestCode))
                return;
            if (!ExceptionHdcMesg(data))
            {
                return;
            }

            var thisData = thisSettingService.GetInfo(CommonContext.Current.UserInfo.Account);
            //如果曾经绑定过设备
            if (thisData != null && !string.IsNullOrEmpty(thisData.DeviceSN))
            {
                // Matches by substring: a listed serial that contains the stored serial counts as
                // the bound device, and the first such entry is used.
                var listData = data.Where(item => item.DeviceSN.Contains(thisData.DeviceSN)).ToList();
                //并且这个设备在登录账号下查询到显示
                if (listData.Any())
                {
                    var firstInfo = listData.First();
                    //如果不在线
                    if (firstInfo.DeviceStatus?.ToUpper() != StringHelper.HdcStatus)
                    {
                        string title = Application.Current.Resources["Exception_DeviceIsOffline"]?.ToString();
                        string content = Application.Current.TryFindResource("HdcNotOnline")?.ToString();
                        // An offline bound device ends with an exit dialog instead of falling back
                        // to another device on the account.
                        HDCExceptionHandler.ShowDialogWithExit(title, content);
                        return;
                    }

                    ErrMsg = string.Empty;
                    GetHdcIPInfo(firstInfo);
                    return;
                }
            }
            //否则，登录账号下只有1个HDC
            if (data.Count == 1)
            {
                ErrMsg = string.Empty;
                GetHdcIPInfo(data.First());
                return;
            }

            //如果有多个Hdc
            Application.Current.Dispatcher.Invoke(() =>
            {
                CommonFunHelper.Current.ShowWindows();
                ErrMsg = string.Empty;
                // Replaces the collection rather than adding to it, so the view rebinds once; a
                // non-empty HdcDevices also stops Loaded from fetching again.
                HdcDevices = new ObservableCollection<HdcDeviceInfo>(data);
                SelectedDevice = HdcDevices.First();
                Status = LoadStatus.DeviceList;
            });
        }

        /// <summary>
        /// Turns the two request codes that mean the device query failed into a failed state with a
        /// message; any other code lets device checks go on.
        /// </summary>
        private bool CheckLoginAccountHdcsOutRequestCode(RequestCode requestCode)
        {
            if (requestCode == RequestCode.LocalNetworkError)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ErrMsg = Application.Current.TryFindResource("Exception_HdcLocalNetwork")?.ToString();
                    Status = LoadStatus.Failed;
                });
                return false;
            }
            else if (requestCode == RequestCode.SVC_CALL_DEV_API_ERR)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ErrMsg = Application.Current.TryFindResource("HdcNotDta")?.ToString();
                    Status = LoadStatus.Failed;
                });
                return false;
            }
            return true;
        }

        /// <summary>
        /// Entry point for the thread started by SelectDevice; it unwraps the thread argument and
        /// runs the same connection path that automatic selection uses.
        /// </summary>
        private void GetDeviceInfo(object obj)
        {
            if (obj != null)
            {
                if (obj is HdcDeviceInfo info)
                {
                    GetHdcIPInfo(info);
                }
            }
        }

        /// <summary>
        /// Prepares the picked device and fetches its connection info. The order matters: P2P is
        /// started early, the database path is set before UpdataDB writes it, and the retry state
        /// is saved before the privacy check so Retry can resume.
        /// </summary>
        private void GetHdcIPInfo(HdcDeviceInfo info)
        {
            // A missing device or device id ends the method without any status change, so the view
            // stays in its loading state.
            if (string.IsNullOrEmpty(info?.Deviceid))
            {
                return;
            }
            PreLoadP2p();
            // Stamps the session's creation time in the integer form produced by
            // ConvertDateTimeToInt.
            CommonContext.Current.UserInfo.CreateTime = DateTime.Now.ConvertDateTimeToInt();
            // Sets SystemSetting.FileDefaultPath for this device and may open the database-restart
            // prompt if a database is unusable.
            InitDBSetting(info);

            var hdcInfo =
                HilinkSDK.Instance.GetHdcConnectInfo(info.Deviceid, out RequestCode requestcode);
            if (requestcode == RequestCode.LocalNetworkError)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ErrMsg = Application.Current.TryFindResource("Exception_HdcLocalNetwork")?.ToString();
                    Status = LoadStatus.Failed;
                });
                return;
            }

            //隐私协议状态判断，是否继续往下走
            retryHdcInfo = hdcInfo;
            retryDevice = info;
            // A false result means a blocking dialog, a failed privacy query or a missing info
            // object has already taken over, so the device is not connected.
            if (!JudgeClientAgreement(hdcInfo))
            {
                return;
            }

            ConnectDevice(hdcInfo, info);
        }

        /// <summary>
        /// 隐私协议查询成功后继续连接设备（首次查询或重试后）
        /// </summary>
        private void ConnectDevice(PushHdcConnectInfo hdcInfo, HdcDeviceInfo info)
        {

            

            // Connection info is stored before the availability check, so the shared context
            // already reflects the device when that check runs.
            if (hdcInfo != null && hdcInfo.Encrypted != null && !string.IsNullOrEmpty(hdcInfo.Encrypted.DevId))
            {

                SystemLogHelper.WriteLogInfo($"get hdc info success, update local data");
                CommonFunHelper.Current.SetHDCConnectInfo(hdcInfo, info.Deviceid, info.DeviceSN, info.Role);
            }

            //处理异常，提示用户退出而非重试
            if (!HDCExceptionHandler.CheckDeviceAvailable(hdcInfo))
            {
                SystemLogHelper.WriteLogInfo($"hdc found exception");
                return;
            }

            // The same validity test as above, repeated: it catches info the availability check
            // let through that was never stored.
            if (hdcInfo == null || hdcInfo.Encrypted == null || string.IsNullOrEmpty(hdcInfo.Encrypted.DevId))
            {
                SystemLogHelper.WriteLogInfo($"hdc found no exception, but hdcinfo is not valid.");
                CommonFunHelper.Current.ShowWindows();
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ErrMsg = Application.Current.TryFindResource("InitHDCError")?.ToString();
                    Status = LoadStatus.Failed;
                });
                return;
            }

            // Writes the device records before the network probe, so the local data already marks
            // this device as started when a window opens.
            UpdataDB(info);


            CheckNetwork();
        }

        /// <summary>
        /// Records the device twice: once through the HDC service, and once as the account's
        /// per-device setting, which also carries the sync key.
        /// </summary>
        private void UpdataDB(HdcDeviceInfo info)
        {
            if (info == null)
                return;
            HDCDataEntify hdcData = new HDCDataEntify()
            {
                IsStart = true,
                DevId = info.Deviceid_SHA,
                DeviceSN = info.DeviceSN,
                Status = info.DeviceStatus
            };
            // The call's result is not awaited, so the method carries on before this write
            // finishes.
            hdcService.AddHDCAsync(hdcData);
            // Must be assigned before the entity below is built, because SyncDoor copies this
            // value.
            CommonContext.Current.SyncKey = CommonFunHelper.Current.GetThisSettingDBKey();
            ThisSettingServiceEntify entity = new ThisSettingServiceEntify()
            {
                DeviceStatus = info.DeviceStatus,
                IsStart = info.IsStart,
                DevId = info.Deviceid_SHA,
                DeviceSN = info.DeviceSN,
                FilePath = SystemSetting.FileDefaultPath,
                Name = CommonContext.Current.UserInfo.Account,
                SyncDoor = CommonContext.Current.SyncKey
            };
            thisSettingService.UpdateInfo(entity);
        }

        /// <summary>
        /// Starts the KCP server in Generate mode only when Initialize reports success; a failed
        /// initialize is skipped silently, and CheckNetwork later starts Connect mode anyway.
        /// </summary>
        private void PreLoadP2p()
        {
            if (KcpServer.Instance.Initialize())
            {
                KcpServer.Instance.Start(Recreation.CommonLibrary.P2PCommunication.ReqMode.Generate);
            }
        }

        /// <summary>
        /// Tries near (local) reachability first, then remote over KCP. Each branch ends in
        /// OpenMainWindow or ShowConnectDeviceFailed, either directly or later from the KCP event
        /// handlers.
        /// </summary>
        private void CheckNetwork()
        {
            SystemLogHelper.WriteLogInfo("check network begin");
            kcpRetryCount = 0;
            // Connect mode is started before the near probe, so a remote session may already be
            // forming if the near check fails.
            KcpServer.Instance.Start(Recreation.CommonLibrary.P2PCommunication.ReqMode.Connect);
            BIDataCounter.SingleCount(true, "local_detect_duration");
            //近场
            if (CheckNearNetwork())
            {
                BIDataCounter.SingleCount(false, "local_detect_duration");
                // Stops KCP on a worker task so the main window is not held up by the shutdown.
                Task.Factory.StartNew(() =>
                {
                    KcpServer.Instance.Stop(false);
                });
                OpenMainWindow();

                return;
            }
            //远程
            //第一种，KCP已连接
            if (KcpServer.Instance.Status == KcpStatus.Connected)
            {
                var isFarOnline = CheckFarNetwork();
                BIDataCounter.SingleCount(false, "local_detect_duration");
                if (isFarOnline)
                {
                    OpenMainWindow();
                }
                else
                {
                    ShowConnectDeviceFailed();
                }

                return;
            }
            //第二种，KCP尝试建立连接(Connecting)中
            if (KcpServer.Instance.Status == KcpStatus.Connecting)
            {
                KcpServer.Instance.OpenSuccessed += OnKcpSessionOpened;
                KcpServer.Instance.OpenFailed += OnKcpSessionFailed;
                return;
            }
            //第三种，KCP未建立连接(Free)
            kcpRetryCount++;
            KcpServer.Instance.OpenSuccessed += OnKcpSessionOpened;
            KcpServer.Instance.OpenFailed += OnKcpSessionFailed;
            KcpServer.Instance.Start(Recreation.CommonLibrary.P2PCommunication.ReqMode.Connect);
        }

        /// <summary>
        /// Unsubscribes both handlers first so one session outcome is handled only once, then runs
        /// the remote heartbeat check to choose the next window.
        /// </summary>
        private void OnKcpSessionOpened(object sender, EventArgs args)
        {
            KcpServer.Instance.OpenSuccessed -= OnKcpSessionOpened;
            KcpServer.Instance.OpenFailed -= OnKcpSessionFailed;
            var isFarOnline = CheckFarNetwork();
            BIDataCounter.SingleCount(false, "local_detect_duration");
            if (isFarOnline)
            {
                OpenMainWindow();
            }
            else
            {
                ShowConnectDeviceFailed();
            }
        }

        /// <summary>
        /// Unsubscribes before deciding, then re-subscribes only when another start is allowed, so
        /// each attempt has exactly one pair of handlers attached.
        /// </summary>
        private void OnKcpSessionFailed(object sender, EventArgs args)
        {
            KcpServer.Instance.OpenSuccessed -= OnKcpSessionOpened;
            KcpServer.Instance.OpenFailed -= OnKcpSessionFailed;
            kcpRetryCount++;
            if (kcpRetryCount <= MAX_KCP_RETRY_COUNT)
            {
                KcpServer.Instance.OpenSuccessed += OnKcpSessionOpened;
                KcpServer.Instance.OpenFailed += OnKcpSessionFailed;
                KcpServer.Instance.Start(Recreation.CommonLibrary.P2PCommunication.ReqMode.Connect);
            }
            else
            {
                BIDataCounter.SingleCount(false, "local_detect_duration");
                ShowConnectDeviceFailed();
            }
        }

        /// <summary>
        /// Returns true as soon as one near heartbeat succeeds, and at most
        /// MAX_LOCAL_HB_RETRY_COUNT attempts are made. Example: a failed first try and a passing
        /// second try return true after two calls.
        /// </summary>
        private bool CheckNearNetwork()
        {
            bool isOnline = false;
            int nRetryCount = 0;
            while (!isOnline && nRetryCount < MAX_LOCAL_HB_RETRY_COUNT)
            {
                isOnline = HeartBeatServer.Instance.CheckNearNetwork(TimeSile);
                nRetryCount++;
            }
            return isOnline;
        }

        /// <summary>
        /// Works the same way as CheckNearNetwork but with remote heartbeats, up to
        /// MAX_REMOTE_HB_RETRY_COUNT attempts.
        /// </summary>
        private bool CheckFarNetwork()
        {
            bool isOnline = false;
            int nRetryCount = 0;
            while (!isOnline && nRetryCount < MAX_REMOTE_HB_RETRY_COUNT)
            {
                isOnline = HeartBeatServer.Instance.CheckFarNetwork(5000);
                nRetryCount++;
            }
            return isOnline;
        }

        /// <summary>
        /// Uses FindResource, which throws when the key is missing, unlike the TryFindResource
        /// calls used for the other messages.
        /// </summary>
        private void ShowConnectDeviceFailed()
        {
            CommonFunHelper.Current.ShowWindows();
            Application.Current.Dispatcher.Invoke(() =>
            {
                ErrMsg = Application.Current.FindResource("P2P_ConnectDeviceFailed")?.ToString();
                Status = LoadStatus.Failed;
            });
        }

        /// <summary>
        /// Switches from the loading window to the next window on the UI thread, after starting the
        /// heartbeat server.
        /// </summary>
        private void OpenMainWindow()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                HeartBeatServer.Instance.Start();
                // Keeps the application alive while the loading window, the current main window,
                // closes; the shutdown mode is restored after the next window is shown.
                Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                Application.Current.MainWindow.Close();
                MainContext.Current.SetData = settingService.GetSetDatasAsync();
                // Missing settings, or settings whose sync is not initialized, send the user to
                // the sync setup window marked as first startup; otherwise the sync process is
                // started in the background and the main window opens.
                if (MainContext.Current.SetData == null || !MainContext.Current.SetData.SyncIsInit)
                {
                    SystemLogHelper.WriteLogInfo("begin open synWindow");
                    CommonContext.Current.FirstStartup = true;
                    SynWindow win = container.Resolve<SynWindow>();
                    RegionManager.SetRegionManager(win, regionManager);
                    win.Show();
                }
                else
                {
                    SystemLogHelper.WriteLogInfo("begin open main window");
                    Task.Factory.StartNew(() =>
                    {
                        SendMemoSpaceSync();
                    });
                    CommonContext.Current.FirstStartup = false;
                    MainWindow win = container.Resolve<MainWindow>();
                    RegionManager.SetRegionManager(win, regionManager);
                    win.Show();
                }
                Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            });
            
        }

        /// <summary>
        /// Runs Check on every pooled database and, if any is unavailable, shows a modal prompt: OK
        /// cleans the failing databases and restarts the app, and Cancel ends the process. When all
        /// databases pass, no UI is touched.
        /// </summary>
        private void CheckDBAvailable(bool needReboot)
        {
            List<DBHelper> errItem = new List<DBHelper>();
            foreach (var item in DBPool.GetDBList())
            {
                if (item == null)
                {
                    continue;
                }
                item.Check();
                if (!item.Available)
                {
                    errItem.Add(item);
                }
            }
            if (errItem.Count <= 0)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (Application.Current.Windows.Count > 0)
                {
                    // Hides the first open window so the prompt is not shown on top of the loading
                    // view.
                    Application.Current.Windows.Cast<Window>().First().Hide();
                }
                WpfMessageBox winTip = new WpfMessageBox(Application.Current.Resources["Exception_DB_REBOOT"].ToString(), WpfMessageBoxButtonType.OKCancel);
                winTip.OKContent = Application.Current.Resources["Exception_Restart"].ToString();
                winTip.OKBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0A59F7"));
                winTip.OKContentForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                winTip.CancelContentForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0A59F7"));
                winTip.ShowDialog();
                if (winTip.WpfMessageBoxResult == WpfMessageBoxResult.OK)
                {
                    foreach (var item in errItem)
                    {

                        // Only the databases that failed Check are cleaned; the healthy ones are
                        // kept.
                        item.Clean();
                    }
                    SystemLogHelper.WriteLogInfo($"check db error : restart app.");
                    CommonFunHelper.RestartApp(true);

                }
                else
                {
                    Close();
                }
            });
        }

        /// <summary>
        /// Makes the chosen device the only started entry in the shared list, points the database
        /// path at a folder for this account and device, initializes the business database, and
        /// then checks every pool entry.
        /// </summary>
        private void InitDBSetting(HdcDeviceInfo info)
        {
            if (MainContext.Current.HDCConnectInfos.Any())
            {
                foreach (var item in MainContext.Current.HDCConnectInfos)
                {
                    item.IsStart = item.DeviceSN == info.DeviceSN;
                }
            }
            SystemSetting.FileDefaultPath =
                Path.Combine(CommonContext.CommonPathItem.DBServicePath, CommonContext.Current.UserInfo.Account, info.DeviceSN);
            // Passes the transfer-menu inserts, so this device's database gets those menu rows
            // during initialization.
            SysInitService.Instance.InitBusinessDB(GetTransferMenuSQL());
            CheckDBAvailable(true);
        }

        /// <summary>
        /// Builds two menu inserts: a top-level entry with an empty pid, and a child whose pid is
        /// the parent's id. Names come from localized resources, with single quotes doubled to
        /// escape them in SQL.
        /// </summary>
        private static List<string> GetTransferMenuSQL()
        {
            List<string> dataList = new List<string>();
            dataList.Add($@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                'e71140aa-3279-41f1-b1e9-fd29c01d3ee8', '', '" +
                $"{Application.Current.Resources["menu_cs"].ToString().Replace("'", "''")}" + $@"', -3, 'false', 'false', 4)");

            dataList.Add($@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                'aec0bf79-b649-4040-8c1f-c1f4c0d36353', 'e71140aa-3279-41f1-b1e9-fd29c01d3ee8', '" +
                $"{Application.Current.Resources["menu_cslb"].ToString().Replace("'", "''")}" + $@"', -301, 'false', 'false', 15)");
            return dataList;
        }

        /// <summary>
        /// 获取菜单sql
        /// </summary>
        /// <returns></returns>
        private static List<string> GetMenuSQL()
        {
            List<string> dataList = new List<string>();

            dataList.Add($@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                '21c771c8-68d7-4116-a9dd-15b21e11fae7', '', '" +
                $"{Application.Current.Resources["menu_tk"].ToString().Replace("'", "''")}" + $@"', -1, 'false', 'false', 1)");

            dataList.Add($@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                'b7b279d6-8a13-47f9-94c7-20e369617299', '', '" +
                $"{Application.Current.Resources["menu_wj"].ToString().Replace("'", "''")}" + $@"', -2, 'false', 'false', 3)");

            // Uses the same id and values as the first statement of GetTransferMenuSQL.
            dataList.Add($@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                'e71140aa-3279-41f1-b1e9-fd29c01d3ee8', '', '" +
                $"{Application.Current.Resources["menu_cs"].ToString().Replace("'", "''")}" + $@"', -3, 'false', 'false', 4)");

            dataList.Add($@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                '5b09bbef-f0b0-4c0a-8b8d-e253d1913f1b', '21c771c8-68d7-4116-a9dd-15b21e11fae7', '" +
                $"{Application.Current.Resources["menu_zp"].ToString().Replace("'", "''")}" + $@"', -101, 'false', 'false', 5)");

            dataList.Add($@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                '564dc4f5-097a-416f-a182-9fb513d2ab8a', '', '" +
                $"{Application.Current.Resources["menu_xc"].ToString().Replace("'", "''")}" + $@"', -4, 'false', 'false', 2)");

            dataList.Add($@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                '6297de2c-e8fb-4ca5-9ba1-df2f7f40aed8', '564dc4f5-097a-416f-a182-9fb513d2ab8a', '" +
                $"{Application.Current.Resources["menu_fx"].ToString().Replace("'", "''")}" + $@"', -109, 'false', 'false', 8)");

            dataList.Add($@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                '18fe676f-26c3-4357-a536-8bae7fa0317f', '564dc4f5-097a-416f-a182-9fb513d2ab8a', '" +
                $"{Application.Current.Resources["menu_sk"].ToString().Replace("'", "''")}" + $@"', -110, 'false', 'false', 9)");

            dataList.Add($@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                '702455d9-d904-4652-8217-552580c4782e', '564dc4f5-097a-416f-a182-9fb513d2ab8a', '" +
                $"{Application.Current.Resources["menu_zjsc"].ToString().Replace("'", "''")}" + $@"', -111, 'false', 'false', 10)");


            dataList.Add($@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                '753f0ea1-9d8e-4fac-af8a-7cf1c2ea383b', 'b7b279d6-8a13-47f9-94c7-20e369617299', '" +
                $"{Application.Current.Resources["menu_zj"].ToString().Replace("'", "''")}" + $@"', -201, 'false', 'false', 11)");

            dataList.Add($@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                '4c73b4c7-32bb-43bf-9bb5-99308d8d58b5', 'b7b279d6-8a13-47f9-94c7-20e369617299', '" +
                $"{Application.Current.Resources["menu_wdwj"].ToString().Replace("'", "''")}" + $@"', -202, 'false', 'false', 12)");

            dataList.Add($@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                '2e7f1014-15bb-42e4-a570-9a4ed85f6842', 'b7b279d6-8a13-47f9-94c7-20e369617299', '" +
                $"{Application.Current.Resources["menu_ggkj"].ToString().Replace("'", "''")}" + $@"', -203, 'false', 'false', 13)");

            dataList.Add($@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                'b583b3cb-6c54-422e-ad2e-14e2a26f6dd7', 'b7b279d6-8a13-47f9-94c7-20e369617299', '" +
                $"{Application.Current.Resources["menu_hsz"].ToString().Replace("'", "''")}" + $@"', -204, 'false', 'false', 14)");

            // Uses the same id and values as the second statement of GetTransferMenuSQL.
            dataList.Add($@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                'aec0bf79-b649-4040-8c1f-c1f4c0d36353', 'e71140aa-3279-41f1-b1e9-fd29c01d3ee8', '" +
                $"{Application.Current.Resources["menu_cslb"].ToString().Replace("'", "''")}" + $@"', -301, 'false', 'false', 15)");


            dataList.Add($@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                '5371a35d-a7fe-4d15-be4c-1d482c1d625c', '564dc4f5-097a-416f-a182-9fb513d2ab8a', '" +
                $"{Application.Current.Resources["menu_wdxc"].ToString().Replace("'", "''")}" + $@"', -401, 'true', 'false', 6)");

            dataList.Add($@"INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES(
                'b467a76c-0ff4-464f-b751-0549629bcdc3', '564dc4f5-097a-416f-a182-9fb513d2ab8a', '" +
                $"{Application.Current.Resources["menu_gxxc"].ToString().Replace("'", "''")}" + $@"', -402, 'true', 'false', 7)");

            return dataList;
        }

        /// <summary>
        /// Makes sure exactly one sync process runs. It kills any process with that name, fills in
        /// the default sync path when none is set, starts the sync executable, and on success
        /// records IsOpenSync in the saved settings.
        /// </summary>
        private void SendMemoSpaceSync()
        {
            try
            {
                int count = Process.GetProcessesByName("MemoSpaceSync").Count();
                // Also replaces the shared settings with a fresh read, so the IsOpenSync update
                // below is applied to that object.
                var data = settingService.GetSetDatasAsync();
                MainContext.Current.SetData = data;
                if (count > 0)
                {
                    SystemLogHelper.WriteLogInfo("send memo space sync:count > 0 ,Kill sync");
                    SystemHelper.KillPro("MemoSpaceSync", "send memo space sync");
                }
                if (string.IsNullOrEmpty(data.SyncPath))
                {
                    //默认路径
                    data.SyncPath = CommonFunHelper.Current.CreateDefaultSynPath();
                }
                if (SystemHelper.StartMemoSpaceSyn(CommonContext.CommonPathItem.MemoSpaceSyncExePath,
                    data.SyncPath))
                {
                    MainContext.Current.SetData.IsOpenSync = true;
                    settingService.UpdateSetDataAsync(MainContext.Current.SetData);
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the stack trace is dropped.
                SystemLogHelper.WriteErrorInfo("send memo space sync exception:" + ex.Message);
            }
        }

        /// <summary>
        /// 查询隐私协议
        /// </summary>
        private bool QuerySignPrivacy()
        {
            QueryAgreementResponse responseData = null;
            for (int i = 0; i < 5; ++i)
            {
                if (i > 0)
                {
                    Thread.Sleep(TimeSile);
                    SystemLogHelper.WriteLogInfo("query device privacy protocol retry count:" + i);
                }
                // The request is rebuilt on each attempt; it always asks about the same two
                // agreement types for country "CN".
                QueryAgreementRequest request = new QueryAgreementRequest();
                request.AgrInfo = new List<ConsumerAgreementQueryCondition>();
                ConsumerAgreementQueryCondition cacqAgreement =
                    new ConsumerAgreementQueryCondition();
                cacqAgreement.AgrType = 930L;
                cacqAgreement.Country = "CN";
                ConsumerAgreementQueryCondition cacqPrivacy =
                    new ConsumerAgreementQueryCondition();
                cacqPrivacy.AgrType = 10429L;
                cacqPrivacy.Country = "CN";
                request.AgrInfo.Add(cacqAgreement);
                request.AgrInfo.Add(cacqPrivacy);
                var data = PrivacyService.Instance.PostQueryAgreement(request);
                //请求自动连接的隐私协议
                if (data != null && data.ErrorCode == 0)
                {
                    responseData = data;
                    break;
                }
            }
            //查询失败
            if (responseData == null)
            {
                SystemLogHelper.WriteLogInfo("failed to query device privacy protocol");
                CommonFunHelper.Current.ShowWindows();
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ErrMsg = Application.Current.TryFindResource("TryLater")?.ToString();
                    Status = LoadStatus.FailedRetry;
                });
                return false;
            }
            //判断首次弹出隐私协议还是变更后的隐私协议，设备正在连接
            return AgreementJudgment(responseData);
        }

        /// <summary>
        /// Shared by both agreement dialogs so that two threads cannot open them at the same time.
        /// </summary>
        static object lockobj = new object();
        /// <summary>
        /// Hides the loading window, shows the privacy dialog modally on the UI thread, and shows
        /// the loading window again after the dialog closes; the calling thread waits until then.
        /// </summary>
        private static void SignPrivacyAgreement()
        {
            lock (lockobj)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Application.Current.MainWindow.Hide();
                    PrivacyAgreementWindow privacy = new PrivacyAgreementWindow();
                    privacy.DataContext =
                    new ViewModels.Agreement.PrivacyAgreementWindowViewModel(false);
                    privacy.ShowDialog();
                    Application.Current.MainWindow.Show();
                });
            }
        }

        /// <summary>
        /// Same pattern as SignPrivacyAgreement, but for the changed-agreement window, resolved
        /// from the container; a null resolve skips the dialog and leaves the loading window
        /// visible.
        /// </summary>
        private void SignChangeAgreement()
        {
            lock (lockobj)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    AgreementChangeWindow changWin = container.Resolve<AgreementChangeWindow>();
                    if (changWin == null)
                        return;
                    Application.Current.MainWindow.Hide();
                    changWin.ShowDialog();
                    Application.Current.MainWindow.Show();
                });
            }
        }

        /// <summary>
        /// Chooses which dialog to show, if any, and returns true on every path, so the connection
        /// goes on after the dialog closes. Empty or missing SignInfo, or any entry that still
        /// needs signing and was not agreed, opens the privacy dialog. Otherwise, an entry that
        /// needs signing and was agreed opens the change dialog.
        /// </summary>
        private bool AgreementJudgment(QueryAgreementResponse data)
        {
            if (data != null && data.ErrorCode == 0)
            {
                if (data.SignInfo == null
                    || (data.SignInfo != null && !data.SignInfo.Any()))
                {
                    //需要签署自动连接协议，签署弹窗提示
                    SignPrivacyAgreement();
                    return true;
                }
                else if (data.SignInfo.Any(tx => tx.NeedSign && !tx.IsAgree))
                {
                    //首次弹出隐私声明
                    SignPrivacyAgreement();
                    return true;
                }
                else if (data.SignInfo.Any(tx => tx.NeedSign && tx.IsAgree))
                {
                    //变更隐私声明
                    SignChangeAgreement();
                    return true;
                }
            }
            return true;
            //不需要二次签署弹窗提示
        }

        /// <summary>
        /// Decides whether connecting may go on. A null info stops silently. Codes 8011 and 8211
        /// each show an exit dialog and stop. Code 0 requires a successful privacy query, and any
        /// other code continues without the query, leaving it to the device checks in
        /// ConnectDevice.
        /// </summary>
        private bool JudgeClientAgreement(PushHdcConnectInfo hdcInfo)
        {
            if (hdcInfo == null)
            {
                SystemLogHelper.WriteLogInfo("judge device privacy failed，the hdc info is null");
                return false;
            }
            if (hdcInfo.Code == 8011)
            {
                // Blocks the worker thread until the user closes the dialog; OK ends the process.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var cancelText = Application.Current.Resources["LoadingTip"] as string;
                    var deviceErrorMsg = Application.Current.Resources["Privacy_NotProtocol"] as string;
                    var deviceErrorTitle = Application.Current.Resources["Privacy_Administrator"] as string;
                    WpfMessageBox winTip =
                    new WpfMessageBox(string.Empty, deviceErrorMsg, deviceErrorTitle, cancelText, WpfMessageBoxButtonType.OK);
                    winTip.IconType = WpfMessageBoxIconType.ErrorIcon;
                    winTip.IsShowClose = Visibility.Hidden;
                    winTip.OKContent = Application.Current.Resources["Exit"] as string;
                    winTip.OKContentForeground = new SolidColorBrush(Colors.Blue);
                    winTip.ShowDialog();
                    if (winTip.WpfMessageBoxResult == WpfMessageBoxResult.OK)
                    {
                        SystemHelper.KillPro(string.Empty, "Device Information window:confirm tip");
                    }
                });
                return false;
            }
            else if (hdcInfo.Code == 8211) 
            {
                DeviceErrorTip();
                return false;
            }
            // Short-circuits: QuerySignPrivacy runs only when Code is 0.
            return hdcInfo.Code != 0 || QuerySignPrivacy();
        }

        /// <summary>
        /// Builds the same exit dialog as the 8011 branch of JudgeClientAgreement, with a different
        /// title resource; OK ends the process.
        /// </summary>
        private void DeviceErrorTip()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var cancelText = Application.Current.Resources["LoadingTip"] as string;
                var deviceErrorMsg = Application.Current.Resources["Privacy_NotProtocol"] as string;
                var deviceErrorTitle = Application.Current.Resources["Privacy_PhonProtocol"] as string;
                WpfMessageBox winTip =
                new WpfMessageBox(string.Empty, deviceErrorMsg, deviceErrorTitle, cancelText, WpfMessageBoxButtonType.OK);
                winTip.IconType = WpfMessageBoxIconType.ErrorIcon;
                winTip.IsShowClose = Visibility.Hidden;
                winTip.OKContent = Application.Current.Resources["Exit"] as string;
                winTip.OKContentForeground = new SolidColorBrush(Colors.Blue);
                winTip.ShowDialog();
                if (winTip.WpfMessageBoxResult == WpfMessageBoxResult.OK)
                {
                    SystemHelper.KillPro(string.Empty, "Device Information window:confirm tip");
                }
            });
        }
    }
}
