/*
 * JSON object describing a developer's agreement signature: type, country, version, language, sign
 * type and sign id. The application details sit in a nested "contractApplication" object.
 */
using System;
using Newtonsoft.Json;

namespace Recreation.CommonLibrary.Model.Agreement
{
    public class DeveloperSignatureInfo
    {
        [JsonProperty("agrType")]
        public long AgrType { set; get; }

        [JsonProperty("country")]
        public string Country { set; get; }

        [JsonProperty("version")]
        public long Version { set; get; }

        [JsonProperty("language")]
        public string Language { set; get; }

        [JsonProperty("signType")]
        public long SignType { set; get; }

        [JsonProperty("signId")]
        public string SignId { set; get; }

        [JsonProperty("contractApplication")]
        public ContractGenerationApplicationInformation ContractApplication { set; get; }
    }

    /// <summary>
    /// This nested object appears under "contractApplication" and carries a numeric prmId and a
    /// developerName string.
    /// </summary>
    public class ContractGenerationApplicationInformation
    {
        [JsonProperty("prmId")]
        public long PrmId { set; get; }

        [JsonProperty("developerName")]
        public string DeveloperName { set; get; }
    }
}
