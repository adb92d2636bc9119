/*
 * Plain holder for device identity, status strings, a file path and name, and a creation time; no
 * property validates input or notifies on change.
 */
namespace Recreation.EntitiesLibrary.Setting
{
    /// <summary>
    /// 同步协议数据实体类
    /// </summary>
    public class ThisSettingServiceEntify
    {
        public bool IsStart { get; set; }
        public string DeviceStatus { get; set; }
        public string DevId { get; set; }
        public string DeviceSN { get; set; }
        public string Status { get; set; }
        public string FilePath { get; set; }
        public string Name { get; set; }
        public string SyncDoor { get; set; }
        public long CreateTime { get; set; }
    }
}
