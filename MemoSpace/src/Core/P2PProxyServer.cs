/*
 * Runs a loopback proxy that bridges local sockets to the KCP session. Data arriving on the
 * proxy's control or data channel is counted and forwarded through KcpServer.SendToKcp, and a
 * closed local socket is passed to KcpServer.CloseRemoteSocket. Start creates the proxy and
 * publishes its URLs. Until Start runs, Send, CloseSocket and CloseAllClient do nothing, because
 * the proxy is null. Stop unhooks both handlers and drops the proxy, so a later Start builds a new
 * one.
 */
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.P2PCommunication;
using System.Net;
using static Recreation.CommonLibrary.P2PCommunication.P2PCommunicationProxy;

namespace MemoSpace.Core
{
    /// <summary>
    /// P2P的本地请求代理服务器
    /// </summary>
    public class P2PProxyServer
    {
        private static P2PProxyServer server = null;

        private static readonly object objLock = new object();

        /// <summary>
        /// P2P的本地请求代理服务器对象
        /// </summary>
        public static P2PProxyServer Instance
        {
            get
            {
                // Double-checked locking: the unlocked check skips the lock once an instance
                // exists, and the check inside the lock stops two threads that both saw null from
                // creating two instances.
                if (server != null)
                {
                    return server;
                }
                lock (objLock)
                {
                    if (server == null)
                    {
                        server = new P2PProxyServer();
                    }
                }
                return server;
            }
        }

        /// <summary>
        /// 本地请求IP地址
        /// </summary>
        public IPAddress LocalAddress { get; private set; }

        /// <summary>
        /// P2P的本地请求代理对象
        /// </summary>
        public P2PCommunicationProxy P2PProxy { get; private set; }

        /// <summary>
        /// 初始化本地请求IP地址
        /// </summary>
        public P2PProxyServer()
        {
            this.LocalAddress = IPAddress.Parse("127.0.0.1");
        }

        /// <summary>
        /// 启动P2P本地代理服务
        /// </summary>
        public void Start()
        {
            // The scheme follows the connection's SafeMode: https when Safe, http otherwise.
            string scheme = CommonContext.Current.HDCConnectInfo.SafeMode == (int)SafeMode.Safe ? "https" : "http";
            //启动本地代理启动
            if (P2PProxy == null)
            {
                this.P2PProxy = new P2PCommunicationProxy(this.LocalAddress);

                this.P2PProxy.DataReceived += OnDataReceived;
                this.P2PProxy.SocketClosed += OnSocketClosed;

                this.P2PProxy.Start();
            }
            CommonContext.Current.LocalHttpUrl = $"{scheme}://{this.LocalAddress}:{this.P2PProxy.CtrlChannelEndPoint.Port}/";
            CommonContext.Current.LocalDataUrl = $"{scheme}://{this.LocalAddress}:{this.P2PProxy.DataChannelEndPoint.Port}/";

            Helpers.PacketStatisticsHelper.Instance.StartTimer();
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="type">数据类型</param>
        /// <param name="sid">会话ID</param>
        /// <param name="buffer">数据</param>
        /// <param name="offset">数据内容起始偏移地址</param>
        /// <param name="length">数据长度</param>
        public void Send(int type, int sid, byte[] buffer, int offset, int length)
        {
            if (this.P2PProxy != null)
            {
                this.P2PProxy.Send(sid, buffer, offset, length);
            }
        }

        /// <summary>
        /// 关闭socket
        /// </summary>
        /// <param name="sid"></param>
        public void CloseSocket(int sid)
        {
            if (this.P2PProxy != null)
            {
                this.P2PProxy.CloseSocketById(sid, false);
            }
        }

        /// <summary>
        /// 停止P2P本地代理服务
        /// </summary>
        public void Stop()
        {
            if (this.P2PProxy != null)
            {
                this.P2PProxy.DataReceived -= OnDataReceived;
                this.P2PProxy.SocketClosed -= OnSocketClosed;
                this.P2PProxy.Stop();
                this.P2PProxy = null;
            }
            Helpers.PacketStatisticsHelper.Instance.StopTimer();
        }

        /// <summary>
        /// 关闭所有非侦听socket
        /// </summary>
        public void CloseAllClient()
        {
            if (this.P2PProxy != null)
            {
                this.P2PProxy.CloseClients();
            }
        }

        /// <summary>
        /// socket关闭时，通知kcp
        /// </summary>
        /// <param name="socketId"></param>
        private void OnSocketClosed(int socketId)
        {
            KcpServer.Instance.CloseRemoteSocket(socketId);
        }

        /// <summary>
        /// 收到数据后，转发至Kcp
        /// </summary>
        /// <param name="socketId"></param>
        /// <param name="buffer"></param>
        /// <param name="length"></param>
        /// <param name="type"></param>
        private bool OnDataReceived(int socketId, byte[] buffer, int length, P2PChannelType type)
        {
            //收到客户端发来的数据，+1
            Helpers.PacketStatisticsHelper.Instance.IncreaseSendCount();

            // While KCP is not connected, the local socket is closed so the local client sees the
            // proxy drop, and true is returned. Otherwise the result is whatever SendToKcp
            // reports.
            if (KcpServer.Instance.Status != KcpStatus.Connected)
            {
                SystemLogHelper.WriteKcpInfo($"[{(int)type}][{socketId}]session disconnect，will close this socket");
                //断开kcp时，关闭socket。使代理断开
                this.P2PProxy?.CloseSocketById(socketId, false);
                return true;
            }

            // Ctrl stays on the control channel; every other channel type is forwarded as Data.
            if (type == P2PChannelType.Ctrl)
            {
                return KcpServer.Instance.SendToKcp(P2PChannelType.Ctrl, socketId, buffer, length);
            }
            else
            {
                return KcpServer.Instance.SendToKcp(P2PChannelType.Data, socketId, buffer, length);
            }
        }

    }
}
