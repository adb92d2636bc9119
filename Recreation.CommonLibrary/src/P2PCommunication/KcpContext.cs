/*
 * Context of the P2P tunnel over the P2P SDK (P2PSDK): it keeps the P2P token, the session
 * descriptor (SD), the local and remote tunnel ids and the session pointer, remembers local tunnel
 * ids replaced by a new one until they are deleted, and raises the SDK's callbacks as events.
 * After ResetEvent the callbacks raise nothing until the next TunnelCreate.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Recreation.CommonLibrary.P2PCommunication
{
    /// <summary>
    /// KCP通道上下文
    /// </summary>
    public class KcpContext : IDisposable
    {
        /// <summary>
        /// Capacities in characters, each passed to the SDK together with its StringBuilder so that
        /// the native code knows the buffer size.
        /// </summary>
        private const int TOKEN_SIZE = 512;

        private const int SD_SIZE = 64;

        private const int TID_SIZE = 64;

        /// <summary>
        /// Guards cache and oldLocalTids, which are written both by the public methods and by the
        /// SDK callbacks.
        /// </summary>
        private readonly object objLock = new object();

        private readonly KcpCache cache = new KcpCache();

        /// <summary>
        /// Local tunnel ids replaced by AllocLocalTunnelId. They stay here until the caller removes
        /// each one with RemoveOldLocalTid.
        /// </summary>
        private readonly List<string> oldLocalTids = new List<string>();

        /// <summary>
        /// The callback delegates are held in fields for the object's lifetime, so the garbage
        /// collector can't collect them while the SDK still holds pointers to them.
        /// </summary>
        private readonly SessionOpened sessionOpened;

        private readonly SessionExpired sessionExpired;

        private readonly SessionClosed sessionClosed;

        private readonly StreamAccepted streamAccepted;

        private readonly TunnelCreateResult tunnelCreateResult;

        private string p2pToken = string.Empty;

        /// <summary>
        /// volatile so that a change made by ResetEvent or TunnelCreate is seen at once by
        /// callbacks on other threads. While it is false, every callback returns before touching
        /// state or raising events.
        /// </summary>
        private volatile bool isEventEnabled;

        public KcpContext()
        {
            // Each handler is wrapped in a delegate once here, and the same delegate instances are
            // passed to the SDK on every call.
            this.sessionOpened = this.OnSessionOpened;
            this.sessionExpired = this.OnSessionExpired;
            this.sessionClosed = this.OnSessionClosed;
            this.streamAccepted = this.OnStreamAccepted;
            this.tunnelCreateResult = this.OnTunnelCreateResult;
        }

        //通道建立失败(错误码)
        public event Action<string> TunnelCreateFailed;
        //通道建立成功
        public event Action TunnelCreateSuccessed;
        //session已打开
        public event Action KcpSessionOpened;
        //session已关闭
        public event Action KcpSessionClosed;
        //session即将失效(session，剩余秒数)
        public event Action<IntPtr, uint> KcpSessionExpired;
        //收到对端数据帧(数据，长度)
        public event Action<byte[], uint> KcpStreamAccepted;

        /// <summary>
        /// SDK是否已初始化
        /// </summary>
        public bool IsKcpInitialize { get; private set; }

        /// <summary>
        /// 注册session监听的状态
        /// </summary>
        public ReqState RegSessionListenerState { get; private set; }

        /// <summary>
        /// 分配本地通道号的状态
        /// </summary>
        public ReqState AllocTunnelIdState { get; private set; }

        /// <summary>
        /// 初始化SDK
        /// </summary>
        public bool Initialize(string workPath, string certPath)
        {
            // The SDK reports success as 0; any other code leaves IsKcpInitialize false.
            this.IsKcpInitialize = P2PSDK.P2PInit(workPath, certPath) == 0;
            SystemLogHelper.WriteKcpInfo("[p2p]initialize：" + this.IsKcpInitialize);

            return this.IsKcpInitialize;
        }

        /// <summary>
        /// 获取P2P令牌，会话描述存入SD
        /// </summary>
        public bool GetP2pToken(bool isRefetch)
        {
            StringBuilder token = new StringBuilder(TOKEN_SIZE);
            StringBuilder sd = new StringBuilder(SD_SIZE);
            // The flag is sent to the SDK as 1 or 0, and the token and SD are written into the
            // fixed buffers.
            int ret = P2PSDK.P2PGetToken(isRefetch ? 1 : 0, token, TOKEN_SIZE, sd, SD_SIZE);
            SystemLogHelper.WriteKcpInfo("[p2p]get p2p token result：" + ret);

            // On failure, the token and SD from an earlier successful call stay unchanged.
            if (ret != 0)
            {
                return false;
            }

            lock (objLock)
            {
                this.p2pToken = token.ToString();
                this.cache.SetValue(KcpDataType.SD, sd.ToString());
            }

            return true;
        }

        /// <summary>
        /// 注册session监听
        /// </summary>
        public bool RegisterSessionListener(string sd)
        {
            int ret = P2PSDK.RfcRegisterSessionListener(sd, this.sessionOpened, this.sessionExpired, this.sessionClosed, this.streamAccepted);
            SystemLogHelper.WriteKcpInfo("[p2p]register session listener result：" + ret);
            // Only code 0 counts as SUCCESSED; any failure resets the state to default(ReqState).
            this.RegSessionListenerState = ret == 0 ? ReqState.SUCCESSED : default(ReqState);

            return ret == 0;
        }

        /// <summary>
        /// 移除session监听
        /// </summary>
        public void RemoveSessionListener(string sd)
        {
            int ret = P2PSDK.RfcRemoveSessionListener(sd);
            SystemLogHelper.WriteKcpInfo("[p2p]remove session listener result：" + ret);
            // The state is reset whatever the SDK returns.
            this.RegSessionListenerState = default(ReqState);
        }

        /// <summary>
        /// 分配本地通道号，之前的通道号留待删除；无可用通道号时不再重试
        /// </summary>
        public bool AllocLocalTunnelId(string sd, ref bool noRetry)
        {
            StringBuilder localTid = new StringBuilder(TID_SIZE);
            int ret = P2PSDK.P2PAllocLocalTunnelId(sd, localTid, TID_SIZE);
            SystemLogHelper.WriteKcpInfo("[p2p]alloc local tunnel id result：" + ret);
            // noRetry is set on every call by comparing the SDK code's text with
            // P2P_NOT_FOUND_PORTS_ERR, so a caller can stop retrying on that code.
            noRetry = TunnelCreateErrorCode.P2P_NOT_FOUND_PORTS_ERR == ret.ToString();

            if (ret != 0)
            {
                this.AllocTunnelIdState = default(ReqState);
                return false;
            }

            lock (objLock)
            {
                // The previous id is set aside for later deletion before it is replaced: with "t1"
                // cached and "t2" allocated, oldLocalTids gains "t1" and the cache holds "t2". An
                // empty previous id is not recorded.
                string oldTid = (string)this.cache.GetValue(KcpDataType.LOCAL_TUNNEL_ID);

                if (!string.IsNullOrEmpty(oldTid))
                {
                    this.oldLocalTids.Add(oldTid);
                }

                this.cache.SetValue(KcpDataType.LOCAL_TUNNEL_ID, localTid.ToString());
            }

            this.AllocTunnelIdState = ReqState.SUCCESSED;

            return true;
        }

        /// <summary>
        /// 建立到设备的通道，结果由TunnelCreateSuccessed/TunnelCreateFailed通知
        /// </summary>
        public void TunnelCreate(string localTid, string devId, string ip, int port)
        {
            // Events are enabled before the request is made, so that the result callback is
            // forwarded rather than dropped.
            this.isEventEnabled = true;
            int ret = P2PSDK.P2PTunnelCreate(localTid, devId, ip, port, this.tunnelCreateResult);
            SystemLogHelper.WriteKcpInfo("[p2p]tunnel create request result：" + ret);

            // A nonzero request code fails at once and is raised here; otherwise the outcome
            // arrives later through OnTunnelCreateResult.
            if (ret != 0)
            {
                this.TunnelCreateFailed?.Invoke(ret.ToString());
            }
        }

        /// <summary>
        /// 删除通道
        /// </summary>
        public bool TunnelDelete(string localTid, string devId, string ip, string port)
        {
            int devPort;

            // A port that isn't an integer, such as empty text, is sent as 0.
            if (!int.TryParse(port, out devPort))
            {
                devPort = 0;
            }

            int ret = P2PSDK.P2PTunnelDelete(localTid, devId, ip, devPort);
            SystemLogHelper.WriteKcpInfo("[p2p]tunnel delete result：" + ret);

            if (ret == 0)
            {
                lock (objLock)
                {
                    // Only the current local id is removed from the cache. Deleting an old id
                    // leaves the cache as it is, and oldLocalTids is not changed here, so the
                    // caller must call RemoveOldLocalTid.
                    if (localTid == (string)this.cache.GetValue(KcpDataType.LOCAL_TUNNEL_ID))
                    {
                        this.cache.Remove(KcpDataType.LOCAL_TUNNEL_ID);
                    }
                }
            }

            return ret == 0;
        }

        /// <summary>
        /// 用当前令牌刷新session
        /// </summary>
        public void RefreshSession(string sd, IntPtr session)
        {
            // Uses the token from the last successful GetP2pToken, which is empty text before any
            // such call or after Free. The result is only logged.
            int ret = P2PSDK.RfcRefreshSession(sd, session, this.p2pToken);
            SystemLogHelper.WriteKcpInfo("[p2p]refresh session result：" + ret);
        }

        /// <summary>
        /// 关闭session(SDK释放其内存)
        /// </summary>
        public void CloseSession(IntPtr session)
        {
            int ret = P2PSDK.RfcSessionClose(session);
            SystemLogHelper.WriteKcpInfo("[p2p]close session result：" + ret);

            lock (objLock)
            {
                // The cached session is cleared only if it is the one being closed, so closing an
                // older session doesn't drop a newer one.
                if ((IntPtr)this.cache.GetValue(KcpDataType.Session) == session)
                {
                    this.cache.Remove(KcpDataType.Session);
                }
            }
        }

        /// <summary>
        /// 取缓存值：Session为IntPtr，其余为string
        /// </summary>
        public dynamic GetValue(KcpDataType type)
        {
            // The value is returned as dynamic, so a wrong cast by the caller fails only at run
            // time.
            lock (objLock)
            {
                return this.cache.GetValue(type);
            }
        }

        public void RemoveValue(KcpDataType type)
        {
            lock (objLock)
            {
                this.cache.Remove(type);
            }
        }

        /// <summary>
        /// 待删除的旧本地通道号
        /// </summary>
        public List<string> GetOldLocalTids()
        {
            lock (objLock)
            {
                // Returns a copy, so the caller can iterate it while calling RemoveOldLocalTid.
                return new List<string>(this.oldLocalTids);
            }
        }

        public void RemoveOldLocalTid(string localTid)
        {
            lock (objLock)
            {
                this.oldLocalTids.Remove(localTid);
            }
        }

        /// <summary>
        /// 重置请求状态
        /// </summary>
        public void ResetState()
        {
            this.RegSessionListenerState = default(ReqState);
            this.AllocTunnelIdState = default(ReqState);
        }

        /// <summary>
        /// 停止转发SDK回调，直到下次建立通道
        /// </summary>
        public void ResetEvent()
        {
            this.isEventEnabled = false;
        }

        /// <summary>
        /// 释放SDK(监听、通道号、session全部失效，session内存由调用方释放)
        /// </summary>
        public void Free()
        {
            // Free clears only the initialize flag, the request states and the token; the cache,
            // the old ids and the event flag keep their values.
            P2PSDK.P2PFree();
            SystemLogHelper.WriteKcpInfo("[p2p]free");
            this.IsKcpInitialize = false;
            this.ResetState();
            this.p2pToken = string.Empty;
        }

        public void Dispose()
        {
            lock (objLock)
            {
                // Clears only the cached values and the old ids; the SDK and the event flag are
                // left untouched.
                this.cache.ClearCache();
                this.oldLocalTids.Clear();
            }
        }

        #region SDK回调

        private void OnSessionOpened(IntPtr session)
        {
            // While disabled, nothing is cached either: a session opened in that state is not
            // stored.
            if (!this.isEventEnabled)
            {
                return;
            }

            // Exceptions, including those thrown by subscribers, are logged here and are not
            // passed back to the SDK code that made the call.
            try
            {
                // The session pointer is read as an RfcSession struct to get remoteTid, and the
                // pointer itself is cached so that CloseSession can match it.
                RfcSession rfcSession = (RfcSession)Marshal.PtrToStructure(session, typeof(RfcSession));

                lock (objLock)
                {
                    this.cache.SetValue(KcpDataType.Session, session);
                    this.cache.SetValue(KcpDataType.REMOTE_TUNNEL_ID, rfcSession.remoteTid);
                }

                SystemLogHelper.WriteKcpInfo("[p2p]session opened，remote tid：" + rfcSession.remoteTid);
                this.KcpSessionOpened?.Invoke();
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("[p2p]session opened exception", ex);
            }
        }

        private void OnSessionExpired(IntPtr session, uint expireTime)
        {
            if (!this.isEventEnabled)
            {
                return;
            }

            try
            {
                // expireTime is the number of seconds left, passed on unchanged together with the
                // session pointer.
                SystemLogHelper.WriteKcpInfo("[p2p]session expires in " + expireTime + "s");
                this.KcpSessionExpired?.Invoke(session, expireTime);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("[p2p]session expired exception", ex);
            }
        }

        private void OnSessionClosed(IntPtr session)
        {
            if (!this.isEventEnabled)
            {
                return;
            }

            try
            {
                SystemLogHelper.WriteKcpInfo("[p2p]session closed");
                this.KcpSessionClosed?.Invoke();
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("[p2p]session closed exception", ex);
            }
        }

        private void OnStreamAccepted(IntPtr session, IntPtr data, uint length)
        {
            if (!this.isEventEnabled)
            {
                return;
            }

            try
            {
                // The native buffer is copied into a managed array of length bytes, so subscribers
                // don't depend on the native pointer; a length of 0 gives an empty array.
                byte[] datas = new byte[length];
                Marshal.Copy(data, datas, 0, (int)length);
                this.KcpStreamAccepted?.Invoke(datas, length);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("[p2p]stream accepted exception", ex);
            }
        }

        private void OnTunnelCreateResult(int code)
        {
            if (!this.isEventEnabled)
            {
                return;
            }

            try
            {
                SystemLogHelper.WriteKcpInfo("[p2p]tunnel create result：" + code);

                // Code 0 means the tunnel is up. Any other code is raised as text through
                // TunnelCreateFailed, the same event used when the request fails at once.
                if (code == 0)
                {
                    this.TunnelCreateSuccessed?.Invoke();
                }
                else
                {
                    this.TunnelCreateFailed?.Invoke(code.ToString());
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("[p2p]tunnel create result exception", ex);
            }
        }

        #endregion
    }
}
