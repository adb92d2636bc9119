/*
 * Wraps the native account binding (DllAccountImportCore) and the native device-service binding
 * (DllHilinkSvcImportCore) behind one shared instance. Blocking queries pass a callback to native
 * code, then wait up to 10 seconds on a ManualResetEvent that the callback sets, and read the
 * result from a field the callback wrote (hdcDeviceInfo or HdcDeviceInfos). Pushed events arrive
 * as hex text; they are decoded with StringHelper.UnHex, parsed as JSON, and routed by sid to a
 * pipe message, to the HDCRemoveEventChanged handler, or to actions stored in EventActionMap. A
 * static InitLogin flag links LoginInit, Login and UnintCtx, so the account context is initialized
 * once until UnintCtx tears it down.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Recreation.CommonLibrary.EnumFile;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Recreation.CommonLibrary.Infrastructure;

namespace Recreation.CommonLibrary.SDK
{
    public class HilinkSDK
    {
        /// <summary>
        /// Created lazily by Instance; the constructor is public, so other instances can still be
        /// created directly.
        /// </summary>
        private static HilinkSDK _instance;

        public const string ServiceIdByFileChange = "fileChange";

        public const string ServiceIdByFileService = "fileService";

        public const string ServiceIdByStartService = "startService";

        public const string NotifyTypeByDeviceStatus = "deviceStatus";

        public const string NotifyTypeByDeviceDeleted = "deviceDeleted";

        public const string NotifyTypeByDeleteHomeDevice = "deleteHomeDevice";

        public const string NotifyTypeByMultiHome_deleteDevice = "multiHome_deleteDevice";

        public const string NotifyTypeByMultiHome_deleteMember = "multiHome_deleteMember";

        public const string NotifyTypeBydeleteHomeMember = "deleteHomeMember";

        public const string NotifyTypeByDeviceDataChanged = "deviceDataChanged";

        /// <summary>
        /// Static, so every thread that reaches the Instance getter contends on the same object.
        /// </summary>
        private static readonly object objLock = new object();                          //用于lock

        /// <summary>
        /// Reset by GetLoginAccountHdcsWithCallback before it asks for the device list, and set in
        /// the finally block of GetHDCInfoFun.
        /// </summary>
        private ManualResetEvent deviceListManualEvent;

        /// <summary>
        /// Pairs GetHdcConnectInfo with DeviceInfoCallback. Manual-reset events stay signaled until
        /// Reset is called, which is why callers reset before each request: otherwise a signal left
        /// over from an earlier reply would end the next wait at once.
        /// </summary>
        private ManualResetEvent deviceInfoManualEvent;

        /// <summary>
        /// 10000 ms, so each wait lasts up to 10 s; GetHdcConnectInfo can wait three times, about
        /// 30 s in the worst case.
        /// </summary>
        private const int GET_HDC_RESETEVENT_TIME = 10000;

        /// <summary>
        /// Compared against the status codes that native calls return; zero means success.
        /// </summary>
        public readonly int Success = 0;

        public const int Fail = -1;

        /// <summary>
        /// 3000 ms pause used between login retries and between context-init retries.
        /// </summary>
        private const int loginTryPostTiem = 3000;

        /// <summary>
        /// Caps the retries in Login and LoginInit and the attempts in GetHdcConnectInfo.
        /// </summary>
        private const int TRY_COUNT = 3;

        /// <summary>
        /// 登陆是否初始化
        /// </summary>
        private static Boolean InitLogin = false;

        /// <summary>
        /// 连接服务中心的信息
        /// </summary>
        private PushHdcConnectInfo hdcDeviceInfo;

        /// <summary>
        /// Compared case-insensitively with the user in file-change pushes; a match counts for any
        /// non-empty connected user.
        /// </summary>
        private const string public_user = "public_user";                    //public_user: 共享磁盘相关状态的user

        /// <summary>
        /// Each callback delegate is kept in a field for as long as the object lives, because a
        /// delegate handed to native code must stay reachable while that code may still call it.
        /// </summary>
        private LoginWithCallback loginWithCallback;

        private GetHdcsInfoCallback getHdcsInfoCallback;

        private HdcEventCallback hdcEventCallback;

        private HdcEventCallback hdcEventDeviceStatusCallback;

        private HdcEventCallback hdcEventDeviceDeletedCallback;

        private HdcEventCallback hdcEventDeleteHomeDeviceCallback;

        private HdcEventCallback hdcEventMultiHome_deleteDeviceCallback;

        private HdcEventCallback hdcEventMultiHome_deleteMemberCallback;

        private HdcEventCallback hdcEventdeleteHomeMemberCallback;

        /// <summary>
        /// When this is null, LoginFun takes no action and only returns the message type.
        /// </summary>
        public Action<int> LoginedStatusChanged;

        private HdcEventCallback hdcResetEventCallback;

        /// <summary>
        /// Raised by PushDeviceStatusFun with the parsed body, whose Sid is set to the sid of the
        /// push that triggered it.
        /// </summary>
        public Action<BodyModel> HDCRemoveEventChanged;

        /// <summary>
        /// Handed to native code by the overload of RegisterHdcEvtCallback that takes an action; it
        /// routes payloads to EventActionMap.
        /// </summary>
        private HdcEventCallback deviceChangeCallback;

        /// <summary>
        /// Double-checked locking: the first check skips the lock once the instance exists, and the
        /// second check, inside the lock, stops two threads that both saw null from each creating
        /// one.
        /// </summary>
        public static HilinkSDK Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                lock (objLock)
                {
                    if (_instance == null)
                    {
                        _instance = new HilinkSDK();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Replaced as a whole rather than edited: GetLoginAccountHdcsWithCallback sets it to an
        /// empty collection, and GetHDCInfoFun replaces it with the parsed list.
        /// </summary>
        public ObservableCollection<HdcDeviceInfo> HdcDeviceInfos { get; private set; }

        /// <summary>
        /// Maps a service id to the action run when a device-change payload carries that id in one
        /// of its "services" entries; the action receives the device id and the entry's data as
        /// text.
        /// </summary>
        public Dictionary<string, Action<string, string>> EventActionMap = new Dictionary<string, Action<string, string>>();

        /// <summary>
        /// Binds every callback field to its handler and creates both events in the unsignaled
        /// state, so the first wait blocks until a callback fires.
        /// </summary>
        public HilinkSDK()
        {
            loginWithCallback = this.LoginFun;

            hdcResetEventCallback = this.DeviceInfoCallback;

            getHdcsInfoCallback = this.GetHDCInfoFun;

            hdcEventCallback = this.HdcEventFun;

            hdcEventDeviceStatusCallback = this.HdcEventFun;

            hdcEventDeviceDeletedCallback = this.HdcEventFun;

            hdcEventDeleteHomeDeviceCallback = this.HdcEventFun;

            hdcEventMultiHome_deleteDeviceCallback = this.HdcEventFun;

            hdcEventMultiHome_deleteMemberCallback = this.HdcEventFun;

            hdcEventdeleteHomeMemberCallback = this.HdcEventFun;

            deviceChangeCallback = this.HdcDeviceChangeEventFun;

            deviceInfoManualEvent = new ManualResetEvent(false);
            deviceListManualEvent = new ManualResetEvent(false);
        }

        /// <summary>
        /// Serializes an object with name and description into JSON for the native call; returns
        /// the native status, or Fail if the call throws.
        /// </summary>
        public int SetLogoutDescription(string name, string description = "")
        {
            var initStatus = Fail;

            try
            {
                initStatus = DllAccountImportCore.SetLogoutDescription(StringHelper.ToJSON(new { name = name, description = description }));

                SystemLogHelper.WriteLogInfo("set log out description init status :" + initStatus);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteLogInfo("set log out description error:" + ex);
            }

            return initStatus;
        }

        /// <summary>
        /// Sets IsUserLogOut before any attempt, so the flag stays set even when every attempt
        /// fails. Makes up to four native calls, stopping at the first that returns Success.
        /// </summary>
        public int PullUpAccountCenter()
        {
            CommonContext.Current.IsUserLogOut = true;

            var initStatus = Fail;
            var tryCount = 4;  //启动账号中心的数字等级需要大于 PCSdkMgrImp 的死循环的 tryCount , 这个后续需要根据CPU核心数进行一定的参数调整，如果不改，启动有可能会失败

            try
            {
                for (var i = 0; i < tryCount; i++)
                {
                   initStatus = DllAccountImportCore.PullUpAccountCenter();

                    SystemLogHelper.WriteLogInfo(string.Format("pull up accountcenter init status: {0},repair count:{1}", initStatus, i));

                    if (initStatus == Success)
                    {
                        break;
                    }
                    // Runs after every failed attempt, the last one included, so four failures
                    // take about 4 s plus the time of the calls.
                    Thread.Sleep(1000);

                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("pull up accountcenter init status error:", ex);
            }

            return initStatus;
        }

        /// <summary>
        /// Returns Fail without calling LoginCallback when LoginInit fails; otherwise returns the
        /// status of the last login call.
        /// </summary>
        public int Login()
        {
            var loginStatus = Fail;

            try
            {
                var initStatus = LoginInit();

                if (initStatus != Success)
                {
                    SystemLogHelper.WriteErrorInfo("account sdk init :" + initStatus);
                    return loginStatus;
                }

                InitLogin = true;

                // Retries only while the result is PacakageNoValid: for example, three such
                // results mean three calls and three 3 s sleeps, and the loop ends with i equal to
                // 3.
                for (int i = 0; i < TRY_COUNT;)
                {
                    loginStatus = DllAccountImportCore.LoginCallback(this.loginWithCallback);

                    SystemLogHelper.WriteLogInfo("account sdk login result:" + loginStatus);

                    // Any other status, success or failure, ends the loop at once.
                    if (loginStatus != (int)RequestCode.PacakageNoValid)
                    {
                        break;
                    }

                    Thread.Sleep(loginTryPostTiem);

                    i++;

                    SystemLogHelper.WriteLogInfo(string.Format("account sdk login result : {0},count:{1}", loginStatus, i));
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("account sdk init login error:", ex);
            }

            return loginStatus;
        }

        /// <summary>
        /// 账号初始化
        /// </summary>
        /// <returns></returns>
        private int LoginInit()
        {
            // Starts at 0, which equals Success, so when InitLogin is already true neither InitCtx
            // nor the retry loop runs.
            var initStatus = 0;

            if (!InitLogin)
            {
                initStatus = DllAccountImportCore.InitCtx();
            }

            // After a failed first InitCtx, up to three more calls follow, each after a 3 s sleep:
            // at most four calls and 9 s of waiting.
            if (initStatus != Success)
            {
                for (int i = 0; i < TRY_COUNT;)
                {
                    Thread.Sleep(loginTryPostTiem);
                    initStatus = DllAccountImportCore.InitCtx();
                    i++;
                    SystemLogHelper.WriteLogInfo(string.Format("account sdk init : {0},count:{1}", initStatus, i));

                    if (initStatus == Success)
                    {
                        break;
                    }
                }

            }

            return initStatus;
        }

        /// <summary>
        /// Releases the account context, clears InitLogin, then stops the service. Exceptions are
        /// swallowed, so if the first native call throws, InitLogin stays true and PcHilinkSvcStop
        /// is not reached.
        /// </summary>
        public void UnintCtx()
        {
            try
            {
                DllAccountImportCore.UnintCtx();
                InitLogin = false;
                //销毁当前登录用户和这个连接的HDC链接
                DllHilinkSvcImportCore.PcHilinkSvcStop();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Makes up to three attempts and stops at the first reply with a non-empty MatchId.
        /// requestCode ends as Success on a match; as NetWorkError if any attempt timed out without
        /// a later match; and stays Unknown when every reply arrived but lacked a MatchId.
        /// </summary>
        public PushHdcConnectInfo GetHdcConnectInfo(string devId, out RequestCode requestCode)
        {
            requestCode = RequestCode.Unknown;

            var count = 0;

            do
            {
                try
                {
                    // Resetting first and storing a fresh empty object ensures that the MatchId
                    // check below sees only this attempt's reply.
                    deviceInfoManualEvent.Reset();
                    hdcDeviceInfo = new PushHdcConnectInfo();

                    DllHilinkSvcImportCore.GetHdcConnectInfoByCallback(devId, this.hdcResetEventCallback);

                    // On timeout the loop does not end; it goes on to the MatchId check and the
                    // next attempt.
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

            // Never null: on failure it is the empty object created for the last attempt, or a
            // parsed reply whose MatchId is empty.
            return this.hdcDeviceInfo;
        }

        /// <summary>
        /// 连接交换区中心的回调函数
        /// </summary>
        private int DeviceInfoCallback(string notifyType, string sid, string msgr)
        {
            var result = Fail;

            try
            {
                if (string.IsNullOrEmpty(msgr) || string.IsNullOrEmpty(sid))
                {
                    SystemLogHelper.WriteLogInfo("hlink sdk get hdc info failed：data is empty");
                    return Fail;
                }

                // Native code delivers the message hex-encoded; it must be decoded before parsing
                // as JSON.
                msgr = StringHelper.UnHex(msgr);

                // Compares against "startService" case-insensitively, so a sid of "STARTSERVICE"
                // is accepted.
                if (!ServiceIdByStartService.ToUpper().Equals(sid.ToUpper()))
                {
                    SystemLogHelper.WriteLogInfo("hlink sdk get hdc info failed：sid is not matched, sid = " + sid);
                    return Fail;
                }

                var deviceInfo = msgr.ToObject<PushHdcConnectInfo>();

                if (deviceInfo == null)
                {
                    SystemLogHelper.WriteLogInfo("hlink sdk get hdc info failed：data is null");
                    return Fail;
                }

                this.hdcDeviceInfo = deviceInfo;

                if (this.hdcDeviceInfo.Encrypted != null)
                {
                    this.hdcDeviceInfo.Encrypted.Sid = sid;
                }

                SystemLogHelper.WriteLogInfo(string.Format("hlink sdk get hdc info completed, result:{0}, MatchId:{1}", deviceInfo.Code, deviceInfo.MatchId), deviceInfo.MatchId);

                result = Success;
            }
            catch (JsonReaderException ex)
            {
                result = Fail;

                SystemLogHelper.WriteErrorInfo("hlink sdk get hdc info json reader exception:", ex);
            }
            catch (Exception ex)
            {
                result = Fail;

                SystemLogHelper.WriteErrorInfo("hlink sdk get hdc info exception:", ex);
            }
            finally
            {
                // Runs on every path, early returns included, so GetHdcConnectInfo wakes at once
                // instead of waiting the full 10 s after a rejected reply.
                this.deviceInfoManualEvent.Set();
            }

            return result;
        }

        /// <summary>
        /// Returns a copy of the device list and reports how the request ended through requestCode.
        /// </summary>
        public List<HdcDeviceInfo> GetLoginAccountHdcsWithCallback(out RequestCode requestCode)
        {
            requestCode = RequestCode.Unknown;

            this.deviceListManualEvent.Reset();

            try
            {
                // A new empty collection means a failed or timed-out call returns an empty list
                // rather than the previous one.
                this.HdcDeviceInfos = new ObservableCollection<HdcDeviceInfo>();

                var result = DllHilinkSvcImportCore.GetLoginAccountHdcsWithCallback(this.getHdcsInfoCallback);

                // This error code returns immediately, with no wait on the event.
                if (result == (int)RequestCode.SVC_CALL_DEV_API_ERR)
                {
                    requestCode = RequestCode.SVC_CALL_DEV_API_ERR;
                    SystemLogHelper.WriteLogInfo("hlink sdk get account hdcs count 0,result:" + result);
                    return this.HdcDeviceInfos.ToList();
                }

                // On timeout the method still returns whatever the collection holds; if an
                // exception is thrown, requestCode stays Unknown.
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

            return this.HdcDeviceInfos.ToList();
        }

        /// <summary>
        /// Native callback for the device list; it returns the device count to native code, and 0
        /// on empty input or on an exception.
        /// </summary>
        private int GetHDCInfoFun(IntPtr jsonPtr)
        {
            try
            {
                // PtrToStringAnsi returns null for a zero pointer, which the check below treats as
                // empty.
                string infoString = Marshal.PtrToStringAnsi(jsonPtr);

                // The literal text "null" is treated as no devices, leaving the empty collection
                // unchanged.
                if (!string.IsNullOrEmpty(infoString) && infoString != "null")
                {
                    // Each SDK record is mapped with its text fields decoded or hashed, then
                    // sorted by DeviceStatus in descending order.
                    var sdkHdcInfoModels = infoString.FromJSON<List<HdcDeviceInfoSDK>>().Select(sdkDevice => new HdcDeviceInfo
                        {
                            ProductType = sdkDevice.ProductType,

                            Productid = sdkDevice.Productid,

                            ProductName = sdkDevice.ProductName.ConvertUTF8(),

                            DeviceSN = sdkDevice.DeviceSN.GetSHA256HashFromString(),

                            Deviceid = sdkDevice.Deviceid,

                            Deviceid_SHA = sdkDevice.Deviceid.GetSHA256HashFromString(),

                            DeviceName = sdkDevice.DeviceName.Convertbase64ToUTF8(),

                            DeviceStatus = sdkDevice.DeviceStatus,

                            Role = sdkDevice.Role,

                            MemberGroupStatus = sdkDevice.MemberGroupStatus.ConvertUTF8(),

                            HomeType = sdkDevice.HomeType

                        }).OrderByDescending(item => item.DeviceStatus).ToList();

                    HdcDeviceInfos = sdkHdcInfoModels.ConvertCollection();

                    SystemLogHelper.WriteLogInfo("hlink sdk get login account hdcs completed, device count:" + sdkHdcInfoModels.Count());

                    return sdkHdcInfoModels.Count();
                }

                return 0;
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("hlink sdk get login account hdcs callback exception:", ex);
            }
            finally
            {
                // Signals the waiting GetLoginAccountHdcsWithCallback on every path, including
                // parse failures.
                this.deviceListManualEvent.Set();
            }

            return 0;
        }

        /// <summary>
        /// Stores the action under serviceId before registering, so it stays in the map even if
        /// registration fails; a later call with the same serviceId replaces it.
        /// </summary>
        public int RegisterHdcEvtCallback(string notifyType, string serviceId, Action<string, string> action)
        {
            EventActionMap[serviceId] = action;

            var result = 0;

            try
            {
                result = DllHilinkSvcImportCore.RegisterHdcEvtCallback(notifyType, serviceId, this.deviceChangeCallback);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("register hdc disk change evt callback error:", ex);

                result = Fail;
            }

            return result;
        }

        /// <summary>
        /// Registers hdcEventCallback, so pushes reach HdcEventFun, which routes them by sid.
        /// </summary>
        public int RegisterHdcEvtCallback(string notifyType, string serviceId)
        {
            var result = 0;

            try
            {
                SystemLogHelper.WriteLogInfo("register hdc evt callback:begin");

                result = DllHilinkSvcImportCore.RegisterHdcEvtCallback(notifyType, serviceId, this.hdcEventCallback);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("register hdc evt callback error:", ex);

                result = Fail;
            }

            return result;
        }

        /// <summary>
        /// Passes the same hdcEventCallback as RegisterHdcEvtCallback; this method and the similar
        /// ones below differ only in their log text.
        /// </summary>
        public int RegisterHdcEvtDeviceStatusCallback(string notifyType, string serviceId)
        {
            var result = 0;

            try
            {
                result = DllHilinkSvcImportCore.RegisterHdcEvtCallback(notifyType, serviceId, this.hdcEventCallback);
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
            var result = 0;

            try
            {
                result = DllHilinkSvcImportCore.RegisterHdcEvtCallback(notifyType, serviceId, this.hdcEventCallback);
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
            var result = 0;

            try
            {

                result = DllHilinkSvcImportCore.RegisterHdcEvtCallback(notifyType, serviceId, this.hdcEventCallback);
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
            var result = 0;

            try
            {
                result = DllHilinkSvcImportCore.RegisterHdcEvtCallback(notifyType, serviceId, this.hdcEventCallback);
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
            var result = 0;

            try
            {
                result = DllHilinkSvcImportCore.RegisterHdcEvtCallback(notifyType, serviceId, this.hdcEventCallback);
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
            var result = 0;

            try
            {
                result = DllHilinkSvcImportCore.RegisterHdcEvtCallback(notifyType, serviceId, this.hdcEventCallback);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("delete home member callback error:", ex);

                result = Fail;
            }

            return result;
        }

        /// <summary>
        /// Fills the account record from native code and caches it; the record is returned even
        /// when its token is empty and nothing was cached.
        /// </summary>
        public UserAccount GetUserInfo()
        {
            UserAccount useraccountInfo = new UserAccount();

            DllAccountImportCore.GetAccountInfo(ref useraccountInfo);

            CacheGetUserInfo(useraccountInfo);

            return useraccountInfo;
        }

        #region --private

        /// <summary>
        /// Native login callback; it runs its side effect before notifying LoginedStatusChanged and
        /// returns mesgType unchanged.
        /// </summary>
        private int LoginFun(int mesgType, string result)
        {
            try
            {
                SystemLogHelper.WriteLogInfo("login back get account status:" + mesgType);

                if (this.LoginedStatusChanged != null)
                {
                    // On sign-in, fetches the account so CommonContext is updated before
                    // subscribers are told.
                    if ((int)LoginType.ON_SIGN_IN == mesgType)
                    {
                        GetUserInfo();
                    }
                    else if (2 == mesgType) //关闭链接
                    {
                        this.UnintCtx();
                    }

                    this.LoginedStatusChanged(mesgType);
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
        /// 缓存登陆账户信息
        /// </summary>
        /// <returns></returns>
        private void CacheGetUserInfo(UserAccount UserInfo)
        {
            // The cache is updated only when a token is present; otherwise the previous values
            // stay.
            if (!string.IsNullOrEmpty(UserInfo.Token))
            {
                CommonContext.Current.UserInfo.Token = UserInfo.Token;
                // Stores the output of GetSHA256HashFromString rather than the raw user id.
                CommonContext.Current.UserInfo.Account = UserInfo.UserId.GetSHA256HashFromString();
                CommonContext.Current.UserInfo.UserName = UserInfo.DisplayName.ConvertUTF8();
                CommonContext.Current.UserInfo.UserImage = UserInfo.UserHeadPic;
            }
        }

        /// <summary>
        /// Entry point for every non-action registration; it returns Fail for empty input and for
        /// any sid it does not route.
        /// </summary>
        private int HdcEventFun(string notifyType, string sid, string msgr)
        {
            if (string.IsNullOrEmpty(msgr) || string.IsNullOrEmpty(sid))
            {
                return Fail;
            }

            try
            {
                msgr = StringHelper.UnHex(msgr);

                // Equals here is ordinal and case-sensitive, unlike the sid check in
                // DeviceInfoCallback.
                if (sid.Equals(ServiceIdByFileChange))
                {
                    return PushFileChangeServiceFun(notifyType, sid, msgr);
                }
                else if (sid.Equals(NotifyTypeByDeviceStatus) || sid.Equals(NotifyTypeByDeviceDeleted) || sid.Equals(NotifyTypeByDeleteHomeDevice) || sid.Equals(NotifyTypeByMultiHome_deleteDevice) || sid.Equals(NotifyTypeByMultiHome_deleteMember) || sid.Equals(NotifyTypeBydeleteHomeMember))
                {
                    // Device-status and deletion pushes are matched by comparing sid against the
                    // notify-type constants.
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
            PushGeneralInfoModel rdata = StringHelper.FromJSON< PushGeneralInfoModel>(msgr);
            if (rdata == null || rdata.Services == null || !rdata.Services.Any() || string.IsNullOrEmpty(rdata.DevId))
            {
                return Fail;
            }

            if (string.Equals(CommonContext.Current.HDCConnectInfo.HDCDevId, rdata.DevId, StringComparison.OrdinalIgnoreCase) == false)
            {
                // A push for another device counts as handled and is ignored.
                return Success;
            }

            foreach (ServicesData item in rdata.Services)
            {
                if (item.Data == null || item.Data.Data == null) continue;

                // Matches when the connected user is non-empty and the push user equals it or
                // "public_user", ignoring case: a connected user "u1" matches "U1" and
                // "public_user"; an empty connected user matches nothing.
                if (!string.IsNullOrEmpty(CommonContext.Current.HDCConnectInfo.User) && (string.Equals(public_user, item.Data.Data.User, StringComparison.OrdinalIgnoreCase) || string.Equals(CommonContext.Current.HDCConnectInfo.User, item.Data.Data.User, StringComparison.OrdinalIgnoreCase)))
                {
                    SystemLogHelper.WriteLogInfo($"back hdc event fun > sid:{sid },notifytype:{notifyType}");

                    if (sid == ServiceIdByFileChange)
                    {
                        // One pipe message is sent per matching service entry, so two matching
                        // entries send two messages.
                        GetPushGeneral(notifyType, msgr);
                    }
                }
            }

            return Success;
        }

        private int PushDeviceStatusFun(string notifyType, string sid, string msgr)
        {
            BodyModel pushInfo = StringHelper.FromJSON<BodyModel>(msgr);

            if (pushInfo == null)
            {
                return Fail;
            }

            if (this.HDCRemoveEventChanged != null)
            {
                // Overwrites any sid in the payload, so subscribers can tell which kind of push
                // raised the event.
                pushInfo.Sid = sid;

                this.HDCRemoveEventChanged(pushInfo);
            }

            // Returns Success even when no handler is attached.
            return Success;
        }

        public void GetPushGeneral(string notifyType, string msgr)
        {
                // Ignores both arguments: the message sent has role UI, a zero value and an empty
                // payload, so it carries no detail of the change.
                IPCHelper.IPCClientSend(@"\\.\pipe\MemoSpaceSyncPipe", (uint)PipeRole.UI, 0, String.Empty);
        }

        /// <summary>
        /// Routes each "services" entry of a device-change push to the action registered for its
        /// sid.
        /// </summary>
        private int HdcDeviceChangeEventFun(string notifyType, string sid, string msgr)
        {
            SystemLogHelper.WriteLogInfo("back hdc device change event fun:" + sid);

            if (string.IsNullOrEmpty(msgr))
            {
                return Fail;
            }

            try
            {
                msgr = StringHelper.UnHex(msgr);

                // JObject.Parse throws on text that is not a JSON object; the catch below turns
                // that into Fail.
                JObject jsonObject = JObject.Parse(msgr);

                if (jsonObject == null || jsonObject["services"] == null)
                {
                    return Fail;
                }

                // devId may be null here; in that case HandleHdcDiskChangeInfo returns early for
                // every entry.
                var devId = jsonObject["devId"]?.ToString();

                foreach (JToken serviceItem in jsonObject["services"])
                {
                    this.HandleHdcDiskChangeInfo(serviceItem, devId);
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("disk change info parse failed", ex);
                return Fail;
            }

            return Success;
        }

        private void HandleHdcDiskChangeInfo(JToken serviceItem, string devId)
        {
            // Entries without sid or data, or with no device id, are skipped silently.
            if (serviceItem == null || serviceItem["sid"] == null || serviceItem["data"] == null || devId == null)
            {
                return;
            }

            var sid = serviceItem["sid"].ToString();

            if (!this.EventActionMap.ContainsKey(sid))
            {
                return;
            }

            // Runs the action on the thread pool so the native callback returns without waiting;
            // an exception thrown by the action stays inside the task and does not reach this
            // method.
            Task.Factory.StartNew(() =>
            {
                this.EventActionMap[sid](devId, serviceItem["data"].ToString());
            });
        }

        #endregion
    }
}
