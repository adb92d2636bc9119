/*
 * JSON request to withdraw agreements. It carries the list of revoke entries, an aaid string, and
 * the device description from IdPlaintextDeviceInformation.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Recreation.CommonLibrary.Model.Agreement;

namespace Recreation.CommonLibrary.Model
{
    /// <summary>
    /// WithdrawalAgreement 请求数据
    /// </summary>
    public class WithdrawalAgreementRequest
    {
        [JsonProperty("revokeInfo")]
        public List<ConsumerAgreementRevokeInformation> RevokeInfo { set; get; }

        [JsonProperty("aaid")]
        public string Aaid { set; get; }

        [JsonProperty("deviceInfo")]
        public IdPlaintextDeviceInformation DeviceInfo { set; get; }
    }
}
