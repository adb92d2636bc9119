/*
 * Per-agreement signing status: type, country, language, signed version, branch, sign time,
 * isAgree and needSign. It also has the three version numbers from VersionInfo and the signing
 * fields from SignatureInfo.
 */
using Newtonsoft.Json;
using System;

namespace Recreation.CommonLibrary.Model
{
    public class UserSignatureStatus
    {
        /// <summary>
        /// This is an int here, while SignatureInfo and ConsumerAgreementRevokeInformation use long
        /// for agrType. Copying values between them needs a narrowing cast.
        /// </summary>
        [JsonProperty("agrType")]
        public int AgrType { set; get; }

        [JsonProperty("country")]
        public string Country { set; get; }

        [JsonProperty("language")]
        public string Language { set; get; }

        [JsonProperty("version")]
        public long Version { set; get; }

        [JsonProperty("branchId")]
        public int BranchId { set; get; }

        [JsonProperty("signTime")]
        public long SignTime { set; get; }

        [JsonProperty("isAgree")]
        public bool IsAgree { set; get; }

        /// <summary>
        /// These three keys match VersionInfo's, and needSign matches
        /// VersionInformationWithResignJudgement, yet this class does not inherit from either.
        /// </summary>
        [JsonProperty("latestVersion")]
        public long LatestVersion { set; get; }

        [JsonProperty("newestVersion")]
        public long NewestVersion { set; get; }

        [JsonProperty("matchedVersion")]
        public long MatchedVersion { set; get; }

        [JsonProperty("needSign")]
        public bool NeedSign { set; get; }

        [JsonProperty("contentTag")]
        public string ContentTag { set; get; }

        [JsonProperty("signType")]
        public long SignType { set; get; }

        [JsonProperty("signId")]
        public string SignId { set; get; }

        [JsonProperty("clientSignTime")]
        public long ClientSignTime { set; get; }
    }
}
