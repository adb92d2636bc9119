/*
 * Tracks whether the paired device can be reached, and whether the path is near (its own HTTP or
 * HTTPS address) or far (CommonContext.LocalHttpUrl, with a KcpServer tunnel that must be up).
 * Three one-shot timers drive the work: the heartbeat timer, a local network availability timer
 * and a device offline detect timer, each started only through helpers that check IsRunning. Each
 * heartbeat tick probes the known path. When the path is unknown, it refreshes device info through
 * the SDK and calls JudgeNetworkType, which may hand control to KcpServer open events before the
 * timer is armed again. Changes to NetworkType and IsDeviceConnected go through setters that
 * publish ExceptionChangedEvent messages and statistics counters, so Start must run before any
 * probing takes place.
 */
using MemoSpace.Events;
using MemoSpace.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Timers;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CommonLibrary.P2PCommunication;
using Recreation.CommonLibrary.SDK;
using Recreation.CommonLibrary.EnumFile;
using System.Threading.Tasks;

namespace MemoSpace.Core;

/// <summary>
/// 心跳探测业务
/// </summary>
public class HeartBeatServer
{
    #region 成员变量

    /// <summary>
    /// Backing field for Instance, created on first access.
    /// </summary>
    private static HeartBeatServer server;

    //默认间隔
    private const double DEFAULT_INTERVAL = 20000;
    //异常间隔
    private const double ABNORMAL_INTERVAL = 5000;
    //本地网络是否可用
    private bool isLocalNetworkAvailable = true;
    //网络可用性探测时间间隔
    private const double NETWORK_AVAILABILITY_INTERVAL = 3000;
    //近端连通性探测超时时间（ms）
    private const int NEAR_HEARTBEAT_TIMEOUT = 1000;
    //远端连通性探测超时时间（ms）
    private const int FAR_HEARTBEAT_TIMEOUT = 5000;
    //最大心跳重试次数
    private const int MAX_HB_FAILED_COUNT = 3;
    //本地网络检测的最大重试次数
    private const int MAX_LOCAL_HB_DETECT_COUNT = 2;
    //远端网络检测的最大重试次数
    private const int MAX_REMOTE_HB_DETECT_COUNT = 2;
    //延迟时间
    private const double DELAY_INTERVAL = 2000;
    //穿透连接的最大重试次数
    private const int MAX_KCP_RETRY_COUNT = 3;
    //设备下线探测间隔时间
    private const int DEVICE_OFFLINE_DETECT_INTERVAL = 5 * 60 * 1000;

    /// <summary>
    /// AutoReset is off, so each Elapsed runs once and the code must call StartHeartbeatTimer to
    /// schedule the next probe; the interval moves between DEFAULT (20 s), ABNORMAL (5 s) and DELAY
    /// (2 s).
    /// </summary>
    private System.Timers.Timer heartbeatTimer;
    /// <summary>
    /// Runs while the local network is down; being one-shot and not restarted by its handler, it
    /// fires once, 3 s after it is started.
    /// </summary>
    private System.Timers.Timer networkAvailabilityTimer;
    /// <summary>
    /// Polls for the device's return every 300000 ms (5 * 60 * 1000) while it is marked offline;
    /// its handler starts it again until GetDeviceInfo succeeds.
    /// </summary>
    private System.Timers.Timer deviceOfflineDetectTimer;
    //设备是否下线
    private bool isDeviceOffline;
    //心跳探测失败的次数
    private int heartbeatRetryCount;
    //穿透连接的次数
    private int kcpReconnectCount;
    //当前的网络类型
    private NetworkType networkType;
    /// <summary>
    /// 当前的网络类型
    /// </summary>
    public NetworkType NetworkType
    {
        get => networkType;
        private set
        {
            // Only a real change reaches OnNetworkTypeChanged, so setting the same value again has
            // no side effects.
            if (networkType != value)
            {
                NetworkType oldValue = networkType;
                networkType = value;
                OnNetworkTypeChanged(value, oldValue);
            }
        }
    }
    //设备连接状态，true为已连接，false为已断开连接
    private bool isDeviceConnected;
    /// <summary>
    /// 设备连接状态
    /// true为已连接，false为已断开连接（设备包含近端设备和远端设备）
    /// </summary>
    public bool IsDeviceConnected
    {
        get { return isDeviceConnected; }
        private set
        {
            // Only a real change calls OnDeviceConnectChanged; some code writes the
            // isDeviceConnected field directly to skip its publish and counter handling.
            if (isDeviceConnected != value)
            {
                bool oldValue = isDeviceConnected;
                isDeviceConnected = value;
                OnDeviceConnectChanged(value, oldValue);
            }
        }
    }
    /// <summary>
    /// 心跳探测业务是否已开启
    /// </summary>
    public bool IsRunning { get; private set; }
    #endregion

    #region 单例，单线程安全
    private static object lockObj = new object();
    public static HeartBeatServer Instance
    {
        get
        {
            // Fast path without the lock; the second null check inside the lock stops two threads
            // that both saw null from creating two instances.
            if (server != null)
                return server;

            lock (lockObj)
            {
                if (server == null)
                    server = new HeartBeatServer();
            }

            return server;
        }
    }
    #endregion

