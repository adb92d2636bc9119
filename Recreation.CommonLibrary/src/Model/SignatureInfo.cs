/*
 * One signature status entry with agreement type, country, branch, language, an isAgree flag and
 * grey keywords. The signing fields match ConsumerAgreementRevokeInformation.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace Recreation.CommonLibrary.Model
{
    /// <summary>
    /// GetAllSignatureStatus 响应数据
    /// </summary>
    public  class SignatureInfo
    {
        [JsonProperty("agrType")]
        public long AgrType { set; get; }

        [JsonProperty("country")]
        public string Country { set; get; }

        [JsonProperty("branchId")]
        public long BranchId { set; get; }

        [JsonProperty("language")]
        public string Language { set; get; }

        /// <summary>
        /// This is a JSON boolean, so true or false is needed rather than 0 or 1.
        /// </summary>
        [JsonProperty("isAgree")]
        public bool IsAgree { set; get; }

        [JsonProperty("greyKeyWordList")]
        public List<string> GreyKeyWordList { set; get; }

        [JsonProperty("contentTag")]
        public string ContentTag { set; get; }

        [JsonProperty("signType")]
        public long SignType { set; get; }

        [JsonProperty("signId")]
        public string SignId { set; get; }

        /// <summary>
        /// Same key and bool type as ConsumerAgreementRevokeInformation.InverseId, so the two
        /// objects can be filled from the same values.
        /// </summary>
        [JsonProperty("inverseId")]
        public bool InverseId { set; get; }

        [JsonProperty("clientSignTime")]
        public long ClientSignTime { set; get; }
    }
}
