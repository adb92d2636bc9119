/*
 * Returns true when any non-loopback network interface is up; it does not test whether a server
 * can be reached.
 */
using System.Net.NetworkInformation;

namespace Recreation.CommonLibrary.Infrastructure
{
    public class NetworkHelper
    {
        /// <summary>
        /// 本机是否连接了网络
        /// </summary>
        public static bool CheckHostNetworkConnected()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
