/*
 * Wraps native account and device-service calls behind one shared instance: login and context
 * setup with retries, fetching the account's device list or one device's connection info, and
 * registering for device event pushes. Native calls that answer through a callback are made
 * blocking: the caller resets a ManualResetEvent, issues the call and waits up to ten seconds; the
 * callback stores its result in a field and sets the event. Pushed event messages arrive
 * hex-encoded. They are decoded and routed by service id to HDCRemoveEventChanged, to a sync pipe
 * message, or to actions held in EventActionMap, which run on the task pool.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Infrastructure;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Recreation.CommonLibrary.SDK
{
    #region HilinkAccoutSDK
    internal class HilinkAccoutSDK
    {
        #region EVAR
        private static readonly object objLock = new object();
        private static HilinkAccoutSDK _instance;

        public const string ServiceIdByFileChange = "fileChange"; //文件管家
        public const string ServiceIdByFileService = "fileService"; //文件管家登录状态通知
        public const string ServiceIdByStartService = "startService";

        public const string NotifyTypeByDeviceStatus = "deviceStatus"; //设备状态通知
        public const string NotifyTypeByDeviceDeleted = "deviceDeleted";// 设备移除
        public const string NotifyTypeByDeleteHomeDevice = "deleteHomeDevice"; //同一账号下设备退出家庭
        public const string NotifyTypeByMultiHome_deleteDevice = "multiHome_deleteDevice"; //同一账号下家庭合并
        public const string NotifyTypeByMultiHome_deleteMember = "multiHome_deleteMember"; //账号家庭被踢出
        public const string NotifyTypeBydeleteHomeMember = "deleteHomeMember"; //账号退出当前设备所在的家庭
        public const string NotifyTypeByDeviceDataChanged = "deviceDataChanged"; //设备数据更改

        /// <summary>
        /// Set by GetHDCInfoFun and awaited by GetLoginAccountHdcsWithCallback;
        /// deviceInfoManualEvent below pairs the same way with DeviceInfoCallback and
        /// GetHdcConnectInfo.
        /// </summary>
        private ManualResetEvent deviceListManualEvent;//accountsdk获取hdc 信号同步量（获取到多台device事件）
        private ManualResetEvent deviceInfoManualEvent; //accountsdk p2p 信号同步量（获取到一台device事件）
        /// <summary>
        /// Each wait lasts at most 10000 ms, so GetHdcConnectInfo can block for up to about 30 s
        /// over its three attempts.
        /// </summary>
        private const int GET_HDC_RESETEVENT_TIME = 10 * 1000;// accountsdk获取hdc信号等待时间

        /// <summary>
        /// Native calls report success as 0, and the methods here return Fail (-1) when a call
        /// throws.
        /// </summary>
        public readonly int Success = 0;
        public const int Fail = -1;
        /// <summary>
        /// Delay in milliseconds before each retry of login and of context init.
        /// </summary>
        private const int loginTryPostTiem = 3000;

        //accountsdk调用次数
        private const int TRY_COUNT = 3;

        /// <summary>
        /// Result slot shared by GetHdcConnectInfo, which empties it before each attempt, and
        /// DeviceInfoCallback, which replaces it with the parsed push.
        /// </summary>
        private PushHdcConnectInfo hdcDeviceInfo;
        private LoginWithCallback loginWithCallback;
        private GetHdcsInfoCallback getHdcsInfoCallback;
        private HdcEventCallback hdcEventCallback;
        //注册随机账户下的hwcloudagent状态通知
        private HdcEventCallback hdcEventDeviceStatusCallback;
        //注册随机账户下的设备移除通知
        private HdcEventCallback hdcEventDeviceDeletedCallback;
        //注册随机账户下的设备退出家庭通知
        private HdcEventCallback hdcEventDeleteHomeDeviceCallback;
        //注册随机账户下的家庭合并&设备被踢出家庭通知
        private HdcEventCallback hdcEventMultiHome_deleteDeviceCallback;
        //注册随机账户下的家庭合并通知
        private HdcEventCallback hdcEventMultiHome_deleteMemberCallback;
        //注册随机账户下的退出通知
        private HdcEventCallback hdcEventdeleteHomeMemberCallback;

        /// <summary>
        /// LoginFun fetches user info or tears down the context only when this has a subscriber,
        /// and then passes it the raw message type.
        /// </summary>
        public Action<int> LoginedStatusChanged;
        private HdcEventCallback hdcResetEventCallback;
        //注册hdc remove 事件
        public Action<BodyModel> HDCRemoveEventChanged;
        //是否初始化登录
        private static bool InitLogin = false;
        /// <summary>
        /// File-change items for this user are accepted whichever user is connected.
        /// </summary>
        private const string public_user = "public_user";

        //注册硬盘变化回调
        private HdcEventCallback deviceChangeCallback;

        /// <summary>
        /// The second null check inside the lock stops two threads that both missed the first check
        /// from each creating an instance.
        /// </summary>
        public static HilinkAccoutSDK Instance
        {
            get
            {
                if (_instance != null)
                    return _instance;
                lock (objLock)
                {
                    if (_instance == null) _instance = new HilinkAccoutSDK();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Replaced with an empty collection at the start of each device-list fetch and replaced
        /// again by GetHDCInfoFun with the parsed devices.
        /// </summary>
        public ObservableCollection<HdcDeviceInfo> HdcDeviceInfos { get; private set; }

        /// <summary>
        /// Keyed by service id; HandleHdcDiskChangeInfo looks up the sid of each pushed service
        /// item here and runs the matching action with the device id and the item's data.
        /// </summary>
        public Dictionary<string, Action<string, string>> EventActionMap = new Dictionary<string, Action<string, string>>();
        #endregion

        #region  初始化
        /// <summary>
        /// Creates every native callback delegate once and keeps it in a field, so each delegate
        /// stays referenced for the object's lifetime while native code may call it; both wait
        /// handles start unsignaled.
        /// </summary>
        public HilinkAccoutSDK()
        {
            loginWithCallback = new LoginWithCallback(LoginFun);
            hdcResetEventCallback = new HdcEventCallback(DeviceInfoCallback);
            getHdcsInfoCallback = new GetHdcsInfoCallback(GetHDCInfoFun);
            hdcEventCallback = new HdcEventCallback(HdcEventFun);

            hdcEventDeviceStatusCallback = new HdcEventCallback(HdcEventFun);
            hdcEventDeviceDeletedCallback = new HdcEventCallback(HdcEventFun);
            hdcEventDeleteHomeDeviceCallback = new HdcEventCallback(HdcEventFun);
            hdcEventMultiHome_deleteDeviceCallback = new HdcEventCallback(HdcEventFun);
            hdcEventMultiHome_deleteMemberCallback = new HdcEventCallback(HdcEventFun);
            hdcEventdeleteHomeMemberCallback = new HdcEventCallback(HdcEventFun);


            deviceChangeCallback = new HdcEventCallback(HdcDeviceChangeEventFun);

            deviceInfoManualEvent = new ManualResetEvent(false);
            deviceListManualEvent = new ManualResetEvent(false);
        }
        #endregion

        #region  SDK调用
        /// <summary>
        /// 设置日志描述
        /// </summary>
        public int SetLogoutDescription(string name, string description = "")
        {
            // Starts as Fail, so an exception from serialization or the native call returns -1.
            int result = Fail;
            try
            {
                result = DllAccountImportCore.SetLogoutDescription(StringHelper.ToJSON(new { name = name, description = description }));
                SystemLogHelper.WriteLogInfo("set log out description init status :" + result);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteLogInfo("set log out description error:" + ex);
            }
            return result;
        }

        /// <summary>
        /// 拉起账号中心
        /// </summary>
        public int PullUpAccountCenter()
        {
            // The logged-out flag is set before any attempt, so it stays set even when every
            // attempt fails.
            CommonContext.Current.IsUserLogOut = true;

            int result = Fail;
            int repairCount = 4;
            try
            {
                // Up to four attempts one second apart; the first Success returns at once,
                // otherwise the last native code is returned, or Fail if a call throws.
                for (int i = 0; i < repairCount; i++)
                {
                    result = DllAccountImportCore.PullUpAccountCenter();
                    SystemLogHelper.WriteLogInfo($"pull up accountcenter init status: {result},repair count:{i}");
                    if (result == Success)
                        return result;
                    Thread.Sleep(1000);
                }

            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("pull up accountcenter init status error:", ex);
            }

            return result;
        }

        /// <summary>
        /// 帐号登录
        /// </summary>
        public int Login()
        {
            int result = Fail;
            try
            {
                // When init fails, Login returns Fail without attempting the login, and InitLogin
                // stays as it was.
                int loginInitResult = LoginInit();
                if (loginInitResult != Success)
                {
                    SystemLogHelper.WriteErrorInfo("account sdk init :" + loginInitResult);
                    return result;
                }
                // Makes later LoginInit calls skip their first InitCtx until UnintCtx clears the
                // flag.
                InitLogin = true;

                int tryPostCount = 0;
                // Only PacakageNoValid is retried, up to three attempts 3 s apart; any other
                // result, success or failure, ends the loop. Example: three PacakageNoValid
                // answers return that code after about 9 s of sleeping.
                while (tryPostCount < TRY_COUNT)
                {
                    result = DllAccountImportCore.LoginCallback(loginWithCallback);

                    SystemLogHelper.WriteLogInfo("account sdk login result:" + result);

                    if (result != (int)RequestCode.PacakageNoValid)
                        break;
                    Thread.Sleep(loginTryPostTiem);
                    tryPostCount++;
                    SystemLogHelper.WriteLogInfo($"account sdk login result : {result},count:{tryPostCount}");
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("account sdk init login error:", ex);
            }

            return result;
        }

        /// <summary>
        /// 初始化登录
        /// </summary>
        private int LoginInit()
        {
            // Starts at 0, so when InitLogin is already true no native call is made and Success is
            // returned.
            int result = 0;
            if (!InitLogin)
            {
                result = DllAccountImportCore.InitCtx();
            }

            // After a failed first InitCtx, up to three more calls follow, each after a 3 s sleep.
            // Example: fail, fail, success returns 0 after 6 s.
            if (result != Success)
            {
                int repairCount = 0;
                while (repairCount < TRY_COUNT)
                {
                    Thread.Sleep(loginTryPostTiem);
                    result = DllAccountImportCore.InitCtx();
                    repairCount++;
                    SystemLogHelper.WriteLogInfo($"account sdk init : {result},count:{repairCount}");
                    if (result == Success)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 注销登录
        /// </summary>
        public void UnintCtx()
        {
            // Errors are swallowed; if UnintCtx throws, InitLogin stays true and the service stop
            // is not reached.
            try
            {
                DllAccountImportCore.UnintCtx();
                InitLogin = false;
                DllHilinkSvcImportCore.PcHilinkSvcStop();
            }
            catch 
            {
            }
        }
        #endregion

        #region 监听
        /// <summary>
        /// 获取hdc设备info
        /// </summary>
        public PushHdcConnectInfo GetHdcConnectInfo(string devId, out RequestCode requestCode)
        {
            requestCode = RequestCode.Unknown;

            // Up to three attempts; an attempt counts only when the callback has filled MatchId.
            int count = 0;
            do
            {
                try
                {
                    // Reset before the call so a Set left over from an earlier callback cannot end
                    // this wait early.
                    deviceInfoManualEvent.Reset();
                    // A fresh empty object keeps a MatchId from an earlier attempt or device from
                    // being taken for this one.
                    hdcDeviceInfo = new PushHdcConnectInfo();
                    DllHilinkSvcImportCore.GetHdcConnectInfoByCallback(devId, hdcResetEventCallback);

                    // After a timeout the MatchId check below still runs on whatever the field
                    // holds.
                    if (!deviceInfoManualEvent.WaitOne(GET_HDC_RESETEVENT_TIME))
                    {
                        deviceInfoManualEvent.Reset();
                        SystemLogHelper.WriteLogInfo("hlink sdk get hdc info timeout");
                        requestCode = RequestCode.NetWorkError;
                    }

                    if (!string.IsNullOrEmpty(hdcDeviceInfo.MatchId))
                    {
                        requestCode = RequestCode.Success;
                        break;
                    }
                    count++;
                }
                catch (Exception ex)
                {
                    SystemLogHelper.WriteErrorInfo("hlink sdk get hdc info exception:", ex);
                    count++;
                }

            } while (count < TRY_COUNT);

            // After three misses this is the last attempt's object with an empty MatchId, and
            // requestCode is NetWorkError if any attempt timed out, else Unknown.
            return hdcDeviceInfo;
        }

        /// <summary>
        /// Native callback for GetHdcConnectInfo; the finally sets deviceInfoManualEvent on every
        /// path, including early returns and exceptions, so the waiting caller wakes at once
        /// instead of timing out.
        /// </summary>
        private int DeviceInfoCallback(string notifyType, string sid, string msgr)
        {
            int result = Fail;
            try
            {
                if (string.IsNullOrEmpty(msgr) || string.IsNullOrEmpty(sid))
                {
                    SystemLogHelper.WriteLogInfo("hlink sdk get hdc info failed：data is empty");
                    return Fail;
                }

                // Messages arrive hex-encoded and are decoded before the sid check and the JSON
                // parse.
                msgr = StringHelper.UnHex(msgr);

                // Case-insensitive match: only startService pushes are accepted.
                if (!ServiceIdByStartService.ToUpper().Equals(sid.ToUpper()))
                {
                    SystemLogHelper.WriteLogInfo("hlink sdk get hdc info failed：sid is not matched, sid = " + sid);
                    return Fail;
                }

                PushHdcConnectInfo data = msgr.ToObject<PushHdcConnectInfo>();
                if (data == null)
                {
                    SystemLogHelper.WriteLogInfo("hlink sdk get hdc info failed：data is null");
                    return Fail;
                }

                hdcDeviceInfo = data;
                // Copies the push's sid into its Encrypted part when that part is present.
                if (hdcDeviceInfo.Encrypted != null)
                {
                    hdcDeviceInfo.Encrypted.Sid = sid;
                }

                SystemLogHelper.WriteLogInfo($"hlink sdk get hdc info completed, result:{data.Code}, MatchId:{data.MatchId}", data.MatchId);
                result = Success;
            }
            catch (JsonReaderException jex)
            {
                result = Fail;
                SystemLogHelper.WriteErrorInfo("hlink sdk get hdc info json reader exception:", jex);
            }
            catch (Exception ex)
            {
                result = Fail;
                SystemLogHelper.WriteErrorInfo("hlink sdk get hdc info exception:", ex);
            }
            finally
            {
                deviceInfoManualEvent.Set();
            }

            return result;
        }

        /// <summary>
        /// 获取hdcs
        /// </summary>
        public List<HdcDeviceInfo> GetLoginAccountHdcsWithCallback(out RequestCode requestCode)
        {
            requestCode = RequestCode.Unknown;
            // Reset before the native call so that only the callback for this request releases the
            // wait.
            deviceListManualEvent.Reset();
            try
            {
                // Starts empty, so a timeout or exception returns no devices unless the callback
                // has already replaced the collection.
                HdcDeviceInfos = new ObservableCollection<HdcDeviceInfo>();
                int getHdcsResult = DllHilinkSvcImportCore.GetLoginAccountHdcsWithCallback(getHdcsInfoCallback);

                // A synchronous SVC_CALL_DEV_API_ERR returns the empty list at once instead of
                // waiting for a callback.
                if (getHdcsResult == (int)RequestCode.SVC_CALL_DEV_API_ERR)
                {
                    requestCode = RequestCode.SVC_CALL_DEV_API_ERR;
                    SystemLogHelper.WriteLogInfo("hlink sdk get account hdcs count 0,result:" + getHdcsResult);
                    return HdcDeviceInfos.ToList();
                }

                // The callback sets the event even when its parse fails, so Success here means the
                // callback ran, not that devices were found.
                if (!deviceListManualEvent.WaitOne(GET_HDC_RESETEVENT_TIME))
                {
                    requestCode = RequestCode.NetWorkError;
                    SystemLogHelper.WriteLogInfo("hlink sdk get login account hdcs timeout");
                }
                else
                {
                    requestCode = RequestCode.Success;
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("hlink sdk get login account hdcs exception:", ex);
            }

            return HdcDeviceInfos.ToList();
        }

        /// <summary>
        /// Native callback for the device list; returns the device count, or 0 for empty input, the
        /// literal text null or an error, and always sets deviceListManualEvent in the finally.
        /// </summary>
        private int GetHDCInfoFun(IntPtr jsonPtr)
        {
            try
            {
                string content = Marshal.PtrToStringAnsi(jsonPtr);
                if (string.IsNullOrEmpty(content) || content == "null")
                    return 0;

                // Device SN and id are also stored as SHA-256 hashes, product fields are converted
                // to UTF-8 and the device name is decoded from base64; the result is ordered by
                // DeviceStatus, highest first.
                var listHdcResults = StringHelper.FromJSON<List<HdcDeviceInfoSDK>>(content).Select(sdkDevice => new HdcDeviceInfo()
                {
                    ProductType = sdkDevice.ProductType,
                    Productid = sdkDevice.Productid,
                    ProductName = StringHelper.ConvertUTF8(sdkDevice.ProductName),
                    DeviceSN = StringHelper.GetSHA256HashFromString(sdkDevice.DeviceSN),
                    Deviceid = sdkDevice.Deviceid,
                    Deviceid_SHA = StringHelper.GetSHA256HashFromString(sdkDevice.Deviceid),
                    DeviceName = StringHelper.Convertbase64ToUTF8(sdkDevice.DeviceName),
                    DeviceStatus = sdkDevice.DeviceStatus,
                    Role = sdkDevice.Role,
                    MemberGroupStatus = StringHelper.ConvertUTF8(sdkDevice.MemberGroupStatus),
                    HomeType = sdkDevice.HomeType,
                }).OrderByDescending(item => item.DeviceStatus).ToList();

                // GetLoginAccountHdcsWithCallback reads this new collection once its wait ends.
                HdcDeviceInfos = DataSourceHelper.ConvertCollection(listHdcResults);

                SystemLogHelper.WriteLogInfo("hlink sdk get login account hdcs completed, device count:" + listHdcResults.Count());

                return listHdcResults.Count();
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("hlink sdk get login account hdcs callback exception:", ex);
            }
            finally
            {
                deviceListManualEvent.Set();
            }

            return 0;
        }

        /// <summary>
        /// 注册hdc事件通知SDK
        /// </summary>
        public int RegisterHdcEvtCallback(string notifyType, string serviceId, Action<string, string> action)
        {
            // The action is stored before the native registration and kept even if registration
            // fails; a second call for the same serviceId replaces the earlier action.
            EventActionMap[serviceId] = action;

            int result = 0;
            try
            {
                // Every registration of this kind shares deviceChangeCallback, which picks the
                // action by the sid inside each pushed service item.
                result = DllHilinkSvcImportCore.RegisterHdcEvtCallback(
                   notifyType,
                   serviceId,
                   deviceChangeCallback);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("register hdc disk change evt callback error:", ex);
                result = Fail;
            }
            // The native registration result is returned as-is, or Fail if the call threw.
            return result;
        }

        public int RegisterHdcEvtCallback(string notifyType, string serviceId)
        {
            int result = 0;
            try
            {
                SystemLogHelper.WriteLogInfo("register hdc evt callback:begin");
                // Pushes for this registration reach HdcEventFun, which routes them by sid.
                result = DllHilinkSvcImportCore.RegisterHdcEvtCallback(
                    notifyType,
                    serviceId,
                    hdcEventCallback);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("register hdc evt callback error:", ex);
                result = Fail;
            }
            return result;
        }

        /// <summary>
        /// Works like the two-argument RegisterHdcEvtCallback apart from its log text; each
        /// register method below also passes hdcEventCallback.
        /// </summary>
        public int RegisterHdcEvtDeviceStatusCallback(string notifyType, string serviceId)
        {
            int result = 0;
            try
            {
                result = DllHilinkSvcImportCore.RegisterHdcEvtCallback(
                    notifyType,
                    serviceId,
                    hdcEventCallback);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("register hdc evt callback error:", ex);
                result = Fail;
            }
            return result;
        }
        public int RegisterHdcEvtDeviceDeletedCallback(string notifyType, string serviceId)
        {
            int result = 0;
            try
            {
                result = DllHilinkSvcImportCore.RegisterHdcEvtCallback(
                    notifyType,
                    serviceId,
                    hdcEventCallback);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("register hdc evt device deleted callback error:", ex);
                result = Fail;
            }
            return result;
        }
        public int RegisterHdcEvtDeleteHomeDeviceCallback(string notifyType, string serviceId)
        {
            int result = 0;
            try
            {
                result = DllHilinkSvcImportCore.RegisterHdcEvtCallback(
                    notifyType,
                    serviceId,
                    hdcEventCallback);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("register hdc evt delete home device callback error:", ex);
                result = Fail;
            }
            return result;
        }
        public int RegisterHdcEvtMultiHome_deleteDeviceCallback(string notifyType, string serviceId)
        {
            int result = 0;
            try
            {
                result = DllHilinkSvcImportCore.RegisterHdcEvtCallback(
                    notifyType,
                    serviceId,
                    hdcEventCallback);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("register hdc evt multihome&delete device callback error:", ex);
                result = Fail;
            }
            return result;
        }
        public int RegisterHdcEvtMultiHome_deleteMemberCallback(string notifyType, string serviceId)
        {
            int result = 0;
            try
            {
                result = DllHilinkSvcImportCore.RegisterHdcEvtCallback(
                    notifyType,
                    serviceId,
                    hdcEventCallback);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("register hdc evt multihome error:", ex);
                result = Fail;
            }
            return result;
        }
        public int RegisterHdcEvtdeleteHomeMemberCallback(string notifyType, string serviceId)
        {
            int result = 0;
            try
            {
                result = DllHilinkSvcImportCore.RegisterHdcEvtCallback(
                    notifyType,
                    serviceId,
                    hdcEventCallback);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("delete home member callback error:", ex);
                result = Fail;
            }
            return result;
        }
        #endregion

        #region 回调函数
        /// <summary>
        /// 获取用户信息
        /// </summary>
        public UserAccount GetUserInfo()
        {
            // Starts as a default struct and is filled by reference by the native call.
            UserAccount UserInfo = default(UserAccount);
            DllAccountImportCore.GetAccountInfo(ref UserInfo);

            // Cached only when a token came back; see CacheGetUserInfo.
            CacheGetUserInfo(UserInfo);

            return UserInfo;
        }


        /// <summary>
        /// Native login callback; returns mesgType, or Fail if fetching user info, teardown or the
        /// subscriber throws.
        /// </summary>
        private int LoginFun(int mesgType, string result)
        {
            try
            {
                SystemLogHelper.WriteLogInfo("login back get account status:" + mesgType);
                if (LoginedStatusChanged != null)
                {

                    if (mesgType == (int)LoginType.ON_SIGN_IN)
                    {
                        GetUserInfo();
                    }
                    else if (mesgType == (int)LoginType.ON_SIGN_OUT)
                    {
                        // UnintCtx clears InitLogin, so the next Login runs InitCtx again.
                        UnintCtx();
                    }
                    LoginedStatusChanged(mesgType);
                }
                return mesgType;
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("login back error:", ex);
                return Fail;
            }
        }


        /// <summary>
        /// 缓存用户信息
        /// </summary>
        /// <param name="UserInfo"></param>
        private void CacheGetUserInfo(UserAccount UserInfo)
        {
            // An empty token leaves the cached user unchanged; otherwise the account is stored as
            // a SHA-256 hash of UserId instead of the raw id.
            if (!string.IsNullOrEmpty(UserInfo.Token))
            {
                CommonContext.Current.UserInfo.Token = UserInfo.Token;
                CommonContext.Current.UserInfo.Account = StringHelper.GetSHA256HashFromString(UserInfo.UserId);
                CommonContext.Current.UserInfo.UserName = StringHelper.ConvertUTF8(UserInfo.DisplayName);
                CommonContext.Current.UserInfo.UserImage = UserInfo.UserHeadPic;
            }

        }

        /// <summary>
        /// Routes by exact, case-sensitive sid: fileChange goes to PushFileChangeServiceFun and any
        /// of the six device notification names go to PushDeviceStatusFun; any other sid, empty
        /// input or an exception gives Fail.
        /// </summary>
        private int HdcEventFun(string notifyType, string sid, string msgr)
        {
            if (string.IsNullOrEmpty(msgr) || string.IsNullOrEmpty(sid))
                return Fail;

            try
            {
                msgr = StringHelper.UnHex(msgr);

                if (sid.Equals(ServiceIdByFileChange))
                {
                    return PushFileChangeServiceFun(notifyType, sid, msgr);
                }
                else if (sid.Equals(NotifyTypeByDeviceStatus)
                    || sid.Equals(NotifyTypeByDeviceDeleted)
                    || sid.Equals(NotifyTypeByDeleteHomeDevice)
                    || sid.Equals(NotifyTypeByMultiHome_deleteDevice)
                    || sid.Equals(NotifyTypeByMultiHome_deleteMember)
                    || sid.Equals(NotifyTypeBydeleteHomeMember))
                {
                    return PushDeviceStatusFun(notifyType, sid, msgr);
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("hilink sdk hdc event fun error:", ex);
            }

            return Fail;
        }

        private int PushFileChangeServiceFun(string notifyType, string sid, string msgr)
        {
            PushGeneralInfoModel infoModel = StringHelper.FromJSON<PushGeneralInfoModel>(msgr);

            // A missing model, empty services or missing device id gives Fail.
            if (infoModel == null || infoModel.Services == null || !infoModel.Services.Any() || string.IsNullOrEmpty(infoModel.DevId))
                return Fail;

            // Pushes for any device other than the connected one are ignored but still report
            // Success.
            if (!string.Equals(CommonContext.Current.HDCConnectInfo.HDCDevId, infoModel.DevId, StringComparison.OrdinalIgnoreCase))
            {
                return Success;
            }

            foreach (ServicesData item in infoModel.Services)
            {
                // Items without data are skipped, and so is every item while no user is connected.
                if (item.Data==null || item.Data.Data==null || string.IsNullOrEmpty(CommonContext.Current.HDCConnectInfo.User))
                    continue;
                // An item qualifies when its user is public_user or the connected user, compared
                // case-insensitively; each qualifying item sends one pipe message, so two matching
                // items send two.
                if (string.Equals(public_user, item.Data.Data.User, StringComparison.OrdinalIgnoreCase) || 
                    string.Equals(CommonContext.Current.HDCConnectInfo.User, item.Data.Data.User, StringComparison.OrdinalIgnoreCase))
                {

                    SystemLogHelper.WriteLogInfo("back hdc event fun > sid:" + sid + ",notifytype:" + notifyType);
                    if (sid == ServiceIdByFileChange)
                    {
                        GetPushGeneral(notifyType, msgr);
                    }

                }
            }
            return Success;
        }

        private int PushDeviceStatusFun(string notifyType, string sid, string msgr)
        {
            BodyModel bodyModel = StringHelper.FromJSON<BodyModel>(msgr);
            if (bodyModel == null)
                return Fail;

            // The sid is written into the model so one subscriber can tell the six notification
            // kinds apart; with no subscriber the push is dropped but still returns Success.
            if (HDCRemoveEventChanged != null)
            {
                bodyModel.Sid = sid;
                HDCRemoveEventChanged(bodyModel);
            }

            return Success;
        }

        public void GetPushGeneral(string notifyType, string msgr)
        {
            // Sends only the UI role value over the named sync pipe; neither argument is part of
            // the message.
            IPCHelper.IPCClientSend(@"\\.\pipe\MemoSpaceSyncPipe", (uint)PipeRole.UI);
        }
        #endregion

        #region 监听硬盘变化
        /// <summary>
        /// 硬盘变化事件回调
        /// </summary>
        /// <param name="notifyType"></param>
        /// <param name="sid"></param>
        /// <param name="msgr"></param>
        /// <returns></returns>
        private int HdcDeviceChangeEventFun(string notifyType, string sid, string msgr)
        {
            SystemLogHelper.WriteLogInfo("back hdc device change event fun:" + sid);
            // Unlike HdcEventFun, an empty sid is accepted here, because routing uses the sid
            // inside each service item.
            if (string.IsNullOrEmpty(msgr))
            {
                return Fail;
            }

            try
            {
                msgr = StringHelper.UnHex(msgr);

                // Expects a JSON object with a services array; a parse error returns Fail.
                JObject receiveInfo = JObject.Parse(msgr);
                if (receiveInfo == null || receiveInfo["services"] == null)
                    return Fail;
                // A missing devId makes HandleHdcDiskChangeInfo skip every item.
                string devId = receiveInfo["devId"]?.ToString();
                // services 为callback返回的list，据此通知分别回调
                foreach (JToken item in receiveInfo["services"])
                {
                    HandleHdcDiskChangeInfo(item, devId);
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("disk change info parse failed", ex);
                return Fail;
            }

            return Success;
        }
        /// <summary>
        /// 处理硬盘变更通知
        /// </summary>
        /// <param name="serviceItem"></param>
        private void HandleHdcDiskChangeInfo(JToken serviceItem, string devId)
        {
            //捕获不到异常会引起exitcode=-1073741819（访问冲突）
            if (serviceItem == null ||
                serviceItem["sid"] == null ||
                serviceItem["data"] == null ||
                devId == null)
            {
                return;
            }
            // Items whose sid has no registered action are dropped without a log entry.
            string serviceId = serviceItem["sid"].ToString();
            if (EventActionMap.ContainsKey(serviceId))
            {
                // Each action runs on the task pool, so this callback returns without waiting,
                // several actions may run at once, and an exception inside an action stays in its
                // task instead of reaching native code.
                Task.Factory.StartNew(() =>
                {
                    // The map is read again inside the task, so an action registered for this sid
                    // in the meantime is the one invoked.
                    EventActionMap[serviceId].Invoke(
                        devId,
                        serviceItem["data"].ToString()
                    );
                });
            }
        }
        #endregion
    }
    #endregion



}
