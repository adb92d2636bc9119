using Newtonsoft.Json;
using Recreation.CommonLibrary.Model.Agreement;

namespace Recreation.CommonLibrary.Model
{
    /// <summary>
    /// 查询第三方协议签署结果协议版本信息（含是否发起重签判定）
    /// </summary>
    public class AgreementVersionRequestWithResignJudgement : AgreementInfo
    {
        /// <summary>
        /// 本地协议版本号
        /// </summary>
        [JsonProperty("fromVersion")]
        public long FromVersion { get; set; }
    }
}
