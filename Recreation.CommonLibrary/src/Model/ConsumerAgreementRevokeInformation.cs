/*
 * Describes one agreement to revoke, sent as an item of WithdrawalAgreementRequest's "revokeInfo"
 * list. Its keys are the same as SignatureInfo's, minus branchId, isAgree and greyKeyWordList.
 */
using Newtonsoft.Json;

namespace Recreation.CommonLibrary.Model
{
    /// <summary>
    /// 撤回协议的内存信息
    /// </summary>
    public class ConsumerAgreementRevokeInformation
    {
        /// <summary>
        /// 协议类型
        /// </summary>
        [JsonProperty("agrType")]
        public long AgrType { set; get; }

        /// <summary>
        /// 国家
        /// </summary>
        [JsonProperty("country")]
        public string Country { set; get; }

        /// <summary>
        /// 协议语言
        /// </summary>
        [JsonProperty("language")]
        public string Language { set; get; }

        /// <summary>
        /// 商业合作方提供的签署特定版本对应的标示，如HiSign是一种获得通用支持的电子签署技术应用。
        /// 注：英文、数字、下划线、横线，最大长度64字节，版本间独立配置。
        /// 必须与协议库配置保持一致，否则请求失败。
        /// </summary>
        [JsonProperty("contentTag")]
        public string ContentTag { set; get; }

        /// <summary>
        /// This is a plain numeric code sent as the JSON number signType, with the same key and
        /// type as in SignatureInfo, UserSignatureStatus and DeveloperSignatureInfo.
        /// </summary>
        [JsonProperty("signType")]
        public long SignType { set; get; }

        /// <summary>
        /// 应用签署证书Id（长度最大128字节）。
        /// 应用签署证书id和逆数的差值不能超过设定阈值，否则无法协议签署（阈值暂定10分钟）。
        /// 签署规则：
        /// 1、应用选择拥有的register_state为"purchase_completed"的证书，即colocate-xxx的证书；
        /// 2、应用使用选择的证书初始化ECC签名模块，RSA签名模块；
        /// 3、一份协议分两次签，明文和应用签署证书Id使用RSA签署，签署结果写入signedContent的signature部分；
        /// 4、使用ECC对明文后面拼接sha256(应用签署证书Id)进行签名，签署结果写入signedContent的secondSignature部分。
        /// </summary>
        [JsonProperty("signId")]
        public string SignId { set; get; }

        /// <summary>
        /// 是否来自服务端的逆数
        /// </summary>
        [JsonProperty("inverseId")]
        public bool InverseId { set; get; }

        /// <summary>
        /// The caller's long is written unchanged as the JSON number clientSignTime. No unit or
        /// conversion is applied here.
        /// </summary>
        [JsonProperty("clientSignTime")]
        public long ClientSignTime { set; get; }
    }
}
