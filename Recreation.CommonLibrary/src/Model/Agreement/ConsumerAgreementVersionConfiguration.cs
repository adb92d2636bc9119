/*
 * JSON object for one agreement version: its number, a changeVisible flag, and updateAt kept as a
 * raw string. forceSign is a long, not a bool.
 */
using Newtonsoft.Json;

namespace Recreation.CommonLibrary.Model.Agreement
{
    public class ConsumerAgreementVersionConfiguration
    {
        [JsonProperty("versionNo")]
        public long VersionNo { set; get; }

        [JsonProperty("changeVisible")]
        public bool ChangeVisible { set; get; }

        [JsonProperty("updateAt")]
        public string UpdateAt { set; get; }

        [JsonProperty("forceSign")]
        public long ForceSign { set; get; }
    }
}
