/*
 * JSON response carrying errorCode and errorMessage, plus the list of AgreementInformationResponse
 * entries under "agreementInfo".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Recreation.CommonLibrary.Model.Agreement
{
    public class AgreementResponse
    {
        [JsonProperty("errorCode")]
        public int ErrorCode { set; get; }

        [JsonProperty("errorMessage")]
        public string ErrorMessage { set; get; }

        [JsonProperty("agreementInfo")]
        public List<AgreementInformationResponse> AgreementInfo { set; get; }
    }
}
