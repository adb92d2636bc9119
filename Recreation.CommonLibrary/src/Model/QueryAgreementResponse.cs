using Newtonsoft.Json;
using System.Collections.Generic;

namespace Recreation.CommonLibrary.Model
{
    /// <summary>
    /// 查询协议 响应
    /// </summary>
    public class QueryAgreementResponse
    {
        /// <summary>
        /// 错误码
        /// </summary>
        [JsonProperty("errorCode")]
        public long ErrorCode { get; set; }

        /// <summary>
        /// 错误描述
        /// </summary>
        [JsonProperty("errorMessage")]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// 用户协议签名状态列表
        /// </summary>
        [JsonProperty("signInfo")]
        public List<UserSignatureStatus> SignInfo { get; set; }

        /// <summary>
        /// 协议版本列表
        /// </summary>
        [JsonProperty("versionInfo")]
        public List<VersionInfo> VersionInfo { get; set; }

        /// <summary>
        /// 成长守护签署指示
        /// </summary>
        [JsonProperty("growUpSignIndication")]
        public long GrowUpSignIndication { get; set; }
    }
}
