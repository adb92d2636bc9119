/*
 * Photo search request built on BaseRequest, with query text, field/query filter pairs, uuid,
 * paging-style From and Size, and a Sort code.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Recreation.CommonLibrary.Model
{
    public class HDCPhotoSearchRequest:BaseRequest
    {
        public string Query { get; set; }

        public List<Filters> Filters { get; set; }

        public string Uuid { get; set; }

        public int From { get; set; }

        public int Size { get; set; }

        public int Sort { get; set; }
    }

    public class BaseRequest
    {
        [JsonProperty("clientType")]
        public int ClientType { get; set; }
        /// <summary>
        /// This is get-only and calls SystemHelper.GetPCVersion on every read. Newtonsoft writes it
        /// out but skips it when reading JSON back in.
        /// </summary>
        [JsonProperty("deviceId")]
        public string DeviceId { get { return SystemHelper.GetPCVersion(); } }
    }

    public class Filters
    {
        public string Field { get; set; }

        public string Query { get; set; }
    }
}
