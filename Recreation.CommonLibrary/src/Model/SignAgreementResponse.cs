/*
 * JSON response carrying only errorCode and errorMessage.
 */
using Newtonsoft.Json;

namespace Recreation.CommonLibrary.Model
{
    public class SignAgreementResponse
    {
        [JsonProperty("errorCode")]
        public int ErrorCode { get; set; }

        [JsonProperty("errorMessage")]
        public string ErrorMessage { get; set; }
    }
}
