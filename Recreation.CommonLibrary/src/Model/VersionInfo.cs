/*
 * Base JSON object with agreement type, country, branch and three version numbers: latest, newest
 * and matched. VersionInformationWithResignJudgement extends it with needSign.
 */
using Newtonsoft.Json;

namespace Recreation.CommonLibrary.Model
{
    public class VersionInfo
    {
        [JsonProperty("agrType")]
        public int AgrType { set; get; }

        [JsonProperty("country")]
        public string Country { set; get; }

        /// <summary>
        /// This is an int here, as in UserSignatureStatus, while AgreementInfo and SignatureInfo
        /// hold branchId as long.
        /// </summary>
        [JsonProperty("branchId")]
        public int BranchId { set; get; }

        [JsonProperty("latestVersion")]
        public long LatestVersion { set; get; }

        [JsonProperty("newestVersion")]
        public long NewestVersion { set; get; }

        [JsonProperty("matchedVersion")]
        public long MatchedVersion { set; get; }
    }
}
