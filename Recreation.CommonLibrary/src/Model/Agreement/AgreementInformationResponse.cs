/*
 * JSON object for one agreement returned by the server, with its type, country and latest branch
 * id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Recreation.CommonLibrary.Model.Agreement
{
    public class AgreementInformationResponse
    {
        [JsonProperty("agrType")]
        public long AgrType { set; get; }

        [JsonProperty("country")]
        public string Country { set; get; }

        [JsonProperty("latestBranchId")]
        public int LatestBranchId { set; get; }

        /// <summary>
        /// The JSON object's property names become the dictionary keys, and each maps to that
        /// branch's BranchVersion list of online versions.
        /// </summary>
        [JsonProperty("versionsOfBranches")]
        public Dictionary<string, BranchVersion> VersionsOfBranches { set; get; }
    }
}
