/*
 * Holds one process-wide, writable client type number, starting at 3.
 */
namespace Recreation.ServiceClientLibrary
{
    using Newtonsoft.Json;

    public class ClientSetting
    {
        [JsonProperty("clientType")]
        public static int ClientType = 3;
    }
}
