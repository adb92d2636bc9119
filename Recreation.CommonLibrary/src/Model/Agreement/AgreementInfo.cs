/*
 * JSON object for one agreement entry, holding its type, country, branch id and a list of grey
 * keyword strings under camelCase keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Recreation.CommonLibrary.Model.Agreement
{
    public class AgreementInfo
    {
        [JsonProperty("agrType")]
        public long AgrType { set; get; }

        [JsonProperty("country")]
        public string Country { set; get; }

        [JsonProperty("branchId")]
        public long BranchId { set; get; }

        [JsonProperty("greyKeyWordList")]
        public List<string> GreyKeyWordList { set; get; }
    }
}
