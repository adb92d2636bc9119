using Newtonsoft.Json;
using System.Collections.Generic;

namespace Recreation.CommonLibrary.Model
{
    /// <summary>
    /// 查询协议签署结果 请求
    /// </summary>
    public class QueryAgreementRequest
    {
        /// <summary>
        /// 查询响应列表
        /// </summary>
        [JsonProperty("agrInfo")]
        public List<ConsumerAgreementQueryCondition> AgrInfo { get; set; }

        /// <summary>
        /// 获取版本号标志
        /// </summary>
        [JsonProperty("obtainVersion")]
        public bool ObtainVersion { get; set; }


        /// <summary>
        /// 客户端版本号
        /// </summary>
        [JsonProperty("clientVersion")]
        public string ClientVersion { get; set; }
    }
}
