using Newtonsoft.Json;
using System.Collections.Generic;

namespace Recreation.CommonLibrary.Model
{
    /// <summary>
    /// 提交协议签署请求
    /// </summary>
    public class SignAgreementRequest
    {
        /// <summary>
        /// 电子协议commitment签署信息
        /// </summary>
        [JsonProperty("signInfo")]
        public List<SignatureInfo> SignInfo { get; set; }

        /// <summary>
        /// aaid
        /// </summary>
        [JsonProperty("aaid")]
        public string Aaid { get; set; }

        /// <summary>
        /// 设备信息
        /// </summary>
        [JsonProperty("deviceInfo")]
        public IdPlaintextDeviceInformation DeviceInfo { get; set; }

        /// <summary>
        /// 客户端版本号
        /// </summary>
        [JsonProperty("clientVersion")]
        public string ClientVersion { get; set; }
    }
}
