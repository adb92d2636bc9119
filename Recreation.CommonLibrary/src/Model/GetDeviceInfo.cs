/*
 * Envelope whose "body" key holds a DeviceInfoBody; it is used to read device details from JSON.
 */
using Newtonsoft.Json;

namespace Recreation.CommonLibrary.Model
{
    public class GetDeviceInfo
    {
        [JsonProperty("body")]
        public DeviceInfoBody DeviceInfoBody { get; set; }
    }

    /// <summary>
    /// Keys here are PascalCase and match the property names. Every value, CpuCores and Frequency
    /// included, is kept as a string, so a JSON number in those fields would be read into text.
    /// </summary>
    public class DeviceInfoBody
    {
        [JsonProperty("SerialNumber")]
        public string SerialNumber { get; set; }
        [JsonProperty("MacAddress")]
        public string MacAddress { get; set; }
        [JsonProperty("FriendlyName")]
        public string FriendlyName { get; set; }
        [JsonProperty("DeviceName")]
        public string DeviceName { get; set; }
        [JsonProperty("CpuName")]
        public string CpuName { get; set; }
        [JsonProperty("CpuCores")]
        public string CpuCores { get; set; }
        [JsonProperty("Frequency")]
        public string Frequency { get; set; }
    }
}
