using Newtonsoft.Json;
using Recreation.CommonLibrary.Model.Agreement;

namespace Recreation.CommonLibrary.Model
{
    /// <summary>
    /// 用户协议号及签署类型
    /// </summary>
    public class ConsumerAgreementQueryCondition : AgreementInfo
    {
        /// <summary>
        /// 签署类型
        /// </summary>
        [JsonProperty("signType")]
        public long SignType { get; set; }

        /// <summary>
        /// 签署ID
        /// </summary>
        [JsonProperty("signId")]
        public long SignId { get; set; }

        /// <summary>
        /// 关闭成长守护相关触发
        /// </summary>
        [JsonProperty("disableGrowUpSign")]
        public bool DisableGrowUpSign { get; set; }
    }
}
