using Newtonsoft.Json;
using Recreation.CommonLibrary.Model.Agreement;
using System.Collections.Generic;

namespace Recreation.CommonLibrary.Model
{
    /// <summary>
    /// 查询协议版本 响应
    /// </summary>
    public class QueryAgreementVisonResponse
    {
        /// <summary>
        /// 响应码
        /// </summary>
        [JsonProperty("errorCode")]
        public long ErrorCode { get; set; }

        /// <summary>
        /// 错误描述
        /// </summary>
        [JsonProperty("errorMessage")]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// 当前最新协议号包含重签判定
        /// </summary>
        [JsonProperty("versionInfo")]
        public List<VersionInformationWithResignJudgement> VersionInfo { get; set; }

        /// <summary>
        /// 包含历史版本等信息
        /// </summary>
        [JsonProperty("historyVersionInfo")]
        public List<AgreementInformationResponse> HistoryVersionInfo { get; set; }
    }
}