    #region 构造函数
    public HeartBeatServer()
    {
        //初始化心跳探测定时器
        heartbeatTimer = new System.Timers.Timer(DEFAULT_INTERVAL);
        // Timers are one-shot, so a tick cannot overlap the next one while a slow probe or
        // GetDeviceInfo is still running.
        heartbeatTimer.AutoReset = false;
        heartbeatTimer.Elapsed += HeartbeatTimer_Elapsed;

        //初始化网络可用性探测定时器
        networkAvailabilityTimer = new System.Timers.Timer(NETWORK_AVAILABILITY_INTERVAL);
        networkAvailabilityTimer.AutoReset = false;
        networkAvailabilityTimer.Elapsed += NetworkAvailabilityTimer_Elapsed;

        //初始化设备下线探测定时器
        deviceOfflineDetectTimer = new System.Timers.Timer(DEVICE_OFFLINE_DETECT_INTERVAL);
        deviceOfflineDetectTimer.AutoReset = false;
        deviceOfflineDetectTimer.Elapsed += DeviceOfflineDetectTimer_Elapsed;

        //本地网络可用性改变事件
        NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
        // ResetHeartBeatRetryEvent clears the failure count; ExceptionChangedEvent is also
        // published by this class, so its own messages come back to OnDeviceStatusChanged, which
        // ignores every code except DeviceOffline.
        MainContext.Current.EventAggregator.GetEvent<ResetHeartBeatRetryEvent>().Subscribe(OnHeartbeatRetryReset);
        MainContext.Current.EventAggregator.GetEvent<ExceptionChangedEvent>().Subscribe(OnDeviceStatusChanged);
    }
    #endregion

