/*
 * The configuration the app hands to the sync program (CommonFunHelper.SetModelToJson): where it
 * keeps its database, data and logs, which client this is, and how to reach the device.
 */
namespace MemoSpace.Model
{
    public class SyncNetInfo
    {
        public SyncDiskConfig SyncDiskConfig { get; set; }

        public NetConnection NetConnection { get; set; }
    }

    public class SyncDiskConfig
    {
        /// <summary>
        /// 十六进制编码的目录
        /// </summary>
        public string UserBaseDir { get; set; }

        public string UserDataDir { get; set; }

        public string UserLogDir { get; set; }

        public string Key { get; set; }

        public ClientInfo ClientInfo { get; set; }
    }

    public class ClientInfo
    {
        public string Name { get; set; }

        public string Mac { get; set; }

        public string Ip { get; set; }

        public string Disksn { get; set; }

        public long LastSyncTime { get; set; }
    }

    public class NetConnection
    {
        public string CertInfo { get; set; }

        public string HttpUrl { get; set; }

        public string HttpsUrl { get; set; }

        public string DataHttpUrl { get; set; }

        public string DataHttpsUrl { get; set; }

        public string Session { get; set; }

        public string Token { get; set; }

        public string DataSession { get; set; }

        public string DataToken { get; set; }

        public string User { get; set; }

        public int Status { get; set; }

        public int Type { get; set; }

        public string CertChallenge { get; set; }

        public string CertIssuer { get; set; }

        public int SafeMode { get; set; }

        /// <summary>
        /// 十六进制编码的CA证书路径
        /// </summary>
        public string CaPath { get; set; }
    }
}
