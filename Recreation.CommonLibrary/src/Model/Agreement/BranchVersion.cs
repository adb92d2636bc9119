/*
 * JSON object holding one branch's list of online version configurations under
 * "onlineVersionList".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Recreation.CommonLibrary.Model.Agreement
{
    public class BranchVersion
    {
        [JsonProperty("onlineVersionList")]
        public List<ConsumerAgreementVersionConfiguration> OnlineVersionList { set; get; }
    }
}
