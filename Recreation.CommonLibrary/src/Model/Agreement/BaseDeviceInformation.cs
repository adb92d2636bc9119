/*
 * Device fields shared by agreement requests: numeric idType and deviceType plus a deviceModel
 * string. IdPlaintextDeviceInformation extends it with deviceId.
 */
using Newtonsoft.Json;

namespace Recreation.CommonLibrary.Model.Agreement
{
    public class BaseDeviceInformation
    {
        [JsonProperty("idType")]
        public int IdType { set; get; }

        [JsonProperty("deviceType")]
        public int DeviceType { set; get; }

        [JsonProperty("deviceModel")]
        public string DeviceModel { set; get; }
    }
}
