/*
 * Runs one peer-to-peer KCP channel. Start hands the work to a background task: CreateChannel
 * initializes the context, fetches a token, registers a session listener and allocates a local
 * tunnel id, and in BY_HDC mode it then asks for a tunnel to the device address read from the
 * connect URLs. KcpContext events drive the rest. The channel becomes Connected only after both
 * the tunnel-created and session-opened callbacks have arrived; the proxy server then starts and
 * stale tunnels are deleted. Open failures, a remote session close and the 25-second creation
 * timer call Stop, which resets the shared flags and tears down the session and tunnels.
 */
using MemoSpace.Helpers;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.P2PCommunication;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace MemoSpace.Core
{
    /// <summary>
    /// Outgoing frames carry a 6-byte header: remote tid, channel type, socket id, a zero byte, and
    /// the payload length as two bytes, high then low. Incoming frames are routed by their type
    /// byte.
    /// </summary>
    public class KcpServer : IDisposable
    {
        private static KcpServer _instance;
        /// <summary>
        /// Serializes CheckSessionAccess so that only one detect round uses detects and detectEvent
        /// at a time.
        /// </summary>
        private static readonly object objDetectLock = new object();
        /// <summary>
        /// Guards creation of the shared instance in Instance.
        /// </summary>
        private static readonly object objLock = new object();

        /// <summary>
        /// Number of attempts in GetP2pToken. Each failed attempt is followed by a 1 s sleep.
        /// </summary>
        private const int MAX_TOKEN_RETRY_COUNT = 2;
        /// <summary>
        /// Number of attempts in AllocLocalTunnelId. It is also the count of no-retry failures that
        /// makes that method free the context.
        /// </summary>
        private const int MAX_LOCAL_TID_RETRY_COUNT = 2;
        /// <summary>
        /// Attempts per old tunnel in DeleteOldTunnels, with no delay between them.
        /// </summary>
        private const int MAX_TUNNEL_DELETE_RETRY_COUNT = 2;
        /// <summary>
        /// RetryPostTunnelInfo gives up and reports failure once tunnelCreateRetryCount passes this
        /// value. The count is shared by every retrying error code.
        /// </summary>
        private const int MAX_TUNNEL_CREATE_RETRY_COUNT = 20;
        private const int DELAY_TIME_1S = 1000;
        private const int DETECT_TIME_OUT = 3000;
        private const int MAX_DETECT_COUNT = 3;
        /// <summary>
        /// Interval of timeoutTimer in milliseconds (25 s). The timer is armed only for BY_HDC
        /// starts.
        /// </summary>
        private const double CREATE_CHANNEL_TIMEOUT = 25000;
        private const string P2PWorkPath = "workpath";
        private const string P2PCertPath = "certpath";
        private const string P2PCertFileName = "rootcert.pem";

        /// <summary>
        /// Signalled from OnKcpStreamAccepted whenever a detect key echoes back. CheckSessionAccess
        /// waits on it.
        /// </summary>
        private ManualResetEvent detectEvent;
        /// <summary>
        /// This flag and isTunnelCreateSuccessed are the two halves that OnSessionOpenSuccessed
        /// needs before it moves the channel to Connected; the callbacks may arrive in either
        /// order. Stop clears both.
        /// </summary>
        private bool isSessionOpened;
        private bool isTunnelCreateSuccessed;
        private int tunnelCreateRetryCount;
        /// <summary>
        /// Backoff delays in ms, indexed by retry count and clamped by GetTunnelCreateDelayTime.
        /// Retry 3 waits 2000 ms, and retry 6 or higher waits 4000 ms.
        /// </summary>
        private readonly int[] TUNNEL_CREATE_RETRY_INTERVAL = new int[] { 1000, 1000, 1000, 2000, 2000, 2000, 4000 };
        /// <summary>
        /// Detect keys still waiting for their echo. Matching echoes remove their entry, so the
        /// remaining count measures how many were lost.
        /// </summary>
        private List<string> detects;
        /// <summary>
        /// The device address is stored so that Stop and DeleteOldTunnels can call TunnelDelete
        /// with the same values used to create the tunnel.
        /// </summary>
        private string deviceId = string.Empty;
        private string deviceIp = string.Empty;
        private string devicePort = string.Empty;
        private System.Timers.Timer timeoutTimer;

        /// <summary>
        /// 获取实例
        /// </summary>
        public static KcpServer Instance
        {
            get
            {
                // Fast path without taking the lock once the instance exists.
                if (null != _instance)
                {
                    return _instance;
                }

                lock (objLock)
                {
                    // Checked again inside the lock so that two threads racing past the first
                    // check still create only one instance.
                    if (null == _instance)
                    {
                        _instance = new KcpServer();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public KcpServer()
        {
            //初始化
            this.detects = new List<string>();
            // Created unsignalled, so the first WaitOne blocks until an echo or the timeout.
            this.detectEvent = new ManualResetEvent(false);

            this.timeoutTimer = new System.Timers.Timer();
            // Fires once per arming. StartTimeoutTimer starts it again for each BY_HDC Start.
            this.timeoutTimer.AutoReset = false;
            this.timeoutTimer.Interval = CREATE_CHANNEL_TIMEOUT;
            this.timeoutTimer.Elapsed += OnCreateChannelTimeout;

            // 实例化KCP通道
            this.KcpContext = new KcpContext();
            // Dispose unsubscribes exactly this set of handlers.
            this.KcpContext.TunnelCreateFailed += this.OnTunnelCreateFailed;
            this.KcpContext.TunnelCreateSuccessed += this.OnTunnelCreateSuccessed;
            this.KcpContext.KcpSessionClosed += this.OnKcpSessionClosed;
            this.KcpContext.KcpSessionOpened += this.OnKcpSessionOpened;
            this.KcpContext.KcpSessionExpired += this.OnKcpSessionExpired;
            this.KcpContext.KcpStreamAccepted += this.OnKcpStreamAccepted;
        }

        //通道建立成功
        public event EventHandler<EventArgs> OpenSuccessed;
        //通道建立失败
        public event EventHandler<KcpFaiedEventArgs> OpenFailed;
        //KCP连接上下文
        public KcpContext KcpContext { get; private set; }
        //KCP创建模式
        public ReqMode Mode { get; private set; }
        //KCP连接状态
        public KcpStatus Status { get; private set; }

        /// <summary>
        /// 主控建立KCP通道
        /// </summary>
        /// <param name="mode">通道模式</param>
        public void Start(ReqMode mode)
        {
            // Mode is written before the early return below, so a repeated Start while connecting
            // still replaces the mode that later callbacks check.
            this.Mode = mode;

            if (ReqMode.BY_HDC == mode)
            {
                // The timer is armed before the status check. If it is already running it is left
                // alone and its 25 s window is not restarted.
                this.StartTimeoutTimer();
            }
            
            // Stops a second CreateChannel run from starting while one is in progress or after
            // connecting.
            if (KcpStatus.Connecting == this.Status || KcpStatus.Connected == this.Status)
            {
                return;
            }

            this.Status = KcpStatus.Connecting;
            SystemLogHelper.WriteLogInfo("[p2p]create channel begin");
            // Start returns at once; the outcome is reported through OpenSuccessed or OpenFailed,
            // which are raised only in BY_HDC mode.
            Task.Factory.StartNew(() =>
            {
                CreateChannel();
            });
        }

        /// <summary>
        /// 停止
        /// </summary>
        /// <param name="stopByRemote">是否被远端驱动</param>
        public void Stop(bool stopByRemote = false)
        {
            // Calling Stop again on a stopped channel does nothing.
            if (KcpStatus.Init == this.Status)
            {
                return;
            }

            #region 重置状态

            // Status is set to Init first because retry loops, the delayed tunnel retry and the
            // open callbacks all check for Init and bail out.
            this.Status = KcpStatus.Init;
            this.Mode = ReqMode.NONE;
            this.tunnelCreateRetryCount = 0;
            this.isSessionOpened = false;
            this.isTunnelCreateSuccessed = false;
            this.KcpContext.ResetState();
            this.KcpContext.ResetEvent();
            this.StopTimeoutTimer();

            Task.Factory.StartNew(() =>
            {
                P2PProxyServer.Instance.Stop();
            });

            // The session pointer and tid are read before teardown, because the branches below
            // remove or free them.
            IntPtr ptrSession = this.KcpContext.GetValue(KcpDataType.LOCAL_PTR_KCP);
            string rawLocalTid = this.KcpContext.GetValue(KcpDataType.LOCAL_TUNNEL_ID);
            #endregion

            #region 停止KCP

            // On a remote close the whole context is freed in the background, and the unmanaged
            // session block is released here.
            if (stopByRemote)
            {
                Task.Factory.StartNew(() =>
                {
                    this.KcpContext.Free();
                });

                if (ptrSession != IntPtr.Zero)
                {
                    // The entry is removed before the memory is freed, so a later GetValue cannot
                    // return the freed pointer.
                    this.KcpContext.RemoveValue(KcpDataType.LOCAL_PTR_KCP);
                    Marshal.FreeHGlobal(ptrSession);
                }

                // Blocks the calling thread, the session-closed callback on the shown path, for 2
                // s before the tunnel delete below.
                Thread.Sleep(2000);
            }
            else
            {
                // On a local stop the session is closed explicitly, and the listener registered
                // under SD is removed.
                if (ptrSession != IntPtr.Zero)
                {
                    this.KcpContext.CloseSession(ptrSession);
                }

                string localSD = this.KcpContext.GetValue(KcpDataType.SD);

                if (!string.IsNullOrEmpty(localSD))
                {
                    this.KcpContext.RemoveSessionListener(localSD);
                }
            }

            #endregion

            #region 删除端口

            // Deletes the current tunnel with the device address captured when it was created.
            if (!string.IsNullOrEmpty(rawLocalTid))
            {
                this.KcpContext.TunnelDelete(rawLocalTid, this.deviceId, this.deviceIp, this.devicePort);
            }

            #endregion

            #region 清理端口

            // Leftover tunnels from earlier attempts are deleted on a background task so that Stop
            // does not wait for them.
            List<string> localTids = this.KcpContext.GetOldLocalTids();

            if (localTids != null && localTids.Count > 0)
            {
                Task.Factory.StartNew(() =>
                {
                    this.DeleteOldTunnels(localTids);
                });
            }

            #endregion
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Unsubscribes first, so callbacks raised while the context is freed do not reach this
            // object.
            if (null != this.KcpContext)
            {
                this.KcpContext.TunnelCreateFailed -= this.OnTunnelCreateFailed;
                this.KcpContext.TunnelCreateSuccessed -= this.OnTunnelCreateSuccessed;
                this.KcpContext.KcpSessionClosed -= this.OnKcpSessionClosed;
                this.KcpContext.KcpSessionOpened -= this.OnKcpSessionOpened;
                this.KcpContext.KcpSessionExpired -= this.OnKcpSessionExpired;
                this.KcpContext.KcpStreamAccepted -= this.OnKcpStreamAccepted;
                this.KcpContext.Free();
                this.KcpContext.Dispose();
            }
        }

        /// <summary>
        /// Sends MAX_DETECT_COUNT (3) detect frames, each carrying a unique key, and waits up to 3
        /// s for echoes. It returns true when at least one key has come back, for example 3 sent
        /// and 1 echoed leaves a count of 2, which is below 3. It returns false on an invalid tid
        /// or an exception.
        /// </summary>
        public bool CheckSessionAccess()
        {
            string rawKCPRemoteTid = this.KcpContext.GetValue(KcpDataType.REMOTE_TUNNEL_ID);

            byte remoteTid;

            // The remote tid must parse as a byte, 0 to 255, because it fills header byte 0.
            if (string.IsNullOrEmpty(rawKCPRemoteTid) || !byte.TryParse(rawKCPRemoteTid, out remoteTid))
            {
                SystemLogHelper.WriteKcpInfo("[p2p]check session access failed！remote tid is invalid");

                return false;
            }

            bool result = false;
            IntPtr ptrSession = this.KcpContext.GetValue(KcpDataType.LOCAL_PTR_KCP);

            lock (objDetectLock)
            {
                try
                {
                    // The event is reset before new keys are added, so a signal left from an
                    // earlier round cannot end this wait early.
                    this.detectEvent.Reset();
                    this.detects.Clear();
                    this.detects.AddRange(this.GenerateDetectString());

                    for (int i = 0; i < this.detects.Count; i++)
                    {
                        // The length is turned into a 16-character binary string split into high
                        // and low bytes. A 300-character key gives 0000000100101100, so byte 4 is
                        // 1 and byte 5 is 44.
                        string rawlength = Convert.ToString(this.detects[i].Length, 2).PadLeft(16, '0');
                        byte[] headers = new byte[6];
                        headers[0] = remoteTid;                                 //序号
                        headers[1] = (byte)P2PChannelType.KC_DETECT;            //类型
                        headers[2] = 0;                                         //连接编号
                        headers[3] = 0;                                         //包尾n个字节
                        headers[4] = Convert.ToByte(rawlength.Substring(0, 8), 2);//包尾Bits1
                        headers[5] = Convert.ToByte(rawlength.Substring(8, 8), 2);//包尾Bits1
                        byte[] datas = Encoding.UTF8.GetBytes(this.detects[i]);
                        byte[] totalBytes = new byte[headers.Length + datas.Length];
                        Buffer.BlockCopy(headers, 0, totalBytes, 0, headers.Length);
                        Buffer.BlockCopy(datas, 0, totalBytes, headers.Length, datas.Length);

                        P2PSDK.RfcSessionSendStream(ptrSession, totalBytes, (uint)totalBytes.Length);
                    }

                    // The WaitOne result is ignored; the outcome comes from how many keys are
                    // still listed. The wait ends on the first echo or after 3 s.
                    this.detectEvent.WaitOne(DETECT_TIME_OUT);
                    result = this.detects.Count < MAX_DETECT_COUNT;
                }
                catch (Exception ex)
                {
                    SystemLogHelper.WriteErrorInfo("[p2p]check session access exception", ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Asks the remote side to close socket sid using a header-only frame with zero length
        /// bytes. It is sent only while Connected with a valid session and tid; the send result is
        /// not checked.
        /// </summary>
        public void CloseRemoteSocket(int sid)
        {
            if (KcpStatus.Connected != this.Status)
            {
                return;
            }

            IntPtr ptrSession = this.KcpContext.GetValue(KcpDataType.LOCAL_PTR_KCP);

            if (ptrSession == IntPtr.Zero)
            {
                SystemLogHelper.WriteKcpInfo("[p2p]close remote socket failed！the session pointer is null");
                return;
            }

            string rawKCPRemoteTid = this.KcpContext.GetValue(KcpDataType.REMOTE_TUNNEL_ID);

            byte remoteTid;

            if (string.IsNullOrEmpty(rawKCPRemoteTid) || !byte.TryParse(rawKCPRemoteTid, out remoteTid))
            {
                SystemLogHelper.WriteKcpInfo("[p2p]send data to kcp failed！remote tid is invalid");

                return;
            }

            try
            {
                byte[] headers = new byte[6];
                headers[0] = remoteTid;                                 //序号
                headers[1] = (byte)P2PChannelType.TC_REQ_CLOSE_SOCKET;  //类型
                // Only the low 8 bits of sid fit, so 300 is sent as 44.
                headers[2] = (byte)sid;                                 //连接编号
                headers[3] = 0;                                         //包尾n个字节
                headers[4] = 0;                                         //包尾Bits1
                headers[5] = 0;                                         //包尾Bits1

                P2PSDK.RfcSessionSendStream(ptrSession, headers, (uint)headers.Length);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("[p2p]close remote socket exception:", ex);
            }
        }

        /// <summary>
        /// Returns false when the channel is not Connected, the pointer or tid is missing, the copy
        /// throws, or the send returns non-zero. An empty payload returns true without sending
        /// anything.
        /// </summary>
        public bool SendToKcp(P2PChannelType type, int sid, byte[] datas, int length)
        {
            if (null == this.KcpContext || KcpStatus.Connected != this.Status)
            {
                return false;
            }

            if (null == datas || 0 == length)
            {
                SystemLogHelper.WriteKcpInfo("[p2p]send data to kcp failed！datas is empty");

                return true;
            }

            IntPtr ptrSession = this.KcpContext.GetValue(KcpDataType.LOCAL_PTR_KCP);

            if (ptrSession == IntPtr.Zero)
            {
                SystemLogHelper.WriteKcpInfo("[p2p]send data to kcp failed！the session pointer is null");
                return false;
            }

            string rawKCPRemoteTid = this.KcpContext.GetValue(KcpDataType.REMOTE_TUNNEL_ID);

            byte remoteTid;

            if (string.IsNullOrEmpty(rawKCPRemoteTid) || !byte.TryParse(rawKCPRemoteTid, out remoteTid))
            {
                SystemLogHelper.WriteKcpInfo("[p2p]send data to kcp failed！remote tid is invalid");

                return false;
            }

            int ret = -1;

            try
            {
                // The length is split into two header bytes as in CheckSessionAccess, which fits
                // lengths up to 65535.
                string rawlength = Convert.ToString(length, 2).PadLeft(16, '0');
                byte[] headers = new byte[6];
                headers[0] = remoteTid;                                 //序号
                headers[1] = (byte)type;                                //类型
                headers[2] = (byte)sid;                                 //连接编号
                headers[3] = 0;                                         //包尾n个字节
                headers[4] = Convert.ToByte(rawlength.Substring(0, 8), 2);//包尾Bits1
                headers[5] = Convert.ToByte(rawlength.Substring(8, 8), 2);//包尾Bits1
                byte[] totalBytes = new byte[headers.Length + length];
                Buffer.BlockCopy(headers, 0, totalBytes, 0, headers.Length);
                // Only the first length bytes of datas are framed. If length exceeds datas.Length,
                // BlockCopy throws and the method returns false.
                Buffer.BlockCopy(datas, 0, totalBytes, headers.Length, length);

                ret = P2PSDK.RfcSessionSendStream(ptrSession, totalBytes, (uint)totalBytes.Length);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("[p2p]send data to kcp exception", ex);
            }

            // ret keeps -1 after an exception, so only a send that returns 0 counts as success.
            return ret == 0;
        }

        /// <summary>
        /// Initializes the context with the work folder and the root certificate file, both under
        /// the application root. Returns false when there is no context.
        /// </summary>
        public bool Initialize()
        {
            string appRootPath = Path.Combine(CommonContext.CommonPathItem.AppRootPath, P2PWorkPath);
            string certPath = Path.Combine(CommonContext.CommonPathItem.AppRootPath, P2PCertPath, P2PCertFileName);

            if (null == this.KcpContext)
            {
                return false;
            }

            return this.KcpContext.Initialize(appRootPath, certPath);
        }

        /// <summary>
        /// 建立KCP通道
        /// </summary>
        private void CreateChannel(bool isRefetch = false)
        {
            // Each step must succeed before the next one runs. A failure resets Status to Init and
            // calls OnSessionOpenFailed, which stops the channel. isRefetch is true only on the
            // retry started by OnTunnelCreateFailed, and it forces a new token and a new tid.
            try
            {
                if (!this.KcpContext.IsKcpInitialize && !this.Initialize())
                {
                    this.Status = KcpStatus.Init;
                    this.OnSessionOpenFailed();

                    return;
                }

                if (!this.GetP2pToken(isRefetch))
                {
                    this.Status = KcpStatus.Init;
                    this.OnSessionOpenFailed();

                    return;
                }

                // Listener registration runs concurrently and is not awaited. If it fails,
                // RegisterListener itself stops the channel.
                Task.Factory.StartNew(() =>
                {
                    return this.RegisterListener();
                });

                if (!this.AllocLocalTunnelId(isRefetch))
                {
                    this.Status = KcpStatus.Init;
                    this.OnSessionOpenFailed();

                    return;
                }

                // BY_KCP mode ends once the local tid is allocated. It drops back to Init without
                // creating a tunnel.
                if (ReqMode.BY_KCP == this.Mode)
                {
                    this.Status = KcpStatus.Init;

                    return;
                }

                // The device address is stored in fields for later TunnelDelete calls in Stop and
                // DeleteOldTunnels.
                this.deviceId = CommonContext.Current.HDCConnectInfo.HDCDevId;
                this.deviceIp = GetIp();
                this.devicePort = GetPort();

                // The outcome arrives later through the TunnelCreateSuccessed or
                // TunnelCreateFailed events.
                this.TunnelCreate(this.deviceId, this.deviceIp, this.devicePort);
            }
            catch (Exception ex)
            {
                // This path only resets Status. It neither calls Stop nor raises OpenFailed.
                this.Status = KcpStatus.Init;
                SystemLogHelper.WriteErrorInfo("[p2p]create channel exception", ex);
            }
        }

        private bool GetP2pToken(bool isRefetch = false)
        {
            bool result = false;
            int retry = 0;

            // Stops early when Stop has set Init, returning false without trying. Two failures
            // cost 2 s of sleep, since the sleep also follows the last attempt.
            while (retry < MAX_TOKEN_RETRY_COUNT && KcpStatus.Init != this.Status)
            {
                result = this.KcpContext.GetP2pToken(isRefetch);

                if (result)
                {
                    break;
                }

                retry++;
                Thread.Sleep(DELAY_TIME_1S);
            }

            return result;
        }

        private bool RegisterListener()
        {
            // Registration happens once per context state, so a refetch reuses an existing
            // listener.
            if (ReqState.SUCCESSED == this.KcpContext.RegSessionListenerState)
            {
                return true;
            }

            string sd = this.KcpContext.GetValue(KcpDataType.SD);

            bool result = this.KcpContext.RegisterSessionListener(sd);

            if (!result)
            {
                this.Status = KcpStatus.Init;
                this.OnSessionOpenFailed();
            }

            return result;
        }

        private void RemoveListener()
        {
            // Removes the listener only if registration succeeded and SD is not empty.
            if (ReqState.SUCCESSED != this.KcpContext.RegSessionListenerState)
            {
                return;
            }

            string sd = this.KcpContext.GetValue(KcpDataType.SD);

            if (!string.IsNullOrEmpty(sd))
            {
                this.KcpContext.RemoveSessionListener(sd);
            }
        }

        private bool AllocLocalTunnelId(bool isRefetch = false)
        {
            // Without a refetch, a tid already allocated is reused.
            if (!isRefetch && ReqState.SUCCESSED == this.KcpContext.AllocTunnelIdState)
            {
                return true;
            }

            bool result = false;
            int retry = 0;
            string localSD = this.KcpContext.GetValue(KcpDataType.SD);
            int failedCount = 0;

            while (retry < MAX_LOCAL_TID_RETRY_COUNT && KcpStatus.Init != this.Status)
            {
                bool noRetry = false;

                result = this.KcpContext.AllocLocalTunnelId(localSD, ref noRetry);

                if (result)
                {
                    break;
                }

                // noRetry is set by the context on a failed attempt. Only when both attempts
                // report it does the block below free the context.
                if (noRetry)
                {
                    failedCount++;
                }

                retry++;
                Thread.Sleep(DELAY_TIME_1S);
            }

            if (failedCount >= MAX_LOCAL_TID_RETRY_COUNT)
            {
                //分配连续2次失败的情况下，主动清理上下文，释放硬件资源
                SystemLogHelper.WriteLogInfo("[p2p]alloc tunnel id failed twice，free it");
                // Frees the context after two no-retry failures, then waits 2 s. The method still
                // returns false, so CreateChannel stops the channel.
                this.KcpContext.Free();
                Thread.Sleep(2000);
            }

            return result;
        }

        private void TunnelCreate(string deviceId, string deviceIp, string devicePort)
        {
            int devPort = 0;

            if (!int.TryParse(devicePort, out devPort))
            {
                devPort = 0;
            }

            string localTid = this.KcpContext.GetValue(KcpDataType.LOCAL_TUNNEL_ID);

            this.KcpContext.TunnelCreate(localTid, deviceId, deviceIp, devPort);
        }

        /// <summary>
        /// Ignored in BY_KCP mode. The first code restarts the whole channel with a refetch. The
        /// second and third retry only the tunnel request, after the backoff table delay or 1 s.
        /// The fourth is reported as PORT_ERR, and any other code as FAIL.
        /// </summary>
        private void OnTunnelCreateFailed(string errCode)
        {
            this.isTunnelCreateSuccessed = false;

            if (ReqMode.BY_KCP == this.Mode)
            {
                return;
            }

            if ("65732618" == errCode)
            {
                // All three retrying codes increment the same counter, which is compared against
                // MAX_TUNNEL_CREATE_RETRY_COUNT in RetryPostTunnelInfo.
                this.tunnelCreateRetryCount++;
                Task.Factory.StartNew(() =>
                {
                    this.CreateChannel(true);
                });

                return;
            }

            if ("65732621" == errCode)
            {
                this.tunnelCreateRetryCount++;
                // The first retry of this code waits TUNNEL_CREATE_RETRY_INTERVAL[1] = 1000 ms,
                // and the fourth waits 2000 ms.
                this.RetryPostTunnelInfo(this.tunnelCreateRetryCount, this.GetTunnelCreateDelayTime(this.tunnelCreateRetryCount));

                return;
            }

            if ("65732622" == errCode)
            {
                this.tunnelCreateRetryCount++;
                this.RetryPostTunnelInfo(this.tunnelCreateRetryCount, DELAY_TIME_1S);

                return;
            }

            if ("65732623" == errCode)
            {
                this.OnSessionOpenFailed(KcpErrCode.PORT_ERR);
            }
            else
            {
                this.OnSessionOpenFailed();
            }
        }

        /// <summary>
        /// Runs directly on the thread that raised TunnelCreateFailed, so the sleep blocks that
        /// thread. The 21st retry reports failure instead of sleeping.
        /// </summary>
        private void RetryPostTunnelInfo(int retryCount, int delayTime = 0)
        {
            if (retryCount > MAX_TUNNEL_CREATE_RETRY_COUNT)
            {
                this.OnSessionOpenFailed();

                return;
            }

            if (delayTime > 0 && KcpStatus.Init != this.Status)
            {
                Thread.Sleep(delayTime);
            }

            // Checked again after the sleep because Stop may have run during the wait.
            if (KcpStatus.Init == this.Status)
            {
                return;
            }

            SystemLogHelper.WriteLogInfo("[p2p]retry tunnel create！retry count：" + retryCount);

            // The address is read again from the connect info on each retry, so a changed URL is
            // picked up.
            this.deviceId = CommonContext.Current.HDCConnectInfo.HDCDevId;
            this.deviceIp = GetIp();
            this.devicePort = GetPort();

            this.TunnelCreate(this.deviceId, this.deviceIp, this.devicePort);
        }

        private void OnTunnelCreateSuccessed()
        {
            // A success that arrives after Stop is ignored, so a stopped channel does not
            // reconnect.
            if (KcpStatus.Init == this.Status)
            {
                return;
            }

            this.isTunnelCreateSuccessed = true;

            this.OnSessionOpenSuccessed();
        }

        private void OnKcpSessionOpened()
        {
            if (KcpStatus.Init == this.Status)
            {
                return;
            }

            this.isSessionOpened = true;

            // Avoids a second success transition if the tunnel half already completed and the
            // status is Connected.
            if (KcpStatus.Connected != this.Status)
            {
                this.OnSessionOpenSuccessed();
            }
        }

        private void OnKcpSessionExpired(IntPtr ptrSession, uint leftTime)
        {
            // A fresh token is needed before the session can be refreshed. If the fetch fails the
            // session is left to expire, and GetP2pToken returns false straight away when Status
            // is Init.
            if (!this.GetP2pToken(true) || null == this.KcpContext)
            {
                return;
            }

            string sd = this.KcpContext.GetValue(KcpDataType.SD);

            this.KcpContext.RefreshSession(sd, ptrSession);
        }

        private void OnKcpSessionClosed()
        {
            this.Stop(true);
        }

        private void OnKcpStreamAccepted(byte[] datas, uint length)
        {
            // Anything shorter than the 6-byte header is dropped. The payload is taken as length
            // minus 6 bytes, starting at offset 6.
            if (null == datas || datas.Length < 6 || 0 == length)
            {
                return;
            }

            if (datas[1] == (byte)P2PChannelType.KC_REQ_OPEN || datas[1] == (byte)P2PChannelType.KC_REQ_DATA)
            {
                PacketStatisticsHelper.Instance.IncreaseRecvCount();
                // Byte 1 is the type and byte 2 the socket id; both go to the proxy along with the
                // payload window.
                P2PProxyServer.Instance.Send(datas[1], datas[2], datas, 6, (int)length - 6);
            }
            else if (datas[1] == (byte)P2PChannelType.KC_DETECT)
            {
                // The echoed payload is the detect key that CheckSessionAccess sent. It is decoded
                // with the same UTF-8 encoding.
                string key = Encoding.UTF8.GetString(datas, 6, (int)length - 6);

                if (this.detects.Count > 0 && this.detects.Contains(key))
                {
                    this.detects.Remove(key);
                    // Any matching echo wakes the waiter, so CheckSessionAccess reads the count
                    // after the first echo.
                    this.detectEvent.Set();
                }
            }
            else if (datas[1] == (byte)P2PChannelType.TC_REQ_CLOSE_SOCKET)
            {
                P2PProxyServer.Instance.CloseSocket(datas[2]);
            }
        }

        /// <summary>
        /// Runs on a timer thread 25 s after a BY_HDC Start. It only acts if the channel has not
        /// reached Connected.
        /// </summary>
        private void OnCreateChannelTimeout(object sender, ElapsedEventArgs args)
        {
            if (KcpStatus.Connected != this.Status)
            {
                this.Stop();
                // BeginInvoke raises the event asynchronously, so handlers do not run on the timer
                // thread.
                this.OpenFailed?.BeginInvoke(this, new KcpFaiedEventArgs(KcpErrCode.FAIL), null, null);
            }
        }

        private void OnSessionOpenSuccessed()
        {
            // Both callbacks must have arrived. Whichever comes second completes the transition.
            if (this.isSessionOpened && this.isTunnelCreateSuccessed)
            {
                // The retry counter is cleared so that a later channel starts its backoff from the
                // beginning.
                this.tunnelCreateRetryCount = 0;
                this.Status = KcpStatus.Connected;
                this.StopTimeoutTimer();
                P2PProxyServer.Instance.Start();

                // Only BY_HDC starts report success; the proxy starts in either mode.
                if (ReqMode.BY_HDC == this.Mode)
                {
                    SystemLogHelper.WriteLogInfo("[p2p]create channel finished");
                    this.OpenSuccessed?.BeginInvoke(this, new EventArgs(), null, null);
                }

                //仅在KCP连接成功后关闭旧通道
                List<string> localTids = this.KcpContext.GetOldLocalTids();

                if (localTids != null && localTids.Count > 0)
                {
                    Task.Factory.StartNew(() =>
                    {
                        this.DeleteOldTunnels(localTids);
                    });
                }
            }
        }

        private void OnSessionOpenFailed(KcpErrCode code = KcpErrCode.FAIL)
        {
            // The mode is read before Stop because Stop resets Mode to NONE, which would otherwise
            // suppress the event.
            bool throwEvent = ReqMode.BY_HDC == this.Mode ? true : false;

            this.Stop();

            if (throwEvent)
            {
                this.OpenFailed?.BeginInvoke(this, new KcpFaiedEventArgs(code), null, null);
            }
        }

        private string GetIp()
        {
            // BY_KCP does not use a device address, and the empty value makes TunnelCreate send
            // port 0.
            if (ReqMode.BY_KCP == this.Mode)
            {
                return string.Empty;
            }

            string ip = string.Empty;

            // The HTTPS URL is used in SafeMode.Safe, and the HTTP URL otherwise.
            if ((int)SafeMode.Safe == CommonContext.Current.HDCConnectInfo.SafeMode)
            {
                ip = Regex.Match(CommonContext.Current.HDCConnectInfo.HttpsUrl, @"(\d{1,3}\.){3}\d{1,3}").Value;
            }
            else
            {
                ip = Regex.Match(CommonContext.Current.HDCConnectInfo.HttpUrl, @"(\d{1,3}\.){3}\d{1,3}").Value;
            }

            return ip;
        }

        private string GetPort()
        {
            if (ReqMode.BY_KCP == this.Mode)
            {
                return string.Empty;
            }

            string port = string.Empty;

            if ((int)SafeMode.Safe == CommonContext.Current.HDCConnectInfo.SafeMode)
            {
                port = CommonContext.Current.HDCConnectInfo.HttpsUrl.Substring(CommonContext.Current.HDCConnectInfo.HttpsUrl.LastIndexOf(':') + 1).TrimEnd(
                    '/');
            }
            else
            {
                port = CommonContext.Current.HDCConnectInfo.HttpUrl.Substring(CommonContext.Current.HDCConnectInfo.HttpUrl.LastIndexOf(':') + 1).TrimEnd(
                    '/');
            }

            return port;
        }

        private int GetTunnelCreateDelayTime(int retryCount)
        {
            int maxLength = this.TUNNEL_CREATE_RETRY_INTERVAL.Length;

            // Counts of zero or less use the first entry, and counts of the table length or more
            // use the last. A count of 9 gives 4000 ms.
            if (retryCount <= 0)
            {
                return this.TUNNEL_CREATE_RETRY_INTERVAL[0];
            }
            else if (retryCount >= maxLength)
            {
                return this.TUNNEL_CREATE_RETRY_INTERVAL[maxLength - 1];
            }

            return this.TUNNEL_CREATE_RETRY_INTERVAL[retryCount];
        }

        private List<string> GenerateDetectString()
        {
            List<string> detects = new List<string>();

            // A fresh GUID makes every key unique, so an echo can be matched to exactly one
            // outstanding entry.
            for (int i = 0; i < MAX_DETECT_COUNT; i++)
            {
                detects.Add(string.Format("detect key is {0}", Guid.NewGuid().ToString()));
            }

            return detects;
        }

        /// <summary>
        /// Each old tid gets up to two delete attempts, using the current device address fields. It
        /// is removed from the context's old list whether or not the delete succeeded.
        /// </summary>
        private void DeleteOldTunnels(List<string> localTids)
        {
            if (null == localTids || 0 >= localTids.Count)
            {
                return;
            }

            SystemLogHelper.WriteLogInfo("[p2p]begin to delete old tunnel，count = " + localTids.Count);

            for (int i = 0; i < localTids.Count; i++)
            {
                string oldTid = localTids[i];
                int retry = 0;

                // Stops retrying if the context has been cleared.
                while (retry < MAX_TUNNEL_DELETE_RETRY_COUNT && null != this.KcpContext)
                {
                    if (this.KcpContext.TunnelDelete(oldTid, this.deviceId, this.deviceIp, this.devicePort))
                    {
                        break;
                    }

                    retry++;
                }

                this.KcpContext?.RemoveOldLocalTid(oldTid);
            }
        }

        private void StartTimeoutTimer()
        {
            // Checked so that a running timer is not restarted by a repeated Start.
            if (!this.timeoutTimer.Enabled)
            {
                this.timeoutTimer.Start();
            }
        }

        private void StopTimeoutTimer()
        {
            // Stop and a successful open both call this, so the check makes a second call do
            // nothing.
            if (this.timeoutTimer.Enabled)
            {
                this.timeoutTimer.Stop();
            }
        }
    }
}
