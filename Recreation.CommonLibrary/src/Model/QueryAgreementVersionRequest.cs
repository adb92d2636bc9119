using Newtonsoft.Json;
using System.Collections.Generic;

namespace Recreation.CommonLibrary.Model
{
    /// <summary>
    /// 查询协议版本 请求
    /// </summary>
    public class QueryAgreementVersionRequest
    {
        /// <summary>
        /// 协议号信息(可多个)
        /// </summary>
        [JsonProperty("agrInfo")]
        public List<AgreementVersionRequestWithResignJudgement> AgrInfo { get; set; }

        /// <summary>
        /// 客户端版本号
        /// </summary>
        [JsonProperty("clientVersion")]
        public string ClientVersion { get; set; }


        /// <summary>
        /// 历史版本信息请求
        /// </summary>
        [JsonProperty("historyVersionRequest")]
        public List<AgreementInformationRequest> HistoryVersionRequest { get; set; }
    }

    /// <summary>
    /// 历史版本信息请求
    /// </summary>
    public class AgreementInformationRequest
    {
        /// <summary>
        /// 协议号
        /// </summary>
        [JsonProperty("agrType")]
        public long AgrType { get; set; }

        /// <summary>
        /// 国家
        /// </summary>
        [JsonProperty("country")]
        public string Country { get; set; }
    }
}