    #region 本地网络可用性改变处理
    private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs args)
    {
        // The flag is read by the heartbeat and availability handlers to pause probing while the
        // network is down.
        this.isLocalNetworkAvailable = args.IsAvailable;
        SystemLogHelper.WriteLogInfo("[hb]network availability changed！isAvailable：" + args.IsAvailable.ToString());

        if (this.isLocalNetworkAvailable)
        {
            //本地网络可用,不需要启动网络可用性探测，开启心跳探测
            StopNetworkAvailabilityTimer();
            // The interval is cut to 2 s before start, so the first probe after recovery comes
            // soon rather than after the normal 20 s.
            ChangeHeartbeatTimerInterval(DELAY_INTERVAL);
            StartHeartbeatTimer();
            // Publishes recovery of LocalNetworkException, pairing with the failure the
            // availability timer may have published.
            PublishExceptionMessage(ExceptionCode.LocalNetworkException, true);
        }
        else
        {
            //本地网络已断开，启动网络可用性探测，关闭心跳探测
            StartNetworkAvailabilityTimer();
            StopHeartbeatTimer();
            // Failures counted before the outage must not count toward the limit once the network
            // returns; Unknown forces full rediscovery on the next tick.
            heartbeatRetryCount = 0;
            NetworkType = NetworkType.Unknown;
            //本地网络已断开，且之前设备连接状态为已连接，则通知同步盘磁盘已断开（采用Task异步，确保通知消息可以推送UI，server不阻塞）
            if (IsDeviceConnected)
            {
                // The field is written directly, so OnDeviceConnectChanged does not publish
                // HeartBeatFailed; the duration counter that handler would close is closed by hand
                // on the next line.
                isDeviceConnected = false;
                BIDataCounter.TotalCount(false, "device_connect_duration");
                // The pipe send runs on a background task so this handler does not block while the
                // notice is delivered.
                Task.Factory.StartNew(() =>
                {
                    IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", (uint)PipeRole.UI, (uint)OpCode.NetworkOfflineFromUiToSyncDisk, string.Empty);
                });

                SystemLogHelper.WriteLogInfo("[hb]local network unavailable，notify syncdisk network offline");
            }
        }
    }
    #endregion

    #region 网络可用性探测

    /// <summary>
    /// 启动网络可用性探测定时器
    /// </summary>
    private void StartNetworkAvailabilityTimer()
    {
        // Does nothing while the server is stopped, so network changes cannot start probing before
        // Start.
        if (!networkAvailabilityTimer.Enabled && IsRunning)
            networkAvailabilityTimer.Start();
    }
    /// <summary>
    /// 停止网络可用性探测定时器
    /// </summary>
    private void StopNetworkAvailabilityTimer()
    {
        if (networkAvailabilityTimer.Enabled)
            networkAvailabilityTimer.Stop();
    }
    /// <summary>
    /// 网络可用性探测定时器的时间响应事件
    /// 本地网络仍不可用时，发布本地网络异常
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private void NetworkAvailabilityTimer_Elapsed(object? sender, ElapsedEventArgs args)
    {
        // Publishes the failure only if the network is still down when the single 3 s tick
        // arrives.
        if (!this.isLocalNetworkAvailable)
        {
            PublishExceptionMessage(ExceptionCode.LocalNetworkException, false);
        }
    }
    #endregion

    #region 心跳探测

    /// <summary>
    /// 开启心跳探测定时器
    /// </summary>
    private void StartHeartbeatTimer()
    {
        // The Enabled check keeps a running countdown from being restarted by repeated calls.
        if (!heartbeatTimer.Enabled && IsRunning)
            heartbeatTimer.Start();
    }
    /// <summary>
    /// 停止心跳探测定时器
    /// </summary>
    private void StopHeartbeatTimer()
    {
        if (heartbeatTimer.Enabled)
            heartbeatTimer.Stop();
    }
    /// <summary>
    /// 心跳探测定时器的时间响应事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private void HeartbeatTimer_Elapsed(object? sender, ElapsedEventArgs args)
    {
        // While paused, the tick only starts the timer again at its current interval, so probing
        // resumes within one interval once the condition clears.
        if (!isLocalNetworkAvailable || isDeviceOffline || !IsRunning)
        {
            StartHeartbeatTimer();
            return;
        }
        // A known near path is probed directly, with no device lookup.
        if (NetworkType.Near == this.NetworkType)
        {
            SendNearHeartBeat();
            StartHeartbeatTimer();
            return;
        }
        if (NetworkType.Far == this.NetworkType)
        {
            SendFarHeartBeat();
            StartHeartbeatTimer();
            return;
        }


        // With no known path, any tunnel is stopped before rediscovery begins.
        KcpServer.Instance.Stop(false);

        // GetDeviceInfo makes SDK calls; the checks that follow repeat the pause conditions,
        // because the network or device state may change while they run.
        if (GetDeviceInfo())
        {
          
            if (!isLocalNetworkAvailable || isDeviceOffline || !IsRunning)
            {
                StartHeartbeatTimer();
                return;
            }

            //查近端连通性，有响应，则为近端
            //查远端连通性，有响应，通知P2P穿透，查P2P穿透连通性，有响应，则为远端
            JudgeNetworkType();
        }
        else
        {
            // Device lookup failed: failure is published and a new attempt is made in 2 s.
            PublishExceptionMessage(ExceptionCode.HeartBeatFailed, false);
            ChangeHeartbeatTimerInterval(DELAY_INTERVAL);
            StartHeartbeatTimer();
        }
    }

    /// <summary>
    /// 改变心跳定时器的间隔时间
    /// </summary>
    /// <param name="interval"></param>
    private void ChangeHeartbeatTimerInterval(double interval)
    {
        //相同的间隔时间，不修改，避免定时器重置
        if (interval < 0 || heartbeatTimer.Interval == interval)
            return;

        //如果定时器已经开启，则重置定时器间隔时间
        bool oldIsEnabled = heartbeatTimer.Enabled;
        // Stopping before the assignment and starting again afterward makes the new interval count
        // from this moment when the timer was running; a stopped timer stays stopped.
        if (oldIsEnabled)
            heartbeatTimer.Stop();

        heartbeatTimer.Interval = interval;

        if (oldIsEnabled)
            heartbeatTimer.Start();
    }

    /// <summary>
    /// 近端心跳探测
    /// 如果近端心跳成功，则恢复，设备连接状态为连接
    /// 如果近端心跳失败，则重试，连续失败超过3次，设备连接状态为断开
    /// 心跳探测超时时间是1000ms
    /// </summary>
    private void SendNearHeartBeat()
    {
        // Success resets the failure count and returns to the 20 s pace.
        if (DetectNearHeartBeat(NEAR_HEARTBEAT_TIMEOUT))
        {
            heartbeatRetryCount = 0;
            IsDeviceConnected = true;
            NetworkType = NetworkType.Near;
            ChangeHeartbeatTimerInterval(DEFAULT_INTERVAL);
            return;
        }

        // Failures 1, 2 and 3 keep the count at or below 3 and probe again in 5 s; the fourth
        // makes it 4 > 3, so disconnection is declared and the next tick, after 2 s, goes through
        // rediscovery.
        heartbeatRetryCount++;
        if (heartbeatRetryCount > MAX_HB_FAILED_COUNT)
        {
            heartbeatRetryCount = 0;
            IsDeviceConnected = false;
            NetworkType = NetworkType.Unknown;
            ChangeHeartbeatTimerInterval(DELAY_INTERVAL);
            return;
        }
        ChangeHeartbeatTimerInterval(ABNORMAL_INTERVAL);
    }


    private bool DetectNearHeartBeat(int timeout = NEAR_HEARTBEAT_TIMEOUT)
    {
        // The address and credentials are read on every call, so values refreshed by GetDeviceInfo
        // take effect on the next probe.
        string baseAddress = GetNearHeartBeatUrl();
        string session = CommonContext.Current.HDCConnectInfo.Session;
        string token = CommonContext.Current.HDCConnectInfo.Token;
        WebExceptionStatus? status = null;
        HttpStatusCode? code = null;
        // status and code stay null unless HeartBeat caught a WebException.
        bool result = HeartBeat(baseAddress, timeout, session, token, ref status, ref code);
        if (!result)
        {
            SystemLogHelper.WriteLogInfo($"[hb]detect near heartbeat failed！webstatus = {(status.HasValue ? status.ToString() : "null")}, httpstatus = {(code.HasValue ? code.ToString() : "null")}");
        }
        return result;
    }


    private string GetNearHeartBeatUrl()
    {
        string baseAddress = string.Empty;
        //安全模式
        if (CommonContext.Current.HDCConnectInfo.SafeMode == SafeMode.Safe.GetHashCode())
        {
            // Safe mode uses the HTTPS address; any other SafeMode value uses the plain HTTP one.
            baseAddress = CommonContext.Current.HDCConnectInfo.HttpsUrl;
        }
        //非安全模式
        else
        {
            baseAddress = CommonContext.Current.HDCConnectInfo.HttpUrl;
        }

        return baseAddress;
    }

    /// <summary>
    /// 远端心跳探测
    /// 远端心跳在线，则恢复心跳，设备连接状态为连接
    /// 远端心跳离线，如果穿透未连接，则设备连接状态为断开
    /// 穿透已连接时重试探测，连续失败超过3次，设备连接状态为断开
    /// </summary>
    private void SendFarHeartBeat()
    {
        if (DetectFarHeartBeat(FAR_HEARTBEAT_TIMEOUT))
        {
            // A recovery is reported only if failures came before it.
            if (heartbeatRetryCount > 0)
                BIDataCounter.ReportHeartBeat(true);

            heartbeatRetryCount = 0;
            IsDeviceConnected = true;
            NetworkType = NetworkType.Far;
            ChangeHeartbeatTimerInterval(DEFAULT_INTERVAL);
            return;
        }

        heartbeatRetryCount++;
        // Without a connected tunnel, the first far failure declares disconnection at once;
        // retries are spent only while the tunnel is up.
        if (KcpServer.Instance.Status != KcpStatus.Connected)
        {
            heartbeatRetryCount = 0;
            IsDeviceConnected = false;
            NetworkType = NetworkType.Unknown;
            ChangeHeartbeatTimerInterval(DELAY_INTERVAL);
            return;
        }

        // Same limit as the near path: the fourth consecutive failure with the tunnel up gives
        // count 4 > 3, which disconnects and reports the heartbeat failure.
        if (heartbeatRetryCount > MAX_HB_FAILED_COUNT)
        {
            heartbeatRetryCount = 0;
            IsDeviceConnected = false;
            NetworkType = NetworkType.Unknown;
            ChangeHeartbeatTimerInterval(DELAY_INTERVAL);
            BIDataCounter.ReportHeartBeat(false);
            return;
        }
        ChangeHeartbeatTimerInterval(ABNORMAL_INTERVAL);
    }

    private bool DetectFarHeartBeat(int timeout = FAR_HEARTBEAT_TIMEOUT)
    {
        string baseAddress = GetFarHeartBeatUrl();
        string session = CommonContext.Current.HDCConnectInfo.Session;
        string token = CommonContext.Current.HDCConnectInfo.Token;

        WebExceptionStatus? status = null;
        HttpStatusCode? code = null;
        bool result = HeartBeat(baseAddress, timeout, session, token, ref status, ref code);
        if (!result)
        {
            SystemLogHelper.WriteLogInfo($"[hb]detect far heartbeat failed. webstatus = {(status.HasValue ? status.ToString() : "null")}, httpstatus = {(code.HasValue ? code.ToString() : "null")}");
        }
        return result;
    }

    private string GetFarHeartBeatUrl()
    {
        // Far probes go to CommonContext.LocalHttpUrl instead of the device addresses in
        // HDCConnectInfo.
        return CommonContext.Current.LocalHttpUrl;
    }

    /// <summary>
    /// 发送心跳请求，返回设备是否响应成功
    /// </summary>
    /// <param name="baseAddress"></param>
    /// <param name="session"></param>
    /// <param name="token"></param>
    /// <param name="status"></param>
    /// <param name="code"></param>
    /// <returns></returns>
    private bool HeartBeat(string baseAddress, int timeout, string session, string token, ref WebExceptionStatus? status, ref HttpStatusCode? code)
    {
        bool success = false;
        HttpWebResponse? response = null;
        // Every probe, near or far, hits the same path under the chosen base address.
        string url = $"{baseAddress}/access/heartBeat";
        try
        {
            HttpWebRequest request = CreateWebRequest(url, timeout, session, token);
            // HttpWebRequest throws WebException for non-success HTTP statuses and for timeouts,
            // so the OK check here covers the remaining responses.
            response = (HttpWebResponse)request.GetResponse();
            if (response != null && response.StatusCode == HttpStatusCode.OK)
            {
                using (StreamReader streamReader = new StreamReader(response.GetResponseStream()!))
                {
                    string result = streamReader.ReadToEnd();
                    JToken jObject = JToken.Parse(result);
                    // Success requires a JSON body whose "code" is 0; an unparsable body or a
                    // missing field throws into the general catch, which leaves status and code
                    // null.
                    success = (int)jObject["code"] == 0 ? true : false;
                }
            }
        }
        catch (WebException e)
        {
            status = e.Status;
            // code is set only when the server sent a response; timeouts and refused connections
            // leave it null, and the Check and Is methods rely on that difference.
            code = e.Response != null ? ((HttpWebResponse)e.Response).StatusCode : (HttpStatusCode?)null;
        }
        catch (Exception e)
        {
            success = false;
            SystemLogHelper.WriteErrorInfo("heart beat exception", e);
        }
        finally
        {
            // The response is closed on every path so the kept-alive connection is released.
            if (response != null)
                response.Close();
        }

        return success;
    }

    /// <summary>
    /// 创建远程访问请求
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    private HttpWebRequest CreateWebRequest(string url, int timeout, string session, string token)
    {
        HttpWebRequest? request = null;
        //安全模式
        if (CommonContext.Current.HDCConnectInfo.SafeMode == SafeMode.Safe.GetHashCode())
        {
            // Safe mode builds the request through CAHelper.CAHttpWebRequest; other modes use a
            // plain WebRequest.
            request = CAHelper.CAHttpWebRequest(url);
        }
        //非安全模式
        else
        {
            request = (HttpWebRequest)WebRequest.Create(url);
        }

        request.Method = "Get";
        // The timeout is in milliseconds: 1000 for near probes and 5000 for far ones.
        request.Timeout = timeout;
        request.ContentType = "text/html;charset=UTF-8";
        request.KeepAlive = true;
        request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        // The session goes as cookie ID and the token as its own header.
        request.Headers.Add(HttpRequestHeader.Cookie, "ID=" + session);
        request.Headers.Add("Token", token);

        return request;
    }

    #endregion

    #region 发布近端、远端、唤醒3个状态的事件
    private void OnNetworkTypeChanged(NetworkType newType, NetworkType oldType)
    {
        //根据当前的网络环境，获取通信类型，来保证界面缩略图的通信类型
        CommonContext.Current.CommunicationType = (newType == NetworkType.Far) ? CommunicationType.RemoteInternet : CommunicationType.LocalNetwork;
        SystemLogHelper.WriteLogInfo($"network changed！from {oldType} to {newType}");
    }
    #endregion

    #region 设备连接与断开处理
    /// <summary>
    /// Runs on each real change of IsDeviceConnected: a connect clears the offline flag,
    /// HeartBeatFailed is published with IsRecover equal to the new state, and the connection
    /// duration counter is started or closed.
    /// </summary>
    private void OnDeviceConnectChanged(bool newValue, bool oldValue)
    {
        //如果设备连接状态变化为连接时，将设备的下线状态变更为false
        if (newValue)
            isDeviceOffline = false;

        //发布心跳异常或恢复的消息
        PublishExceptionMessage(ExceptionCode.HeartBeatFailed, newValue);

        //统计设备连接时长
        if (newValue)
            BIDataCounter.TotalCount(true, "device_connect_duration");
        else
            BIDataCounter.TotalCount(false, "device_connect_duration");
    }

    /// <summary>
    /// isResolve becomes IsRecover: true announces recovery from the given code, false announces
    /// the fault.
    /// </summary>
    private void PublishExceptionMessage(ExceptionCode code, bool isResolve)
    {
        ExceptionMessage exceptionMessage = new ExceptionMessage
        {
            Code = code,
            IsRecover = isResolve
        };
        MainContext.Current.EventAggregator.GetEvent<ExceptionChangedEvent>().Publish(exceptionMessage);
    }
    #endregion

    #region 获取设备列表
    /// <summary>
    /// 心跳自动获取账号下设备，并更新设备连接信息
    /// </summary>
    /// <returns></returns>
    private bool GetDeviceInfo()
    {
        RequestCode requestCode = default;
        // Fetches the devices under the logged-in account; an empty or null list counts as
        // failure.
        List<HdcDeviceInfo>? deviceList = HilinkSDK.Instance.GetLoginAccountHdcsWithCallback(out requestCode);

        if (deviceList == null || deviceList.Count == 0)
        {
            return false;
        }

        // The device is matched by the serial number already held in HDCConnectInfo.
        HdcDeviceInfo? currentDeviceInfo = deviceList.FirstOrDefault(ele => ele.DeviceSN == CommonContext.Current.HDCConnectInfo.DeviceSN);

        if (currentDeviceInfo == null)
        {
            SystemLogHelper.WriteLogInfo("[hb]can not find device！please check device is ok.");

            return false;
        }
        if (string.IsNullOrEmpty(currentDeviceInfo.Deviceid))
        {
            SystemLogHelper.WriteLogInfo("[hb]device's id is empty");

            return false;
        }

        RequestCode requestCode2 = default;
        PushHdcConnectInfo? pushHdcConnectInfo = HilinkSDK.Instance.GetHdcConnectInfo(currentDeviceInfo.Deviceid, out requestCode2);

        // Per its own comment, this check returns false when the device is powered off; it runs
        // before the null check of pushHdcConnectInfo.
        if (!HDCExceptionHandler.CheckDevicePower(pushHdcConnectInfo)) //监测设备是否关机
        {
            return false;
        }
        if (pushHdcConnectInfo == null || string.IsNullOrEmpty(pushHdcConnectInfo.MatchId))
        {
            SystemLogHelper.WriteLogInfo("[hb]get device info failed, matchId is empty!");
            return false;
        }
        //更新设备连接信息
        CommonFunHelper.Current.SetHDCConnectInfo(pushHdcConnectInfo, currentDeviceInfo.Deviceid, CommonContext.Current.HDCConnectInfo.DeviceSN, CommonContext.Current.HDCConnectInfo.Role.ToString());
        return true;
    }
    #endregion

    #region 判断网络类型
    /// <summary>
    /// 探测成功，则确认近端，
    /// kcp已连接，则确认远端
    /// kcp连接中，与kcp相关的状态维持不变，此处断开心跳定时器，注册kcp连接结果的监听事件，等待连接结果。
    /// kcp连接已断开，此处启动kcp连接，断开心跳定时器，注册kcp连接结果的监听事件，等待连接结果。
    /// </summary>
    private void JudgeNetworkType()
    {
        //启动KCP服务，与PC端已建立心跳，将KCP连接的原因标识为心跳请求
        KcpServer.Instance.Start(ReqMode.Heartbeat);
        // Starts the detection duration counter; each path that ends discovery closes it, either
        // here or in the KCP handlers.
        BIDataCounter.SingleCount(true, "local_detect_duration");
        //近端设备
        if (IsNearNetwork())
        {
            // Near confirmed: the tunnel is not needed, so it is stopped again.
            heartbeatRetryCount = 0;
            IsDeviceConnected = true;
            NetworkType = NetworkType.Near;
            BIDataCounter.SingleCount(false, "local_detect_duration");
            KcpServer.Instance.Stop(false);
            ChangeHeartbeatTimerInterval(DEFAULT_INTERVAL);
            StartHeartbeatTimer();
            return;
        }

        //识别为远端
        kcpReconnectCount = 0;
        // Tunnel already up: a far probe decides. If the probe passes while already connected,
        // only the else branch runs and the next tick comes in 2 s.
        if (KcpServer.Instance.Status == KcpStatus.Connected)
        {
            if (IsFarNetwork() && !IsDeviceConnected)
            {
                heartbeatRetryCount = 0;
                IsDeviceConnected = true;
                NetworkType = NetworkType.Far;
                ChangeHeartbeatTimerInterval(DEFAULT_INTERVAL);
            }
            else
            {
                ChangeHeartbeatTimerInterval(DELAY_INTERVAL);
            }
            BIDataCounter.SingleCount(false, "local_detect_duration");
            StartHeartbeatTimer();
            return;
        }
        // Tunnel still connecting: the handlers are attached and the method returns without
        // starting the timer, so heartbeats resume only from OnKcpSessionOpened or
        // OnKcpSessionFailed.
        if (KcpServer.Instance.Status == KcpStatus.Connecting)
        {
            KcpServer.Instance.OpenSuccessed += OnKcpSessionOpened;
            KcpServer.Instance.OpenFailed += OnKcpSessionFailed;
            return;
        }

        //启动Kcp建连，确定设备是近端还是远端
        kcpReconnectCount++;
        //注册Kcp连接时的状态变更事件
        KcpServer.Instance.OpenSuccessed += OnKcpSessionOpened;
        // Handlers are attached before Start so an immediate open result is not missed; the
        // heartbeat timer stays stopped until one of them runs.
        KcpServer.Instance.OpenFailed += OnKcpSessionFailed;

        KcpServer.Instance.Start(ReqMode.Heartbeat);
    }

    /// <summary>
    /// Each handler first detaches both, so one open attempt triggers one handling.
    /// </summary>
    private void OnKcpSessionOpened(object? sender, EventArgs args)
    {
        //注销Kcp连接时的状态变更事件
        KcpServer.Instance.OpenSuccessed -= OnKcpSessionOpened;
        KcpServer.Instance.OpenFailed -= OnKcpSessionFailed;
        BIDataCounter.ReportP2P(true);
        // The tunnel is open, but the device counts as connected only if the far probe answers.
        if (IsFarNetwork() && !IsDeviceConnected)
        {
            heartbeatRetryCount = 0;
            IsDeviceConnected = true;
            NetworkType = NetworkType.Far;
            ChangeHeartbeatTimerInterval(DEFAULT_INTERVAL);
        }
        else
        {
            if (!IsDeviceConnected)
            {
                PublishExceptionMessage(ExceptionCode.HeartBeatFailed, false);
            }
            ChangeHeartbeatTimerInterval(DELAY_INTERVAL);
        }
        BIDataCounter.SingleCount(false, "local_detect_duration");
        StartHeartbeatTimer();
    }

    /// <summary>
    /// Counting from 1 after JudgeNetworkType's attempt, failures give 2 and 3, which retry, then 4
    /// &gt; 3, which gives up; from the Connecting branch the count starts at 0, so three retries
    /// are made.
    /// </summary>
    private void OnKcpSessionFailed(object? sender, EventArgs args)
    {
        KcpServer.Instance.OpenSuccessed -= OnKcpSessionOpened;
        KcpServer.Instance.OpenFailed -= OnKcpSessionFailed;

        kcpReconnectCount++;
        //如果设备还未连接，且穿透连接的次数不超过3次，则重连穿透
        if (!IsDeviceConnected && kcpReconnectCount <= MAX_KCP_RETRY_COUNT)
        {
            KcpServer.Instance.OpenSuccessed += OnKcpSessionOpened;
            KcpServer.Instance.OpenFailed += OnKcpSessionFailed;
            KcpServer.Instance.Start(ReqMode.Heartbeat);
        }
        else
        {
            // Giving up reports the P2P failure and starts heartbeats again, so a later tick
            // restarts discovery.
            BIDataCounter.ReportP2P(false);
            //首次连接设备报出穿透失败的异常
            if (!IsDeviceConnected)
            {
                PublishExceptionMessage(ExceptionCode.HeartBeatFailed, false);
            }
            BIDataCounter.SingleCount(false, "local_detect_duration");
            StartHeartbeatTimer();
        }
    }
    #endregion
     
    #region 重置心跳探测计数
    /// <summary>
    /// Clears consecutive failures when another component publishes ResetHeartBeatRetryEvent.
    /// </summary>
    private void OnHeartbeatRetryReset()
    {
        heartbeatRetryCount = 0;
    }
    #endregion
     

    #region 设备下线与上线处理
    /// <summary>
    /// Only DeviceOffline messages act here: recovery resumes heartbeats in 2 s; going offline
    /// stops heartbeats and starts the five-minute polling.
    /// </summary>
    private void OnDeviceStatusChanged(ExceptionMessage model)
    {
        if (model.Code != ExceptionCode.DeviceOffline)
            return;

        if (model.IsRecover)
        {
            isDeviceOffline = false;
            StopDeviceDetectTimer();
            SystemLogHelper.WriteLogInfo("[hb]device is from offline to online");
            //启用心跳
            ChangeHeartbeatTimerInterval(DELAY_INTERVAL);
            StartHeartbeatTimer();
        }
        else
        {
            // The field is written directly to skip OnDeviceConnectChanged, and the duration
            // counter is closed by hand; NetworkType Unknown forces rediscovery after recovery.
            isDeviceOffline = true;
            heartbeatRetryCount = 0;
            isDeviceConnected = false;
            BIDataCounter.TotalCount(false, "device_connect_duration");
            NetworkType = NetworkType.Unknown;
            StartDeviceDetectTimer();
            //停止心跳
            StopHeartbeatTimer();
            SystemLogHelper.WriteLogInfo("[hb]device is from online to offline");
        }
    }
    #endregion

    #region 设备下线探测处理
    /// <summary>
    /// 响应探测设备下线的定时器
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private void DeviceOfflineDetectTimer_Elapsed(object sender, ElapsedEventArgs args)
    {
        // A successful device lookup counts as coming back online.
        if (GetDeviceInfo())
        {
            ExceptionMessage model = new ExceptionMessage
            {
                Code = ExceptionCode.DeviceOffline,
                IsRecover = true
            };
            // Reuses the recovery branch: clears the offline flag, stops this timer and schedules
            // a heartbeat in 2 s.
            OnDeviceStatusChanged(model);
        }
        else
        {
            StartDeviceDetectTimer();
        }
    }

    private void StartDeviceDetectTimer()
    {
        // Does nothing while stopped, which ends the polling loop after Stop.
        if (!deviceOfflineDetectTimer.Enabled && IsRunning)
            deviceOfflineDetectTimer.Start();
    }
    private void StopDeviceDetectTimer()
    {
        if (deviceOfflineDetectTimer.Enabled)
            deviceOfflineDetectTimer.Stop();
    }
    #endregion

    #region 开启、关闭心跳探测
    /// <summary>
    /// 开启心跳探测
    /// </summary>
    public void Start()
    {
        // Repeated calls are ignored, so the config handler is attached only once.
        if (IsRunning)
            return;

        IsRunning = true;

        //监听配置修改事件
        CommonFunHelper.Current.ConfigChanged += OnConfigChanged;

        // The first probe comes after the current interval, which is 20 s on a fresh instance.
        StartHeartbeatTimer();
    }
    /// <summary>
    /// 关闭心跳探测
    /// </summary>
    public void Stop()
    {
        if (!IsRunning)
            return;

        // Clearing IsRunning makes every start helper do nothing, so no timer is started again
        // after this.
        IsRunning = false;

        //取消监听配置修改事件
        CommonFunHelper.Current.ConfigChanged -= OnConfigChanged;

        StopHeartbeatTimer();
    }
    #endregion

    #region 探测公开方法
    /// <summary>
    /// Public near probe: full success marks the device connected; an HTTP error status still means
    /// the device answered, so the type is set to Near and true is returned without changing the
    /// connection state.
    /// </summary>
    public bool CheckNearNetwork(int timeout = NEAR_HEARTBEAT_TIMEOUT)
    {
        string baseAddress = GetNearHeartBeatUrl();
        string session = CommonContext.Current.HDCConnectInfo.Session;
        string token = CommonContext.Current.HDCConnectInfo.Token;
        WebExceptionStatus? status = null;
        HttpStatusCode? code = null;
        bool result = HeartBeat(baseAddress, timeout, session, token, ref status, ref code);
        if (result)
        {
            IsDeviceConnected = true;
            NetworkType = NetworkType.Near;
        }
        else
        {
            if (code.HasValue)
            {
                NetworkType = NetworkType.Near;
                result = true;
            }
            SystemLogHelper.WriteLogInfo($"[hb]check near network failed. webstatus = {(status.HasValue ? status.ToString() : "null")}, httpstatus = {(code.HasValue ? code.ToString() : "null")}");
        }
        return result;
    }

    /// <summary>
    /// Far counterpart of CheckNearNetwork: full success marks the device connected, and an HTTP
    /// error status still sets Far and returns true.
    /// </summary>
    public bool CheckFarNetwork(int timeout = FAR_HEARTBEAT_TIMEOUT)
    {
        string baseAddress = GetFarHeartBeatUrl();
        string session = CommonContext.Current.HDCConnectInfo.Session;
        string token = CommonContext.Current.HDCConnectInfo.Token;
        WebExceptionStatus? status = null;
        HttpStatusCode? code = null;
        bool result = HeartBeat(baseAddress, timeout, session, token, ref status, ref code);
        if (result)
        {
            IsDeviceConnected = true;
            NetworkType = NetworkType.Far;
        }
        else
        {
            if (code.HasValue)
            {
                NetworkType = NetworkType.Far;
                result = true;
            }
            SystemLogHelper.WriteLogInfo($"[hb]check far network failed！webstatus = {(status.HasValue ? status.ToString() : "null")}, httpstatus = {(code.HasValue ? code.ToString() : "null")}");
        }
        return result;
    }

    /// <summary>
    /// memospace局域网/PC端远程访问
    /// 判断是否是近端网络
    /// 连通任意一个文件管理网络地址
    /// </summary>
    /// <param name="count">探测次数</param>
    /// <returns>是否是近端网络</returns>
    public bool IsNearNetwork(int count = MAX_LOCAL_HB_DETECT_COUNT)
    {
        // Counts below 1 are raised to 1, so at least one probe is made.
        if (count < 1)
            count = 1;

        bool result = false;
        // With the default count of 2 and a 1000 ms timeout, the worst case is about 2 s; the loop
        // ends after the first success or any HTTP status.
        for (int i = 0; i < count; i++)
        {
            if (result)
                break;

            string? baseAddress = GetNearHeartBeatUrl();
            string session = CommonContext.Current.HDCConnectInfo.Session;
            string token = CommonContext.Current.HDCConnectInfo.Token;
            WebExceptionStatus? status = null;
            HttpStatusCode? code = null;
            result = HeartBeat(baseAddress, NEAR_HEARTBEAT_TIMEOUT, session, token, ref status, ref code);
            if (!result)
            {
                if (code.HasValue)
                    result = true;
                SystemLogHelper.WriteLogInfo($"[hb]check near network failed. webstatus = {(status.HasValue ? status.ToString() : "null")}, httpstatus = {(code.HasValue ? code.ToString() : "null")}");
            }
        }

        return result;
    }
    /// <summary>
    /// memospace局域网/PC端远程访问
    /// 判断是否是远端网络
    /// 连通任意一个文件管理网络地址
    /// </summary>
    /// <param name="count">探测次数</param>
    /// <returns>是否是远端网络</returns>
    public bool IsFarNetwork(int count = MAX_REMOTE_HB_DETECT_COUNT)
    {
        // Same clamping and loop as IsNearNetwork, but with 5000 ms per attempt, so the default
        // two attempts can take about 10 s.
        if (count < 1)
            count = 1;

        bool result = false;
        for (int i = 0; i < count; i++)
        {
            if (result)
                break;

            string? baseAddress = GetFarHeartBeatUrl();
            string session = CommonContext.Current.HDCConnectInfo.Session;
            string token = CommonContext.Current.HDCConnectInfo.Token;
            WebExceptionStatus? status = null;
            HttpStatusCode? code = null;
            result = HeartBeat(baseAddress, FAR_HEARTBEAT_TIMEOUT, session, token, ref status, ref code);
            if (!result)
            {
                if (code.HasValue)
                    result = true;
                SystemLogHelper.WriteLogInfo($"[hb]check far network failed！webstatus = {(status.HasValue ? status.ToString() : "null")}, httpstatus = {(code.HasValue ? code.ToString() : "null")}");
            }
        }

        return result;
    }
    #endregion

    #region 用户配置修改后的处理
    /// <summary>
    /// Sent only while connected; the payload is the JSON form of the current SyncPath built by
    /// SetModelToJson.
    /// </summary>
    private void OnConfigChanged(object? sender, EventArgs args)
    {
        if (IsDeviceConnected)
        {
            SystemLogHelper.WriteLogInfo("[hb]config changed，update to sync disk");
            //通知同步盘，配置已修改
            IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", (uint)PipeRole.UI, (uint)OpCode.ConfigChanged, CommonFunHelper.Current.SetModelToJson(MainContext.Current.SetData.SyncPath));
        }
    }
    #endregion
}
