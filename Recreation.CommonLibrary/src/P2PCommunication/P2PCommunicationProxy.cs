/*
 * Relays TCP connections to a subscriber through two non-blocking listening sockets, a control
 * channel and a data channel, both bound to OS-chosen ports on one address. After Start, a listen
 * thread accepts clients and gives each an id from 1 to 254 that is unique across both channels,
 * recording it in the matching id map and in the socket-to-SocketState map. A work thread reads
 * readable sockets into each state's 1270-byte buffer and hands the bytes to DataReceived; bytes
 * it rejects stay in the buffer and are retried on later passes before more is read. Send writes
 * back to a client by id, while CloseSocketById and CloseClients dispose states. Stop clears
 * IsRunning, which ends both thread loops.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Recreation.CommonLibrary.P2PCommunication
{
    public class P2PCommunicationProxy
    {
        /// <summary>
        /// 最小SocketId
        /// </summary>
        private const int MIN_SOCKET_ID = 1;

        /// <summary>
        /// 最大SocketId
        /// </summary>
        private const int MAX_SOCKET_ID = 255;

        /// <summary>
        /// 监听队列长度
        /// </summary>
        private const int BACKLOG = 127;

        /// <summary>
        /// P2P发送最大重试次数
        /// </summary>
        private const int MAX_RETRY_SND_COUNT = 150;

        /// <summary>
        /// Socket 轮询无数据时的休眠时间 单位：毫秒
        /// </summary>
        private const int SOCKET_SELECT_TIMEOUT = 100;

        /// <summary>
        /// 单个Socket轮询的超时时间
        /// </summary>
        private const int SOCKET_POLL_TIMEOUT = 20000;

        private IPAddress IPAddress;

        private Socket ctrlChannelServer;

        private Socket dataChannelServer;

        private Thread listenThread;

        private Thread workThread;

        /// <summary>
        /// Maps id to client socket. An id appears in at most one of the two maps because
        /// AcceptClients excludes the keys of both when choosing one.
        /// </summary>
        private ConcurrentDictionary<int, Socket> ctrlChannelSocketBuffer;

        private ConcurrentDictionary<int, Socket> dataChannelSocketBuffer;

        /// <summary>
        /// Keyed by Socket because Select returns sockets, and each loop pass goes from socket to
        /// state through this map.
        /// </summary>
        private readonly ConcurrentDictionary<Socket, SocketState> stateBuffer;

        private readonly Random random;

        /// <summary>
        /// States whose received bytes DataReceived rejected. DoWork puts their sockets back into
        /// every pass even when Select doesn't report them readable, so the pending bytes get
        /// retried. These lists are read and written only on the work thread.
        /// </summary>
        private readonly List<SocketState> failedCtrlSocketState;

        private readonly List<SocketState> failedDataSocketState;

        /// <summary>
        /// The only consumer of received bytes; returning true means the bytes were taken and the
        /// buffer can be reused.
        /// </summary>
        public event ReceiveData DataReceived;

        /// <summary>
        /// Raised with the id only when CloseSocketById is called with notifyRemote set.
        /// </summary>
        public event CloseSocket SocketClosed;

        /// <summary>
        /// 是否运行中
        /// </summary>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// 控制通道监听地址
        /// </summary>
        public IPEndPoint CtrlChannelEndPoint { get; private set; }

        /// <summary>
        /// 数据通道监听地址
        /// </summary>
        public IPEndPoint DataChannelEndPoint { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="address"></param>
        public P2PCommunicationProxy(IPAddress address)
        {
            IPAddress = address ?? throw new ArgumentNullException("p2p proxy address is null");

            random = new Random();

            failedCtrlSocketState = new List<SocketState>();

            failedDataSocketState = new List<SocketState>();

            ctrlChannelSocketBuffer = new ConcurrentDictionary<int, Socket>();

            dataChannelSocketBuffer = new ConcurrentDictionary<int, Socket>();

            stateBuffer = new ConcurrentDictionary<Socket, SocketState>();

            // Port 0 lets the OS choose a free port; the chosen endpoints are read only after
            // Listen in Start.
            ctrlChannelServer = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { Blocking = false };
            ctrlChannelServer.Bind(new IPEndPoint(IPAddress, 0));

            dataChannelServer = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { Blocking = false };
            dataChannelServer.Bind(new IPEndPoint(IPAddress, 0));
        }

        /// <summary>
        /// 开始监听
        /// </summary>
        public void Start()
        {
            // A second Start while running does nothing.
            if (IsRunning)
            {
                return;
            }

            // Set before the threads start because both thread loops run only while this is true.
            IsRunning = true;

            try
            {
                ctrlChannelServer.Listen(BACKLOG);
                CtrlChannelEndPoint = (IPEndPoint)ctrlChannelServer.LocalEndPoint;

                dataChannelServer.Listen(BACKLOG);
                DataChannelEndPoint = (IPEndPoint)dataChannelServer.LocalEndPoint;

                listenThread = new Thread(Listen) { IsBackground = true };
                listenThread.Start();

                workThread = new Thread(DoWork) { IsBackground = true };
                workThread.Start();

            }
            catch (Exception ex)
            {
                // The threads loop on this flag, so any thread already started stops at its next
                // check.
                IsRunning = false;
                SystemLogHelper.WriteErrorInfo("proxy start exception", ex);
            }
        }

        /// <summary>
        /// 停止监听
        /// </summary>
        public void Stop()
        {
            if (!IsRunning)
            {
                return;
            }

            // Clearing the flag ends Listen and DoWork at their next loop check; the client
            // sockets are closed before the listening ones.
            IsRunning = false;

            CloseClients();

            try
            {
                ctrlChannelServer.Shutdown(SocketShutdown.Both);
                ctrlChannelServer.Close();
            }
            catch (Exception)
            {

            }

            try
            {
                dataChannelServer.Shutdown(SocketShutdown.Both);
                dataChannelServer.Close();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="socketId"></param>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        public void Send(int socketId, byte[] buffer, int offset, int length)
        {
            // Looks in the control map first and then the data map; an unknown id is ignored
            // without logging.
            Socket socket = null;
            if (!ctrlChannelSocketBuffer.TryGetValue(socketId, out socket) &&
                !dataChannelSocketBuffer.TryGetValue(socketId, out socket))
            {
                return;
            }

            if (socket == null)
            {
                return;
            }

            SocketState state;
            // A socket with no state is never written to; only a log line is written.
            if(stateBuffer.TryGetValue(socket, out state))
            {
                var socketError = SocketError.Success;
                try
                {
                    var sent = 0;
                    // A non-blocking Send may write only part of the data or return WouldBlock.
                    // After WouldBlock it waits up to 20 ms for writability and continues from
                    // offset + sent. Example: length 1000, the first call writes 600 with Success
                    // and the second writes the remaining 400, so sent reaches 1000 and the loop
                    // ends.
                    do
                    {
                        if (socketError == SocketError.WouldBlock)
                        {
                            socket.Poll(SOCKET_POLL_TIMEOUT, SelectMode.SelectWrite);
                        }

                        sent += socket.Send(buffer, offset + sent, length - sent, SocketFlags.None, out socketError);
                    }
                    while (sent < length && (socketError == SocketError.Success || socketError == SocketError.WouldBlock));

                    // The loop ends early only on an error other than Success or WouldBlock; the
                    // connection is then closed and SocketClosed is raised.
                    if (socketError != SocketError.Success)
                    {
                        SystemLogHelper.WriteKcpInfo($"[{(int)state.Type}][{state.Id}]send fail, error = {(int)socketError}");
                        CloseSocketById(socketId, true);
                    }
                }
                catch (SocketException ex)
                {
                    SystemLogHelper.WriteErrorInfo($"[{(int)state.Type}][{state.Id}]socket exception", ex);
                    CloseSocketById(socketId, true);
                }
                catch (ObjectDisposedException ex)
                {
                    SystemLogHelper.WriteErrorInfo($"[{(int)state.Type}][{state.Id}]dispose exception", ex);
                    CloseSocketById(socketId, true);
                }
                catch (Exception ex)
                {
                    SystemLogHelper.WriteErrorInfo($"[{(int)state.Type}][{state.Id}]send exception", ex);
                    CloseSocketById(socketId, true);
                }
            }
            else
            {
                SystemLogHelper.WriteLogInfo($"[{socketId}]send failed！this socket dot not have state");
            }
        }

        /// <summary>
        /// 通过ID关闭Socket
        /// </summary>
        /// <param name="socketId"></param>
        /// <param name="notifyRemote">断开连接是否通知远端</param>
        public void CloseSocketById(int socketId, bool notifyRemote = false)
        {
            // TryRemove is atomic, so when two callers close the same id only one gets past here
            // and SocketClosed is raised at most once per id.
            Socket socket = null;
            if (!ctrlChannelSocketBuffer.TryRemove(socketId, out socket) &&
                !dataChannelSocketBuffer.TryRemove(socketId, out socket))
            {
                return;
            }

            if (socket == null)
            {
                return;
            }

            SocketState state;
            // Disposing the state shuts down and closes the socket and nulls its buffer, which the
            // work loops check before using a state.
            if (stateBuffer.TryRemove(socket, out state))
            {
                state.Dispose();
            }

            if (notifyRemote)
            {
                SocketClosed?.Invoke(socketId);
            }
        }

        /// <summary>
        /// 关闭所有连接
        /// </summary>
        public void CloseClients()
        {
            // The id maps are emptied first, so Send and the work loop stop finding these sockets
            // before their states are disposed; SocketClosed is not raised for them.
            try
            {
                ctrlChannelSocketBuffer.Clear();
                dataChannelSocketBuffer.Clear();
                for (int i = 0; i < stateBuffer.Count; i++)
                {
                    stateBuffer.ElementAt(i).Value.Dispose();
                }

                stateBuffer.Clear();
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("p2p proxy close all client exception:", ex);
            }
        }

        /// <summary>
        /// 监听
        /// </summary>
        private void Listen()
        {
            // The list is refilled every pass because Socket.Select removes sockets that aren't
            // ready, leaving only listeners with pending connections.
            var socketServers = new List<Socket>();
            while (IsRunning)
            {
                try
                {
                    socketServers.Add(ctrlChannelServer);
                    socketServers.Add(dataChannelServer);
                    // A zero timeout makes Select return at once; with nothing ready the thread
                    // sleeps 100 ms instead.
                    Socket.Select(socketServers, null, null, 0);
                    if (socketServers.Count == 0)
                    {
                        Thread.Sleep(SOCKET_SELECT_TIMEOUT);
                        continue;
                    }

                    AcceptClients(socketServers);
                }
                catch (Exception ex)
                {
                    SystemLogHelper.WriteErrorInfo("p2p listen socket accept exception", ex);
                }
                finally
                {
                    // Emptied in finally so the next pass starts from both listeners even after an
                    // exception.
                    if (socketServers.Count > 0)
                    {
                        socketServers.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// 接受客户端的请求
        /// </summary>
        /// <param name="servers"></param>
        private void AcceptClients(List<Socket> servers)
        {
            if (!IsRunning || servers == null || servers.Count == 0)
            {
                return;
            }

            for (int i = 0; i < servers.Count; i++)
            {
                // The used ids are recomputed for each accept, so two clients accepted in the same
                // pass get different ids.
                var exceptIds = ctrlChannelSocketBuffer.Keys.Union(dataChannelSocketBuffer.Keys).ToList();
                // The id is chosen before Accept. When none is free (0), the connection is still
                // accepted and then closed at once, which takes it out of the backlog.
                var socketId = GetClientId(MIN_SOCKET_ID, MAX_SOCKET_ID, exceptIds);
                var client = servers[i].Accept();
                if (socketId < MIN_SOCKET_ID)
                {
                    client.Close();
                }
                else if (servers[i] == ctrlChannelServer)
                {
                    SystemLogHelper.WriteKcpInfo($"[p2p]socket accepted.sid = {socketId}，type = CtrlChannel");
                    var state = new SocketState(socketId, client, P2PChannelType.CtrlChannel);
                    // The state is registered before the id; if the socket already has a state,
                    // the id map is left unchanged.
                    if (stateBuffer.TryAdd(client, state))
                    {
                        if(!ctrlChannelSocketBuffer.TryAdd(socketId, client))
                        {
                            SystemLogHelper.WriteLogInfo("ctrl channel has exist this sid");
                        }
                    }
                    else
                    {
                        SystemLogHelper.WriteLogInfo("ctrl channel has exist this socket");
                    }
                }
                else if(servers[i] == dataChannelServer)
                {
                    SystemLogHelper.WriteKcpInfo($"[p2p]socket accepted.sid = {socketId}，type = DataChannel");
                    var state = new SocketState(socketId, client, P2PChannelType.DataChannel);
                    if (stateBuffer.TryAdd(client, state))
                    {
                        if(!dataChannelSocketBuffer.TryAdd(socketId, client))
                        {
                            SystemLogHelper.WriteLogInfo("data channel has exist this sid");
                        }
                    }
                    else
                    {
                        SystemLogHelper.WriteLogInfo("data channel has exist this socket");
                    }
                }
            }
        }

        /// <summary>
        /// 处理数据交互
        /// </summary>
        private void DoWork()
        {
            // Both lists are reused; each pass fills them from the id maps and Select keeps only
            // the readable sockets.
            var ctrlSockets = new List<Socket>();
            var dataSockets = new List<Socket>();
            while (IsRunning)
            {
                try
                {
                    ctrlSockets.AddRange(ctrlChannelSocketBuffer.Values);
                    if (ctrlSockets.Count > 0)
                    {
                        // Readable also covers a peer that has closed, which Receive then reports
                        // as 0 bytes.
                        Socket.Select(ctrlSockets, null, null, 0);
                    }

                    // Sockets with undelivered bytes are added even when not readable, so their
                    // pending buffer is retried this pass.
                    for (int i = 0; i < failedCtrlSocketState.Count; i++)
                    {
                        if (!ctrlSockets.Contains(failedCtrlSocketState[i].Socket))
                        {
                            ctrlSockets.Add(failedCtrlSocketState[i].Socket);
                        }
                    }

                    SendPackageWhereFromCtrlChannelToP2P(ctrlSockets);

                    dataSockets.AddRange(dataChannelSocketBuffer.Values);
                    if (dataSockets.Count > 0)
                    {
                        Socket.Select(dataSockets, null, null, 0);
                    }

                    for (int i = 0; i < failedDataSocketState.Count; i++)
                    {
                        if (!dataSockets.Contains(failedDataSocketState[i].Socket))
                        {
                            dataSockets.Add(failedDataSocketState[i].Socket);
                        }
                    }

                    SendPackageWhereFromDataChannelToP2P(dataSockets);

                    // Both lists are empty only when no socket was readable and nothing is
                    // pending, so the thread rests 100 ms.
                    if (ctrlSockets.Count == 0 && dataSockets.Count == 0)
                    {
                        Thread.Sleep(SOCKET_SELECT_TIMEOUT);
                    }
                }
                catch (Exception ex)
                {
                    SystemLogHelper.WriteErrorInfo("p2p proxy work exception", ex);
                }
                finally
                {
                    // Emptied in finally so an exception doesn't carry sockets into the next pass.
                    if (ctrlSockets.Count > 0)
                    {
                        ctrlSockets.Clear();
                    }

                    if (dataSockets.Count > 0)
                    {
                        dataSockets.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// [控制通道]读取数据报文，发送至P2P服务器
        /// </summary>
        /// <param name="clients"></param>
        private void SendPackageWhereFromCtrlChannelToP2P(List<Socket> clients)
        {
            if (!IsRunning || clients == null || clients.Count == 0)
            {
                return;
            }

            for (int i = 0; i < clients.Count; i++)
            {
                if (!IsRunning )
                {
                    break;
                }

                SocketState state;
                // A null Buffer means the state was disposed, so the socket is skipped.
                if (stateBuffer.TryGetValue(clients[i], out state) && state.Buffer != null)
                {
                    try
                    {
                        SendCtrlChannelPackage(state);
                    }
                    catch (Exception ex)
                    {
                        SystemLogHelper.WriteErrorInfo("p2p proxy send ctrl channel package exception", ex);
                    }
                }
            }
        }

        /// <summary>
        /// [数据通道]读取数据报文，发送至P2P服务器
        /// </summary>
        /// <param name="clients"></param>
        private void SendPackageWhereFromDataChannelToP2P(List<Socket> clients)
        {
            if (!IsRunning || clients == null || clients.Count == 0)
            {
                return;
            }

            for (int i = 0; i < clients.Count; i++)
            {
                if (!IsRunning )
                {
                    break;
                }

                SocketState state;
                if (stateBuffer.TryGetValue(clients[i], out state) && state.Buffer != null)
                {   
                    try
                    {
                        // Length above zero means bytes from an earlier pass are still
                        // undelivered. They are retried before anything more is read, which keeps
                        // the order of the data.
                        if (state.Length > 0)
                        {
                            if (SendPackage(state))
                            {
                                if(failedDataSocketState.Contains(state))
                                {
                                    failedDataSocketState.Remove(state);
                                }

                                // The data path never increments RetryCount, so pending data bytes
                                // are retried on every pass until DataReceived accepts them.
                                state.Length = 0;
                                state.RetryCount = 0;
                            }
                        }
                        else
                        {
                            var len = 0;
                            var socketError = SocketError.Success;
                            // Reads at most BUFFER_SIZE bytes into the start of the buffer; one
                            // DataReceived call therefore carries at most 1270 bytes.
                            len = state.Socket.Receive(state.Buffer, 0, SocketState.BUFFER_SIZE, SocketFlags.None, out socketError);

                            if (len > 0)
                            {
                                state.Length = len;
                                if (SendPackage(state))
                                {
                                    state.Length = 0;
                                    state.RetryCount = 0;
                                }
                                else
                                {
                                    // Length stays at len, so the next pass takes the retry branch
                                    // above for these bytes.
                                    failedDataSocketState.Add(state);
                                }
                            }
                            else
                            {
                                state.Length = 0;
                                // Zero bytes with Success means the peer closed in an orderly way,
                                // and aborted or reset means it dropped; other errors such as
                                // WouldBlock leave the connection open for the next pass.
                                if (socketError == SocketError.Success
                                    || socketError == SocketError.ConnectionAborted
                                    || socketError == SocketError.ConnectionReset)
                                {
                                    CloseSocketById(state.Id, true);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        SystemLogHelper.WriteErrorInfo("p2p proxy send data channel package exception", ex);
                    }
                }
            }
        }

        /// <summary>
        /// 发送[控制通道]数据报文至P2P服务器
        /// </summary>
        /// <param name="state"></param>
        private void SendCtrlChannelPackage(SocketState state)
        {
            if (state == null || state.Buffer == null)
            {
                return;
            }
                
            // Unlike the data path, this loop drains the socket within one call: it keeps reading
            // and delivering until the OS holds no more bytes and nothing is pending, the retry
            // limit is hit, or the peer closes.
            while (IsRunning)
            {
                try
                {
                    if(state.Length > 0)
                    {
                        // Example: every failed attempt sleeps 20 ms; after the 150th, RetryCount
                        // returns to 0 and the loop exits with Length still set. The state stays
                        // in failedCtrlSocketState, so the next pass retries it.
                        state.RetryCount++;
                        if (SendPackage(state))
                        {
                            state.Length = 0;
                            state.RetryCount = 0;
                            if (failedCtrlSocketState.Contains(state))
                            {
                                failedCtrlSocketState.Remove(state);
                            }
                            break;
                        }
                        else
                        {
                            if(state.RetryCount >= MAX_RETRY_SND_COUNT)
                            {
                                state.RetryCount = 0;
                                break;
                            }
                        }
                    }
                    else
                    {
                        var len = 0;
                        var socketError = SocketError.Success;
                        len = state.Socket.Receive(state.Buffer, 0, SocketState.BUFFER_SIZE, SocketFlags.None, out socketError);

                        if (len > 0)
                        {
                            state.Length = len;
                            if (SendPackage(state))
                            {
                                state.Length = 0;
                                state.RetryCount = 0;
                            }
                            else
                            {
                                // The loop does not exit here: Length stays above zero, so the
                                // check below doesn't break and the next iteration enters the
                                // retry branch.
                                failedCtrlSocketState.Add(state);
                                state.RetryCount = 0;
                            }
                        }
                        else
                        {
                            state.Length = 0;
                            if (socketError == SocketError.Success
                                || socketError == SocketError.ConnectionAborted
                                || socketError == SocketError.ConnectionReset)
                            {
                                CloseSocketById(state.Id, true);
                            }
                            break;
                        }
                    }
                    
                    // Stops once the OS has no buffered bytes for this socket and the state has
                    // none pending.
                    if (state.Socket.Available == 0 && state.Length == 0)
                    {
                        break;
                    }
                }
                catch (SocketException ex)
                {
                    SystemLogHelper.WriteErrorInfo("p2p proxy send data channel package exception", ex);
                    break;
                }
            }
        }

        /// <summary>
        /// [数据通道]发送报文数据
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        private bool SendPackage(SocketState state)
        {
            // With no subscriber or no state this reports success, so the bytes are dropped
            // instead of retried.
            if (state == null || DataReceived == null)
            {
                SystemLogHelper.WriteLogInfo("state or dataReceived method is null");
                return true;
            }

            bool delivered = DataReceived(state.Id, state.Buffer, state.Length, state.Type);

            if (!delivered)
            {
                // This 20 ms pause on rejection paces every caller's retries, since each retry
                // goes through here.
                Thread.Sleep(20);
            }

            return delivered;
        }

        /// <summary>
        /// 获取ID
        /// </summary>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <param name="exceptIds"></param>
        /// <returns></returns>
        private int GetClientId(int minValue, int maxValue, List<int> exceptIds)
        {
            // 254 is the number of ids from 1 to 254; when all are taken it returns 0, below
            // MIN_SOCKET_ID.
            if (exceptIds.Count >= 254)
            {
                SystemLogHelper.WriteLogInfo("proxy do not have free sid to use");
                return 0;
            }

            // Tries minValue first, then random values with a 20 ms pause between tries. Example:
            // with ids 1 and 2 in use, 1 is rejected and random draws continue until one falls
            // outside {1, 2}.
            int clientId = minValue;
            while (exceptIds != null && exceptIds.Contains(clientId))
            {
                Thread.Sleep(20);
                clientId = random.Next(minValue, maxValue);
            }

            return clientId;
        }

        /// <summary>
        /// 关闭Socket委托
        /// </summary>
        /// <param name="socketId"></param>
        public delegate void CloseSocket(int socketId);

        /// <summary>
        /// 收到数据委托
        /// </summary>
        /// <param name="socketId"></param>
        /// <param name="buffer"></param>
        /// <param name="length"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public delegate bool ReceiveData(int socketId, byte[] buffer, int length, P2PChannelType type);
    }
}
