/*
 * JSON request body that wraps a list of agreement items under the key "agrInfo".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Recreation.CommonLibrary.Model.Agreement
{
    public class AgreementRequest
    {
        [JsonProperty("agrInfo")]
        public List<AgreementInformationRequest> AgrInfo { set; get; }
    }
}
