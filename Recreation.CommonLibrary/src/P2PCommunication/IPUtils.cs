/*
 * Finds a local IPv4 address and free port numbers. The address is the first IPv4 entry that a DNS
 * lookup of the host's own name returns. A free port comes from one of two approaches.
 * GetAvailablePort binds a socket to port 0 so the OS assigns a port. The GetUsablePort overloads
 * draw random ports until one is missing from a single snapshot of local listeners and
 * connections, which PortIsUsed builds.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Recreation.CommonLibrary.P2PCommunication
{
    public class IPUtils
    {
        /// <summary>
        /// Random.Next treats MAX_PORT as exclusive, so drawn ports fall in 1024..65534.
        /// </summary>
        private const int MIN_PORT = 1024;
        private const int MAX_PORT = 65535;

        /// <summary>
        /// 获取本机的ipv4地址
        /// </summary>
        /// <returns>ipv4地址</returns>
        public static IPAddress GetLocalIPAddress()
        {
            // Stays null when the lookup throws or yields no IPv4 entry, so callers receive null
            // in both cases.
            IPAddress ipv4 = null;

            try
            {
                IPAddress[] addressList = Dns.GetHostAddresses(Dns.GetHostName());
                for (int i = 0; i < addressList.Length; i++)
                {
                    // IPv6 entries are skipped, and the first IPv4 entry in DNS order wins.
                    if (addressList[i].AddressFamily == AddressFamily.InterNetwork)
                    {
                        ipv4 = addressList[i];
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, and null is returned.
                SystemLogHelper.WriteErrorInfo("get local ip address exception",e);
            }

            return ipv4;
        }

        /// <returns>端口号</returns>
        public static int GetAvailablePort(IPAddress address)
        {
            int port = -1;
            using (Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp))
            {
                // Port 0 makes the OS pick a free port, which LocalEndPoint reports after the
                // bind. The socket is disposed on return, so that port is released again.
                socket.Bind(new IPEndPoint(address, 0));
                socket.Listen(1);
                port = ((IPEndPoint)socket.LocalEndPoint).Port;
            }

            return port;
        }

        /// <returns>端口号</returns>
        public static int GetUsablePort()
        {
            SystemLogHelper.WriteLogInfo("p2p proxy server: getusableport 》 begin 1");
            // The snapshot is taken once, and the loop below checks every draw against it.
            IList ports = PortIsUsed();
            int port = 0;
            bool inUse = true;
            Random random = new Random((int)DateTime.Now.Ticks);
            SystemLogHelper.WriteLogInfo("p2p proxy server: getusableport 》 begin 2");
            // If PortIsUsed failed and returned an empty list, the first draw is accepted.
            while (inUse)
            {
                port = random.Next(MIN_PORT, MAX_PORT);
                inUse = ports.Contains(port);
            }
            SystemLogHelper.WriteLogInfo($"p2p proxy server: getusableport 》 port : {port}");
            return port;
        }

        public static int GetUsablePort(int exceptPort)
        {
            IList ports = PortIsUsed();

            int port = 0;

            bool inUse = true;

            Random random = new Random((int)DateTime.Now.Ticks);
            while (inUse)
            {
                port = random.Next(MIN_PORT, MAX_PORT);

                // For example, with exceptPort 5000, drawing 5000 forces another draw even if
                // nothing uses 5000.
                inUse = exceptPort == port || ports.Contains(port);
            }

            return port;
        }


        /// <summary>
        /// Collects the ports of TCP listeners, UDP listeners and the local side of active TCP
        /// connections. Duplicates are kept, which is harmless for Contains. If a query throws, the
        /// list is returned empty.
        /// </summary>
        private static IList PortIsUsed()
        {
            //创建一个用于记录已被占用端口号的集合
            IList occupiedPorts = new ArrayList();
            try
            {
                SystemLogHelper.WriteLogInfo("p2p proxy server: port is used 》begin 1");
                //获取本地计算机的网络连接和通信统计数据的信息
                IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
                SystemLogHelper.WriteLogInfo("p2p proxy server: port is used 》begin 2");
                //返回本地计算机上的TCP连接的信息
                IPEndPoint[] ipsTCP = ipGlobalProperties.GetActiveTcpListeners();
                SystemLogHelper.WriteLogInfo("p2p proxy server: port is used 》begin 3");
                //返回本地计算机上的UDP监听程序的信息
                IPEndPoint[] ipsUDP = ipGlobalProperties.GetActiveUdpListeners();
                SystemLogHelper.WriteLogInfo("p2p proxy server: port is used 》begin 4");
                //返回有关本地计算机上的活动TCP连接的信息
                TcpConnectionInformation[] tcpConnInfoArray = ipGlobalProperties.GetActiveTcpConnections();
                SystemLogHelper.WriteLogInfo("p2p proxy server: port is used 》begin 5");
                foreach (var ip in ipsTCP)
                {
                    //将TCP监听的端口号加入集合
                    occupiedPorts.Add(ip.Port);
                }

                foreach (var ip in ipsUDP)
                {
                    //将UDP监听的端口号加入集合
                    occupiedPorts.Add(ip.Port);
                }

                foreach (var conn in tcpConnInfoArray)
                {
                    //将处于活动状态的TCP连接监听的端口号加入集合
                    occupiedPorts.Add(conn.LocalEndPoint.Port);
                }
                SystemLogHelper.WriteLogInfo("p2p proxy server: port is used 》begin 6");
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("p2p proxy server: portisused 》error :" + ex.ToString());
            }
            return occupiedPorts;
        }
    }
}
