/*
 * Fields of the connection reports that BIDataCounter hands to the report SDK: one for each
 * P2P connection attempt and one for each heartbeat reconnect.
 */
namespace MemoSpace.Model
{
    /// <summary>
    /// 心跳重连上报数据
    /// </summary>
    public class BIHeartBeatModel
    {
        public string IsSuccess { get; set; }

        public string NetworkType { get; set; }

        public string ConnectType { get; set; }

        public string ConnectMode { get; set; }

        public int P2PSdkVersion { get; set; }

        public string KeyAppVer { get; set; }

        public string KeyPluginVer { get; set; }

        public string IsLocalLink { get; set; }
    }

    /// <summary>
    /// P2P连接上报数据
    /// </summary>
    public class BIP2PModel : BIHeartBeatModel
    {
        public string DurationLevel { get; set; }

        public string KeyPhoneOsVer { get; set; }

        public string KeyHdcDevUniqueId { get; set; }

        public long DeviceConnectDuration { get; set; }
    }
}
