/*
 * Extends BaseDeviceInformation with a deviceId string. It is used as the "deviceInfo" object of
 * WithdrawalAgreementRequest.
 */
using Newtonsoft.Json;
using Recreation.CommonLibrary.Model.Agreement;

namespace Recreation.CommonLibrary.Model
{
    /// <summary>
    /// DeleteAllSignature 请求数据
    /// </summary>
    public class IdPlaintextDeviceInformation:BaseDeviceInformation
    {

        [JsonProperty("deviceId")]
        public string DeviceId { set; get; }
    }
}
