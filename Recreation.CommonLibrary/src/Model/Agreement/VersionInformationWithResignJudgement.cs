/*
 * Adds a needSign flag to every JSON field inherited from VersionInfo, since Newtonsoft also
 * writes base-class properties.
 */
using Newtonsoft.Json;
using Recreation.CommonLibrary.Model;

namespace Recreation.CommonLibrary.Model.Agreement
{
    public class VersionInformationWithResignJudgement : VersionInfo
    {
        [JsonProperty("needSign")]
        public bool NeedSign { set; get; }
    }
}
