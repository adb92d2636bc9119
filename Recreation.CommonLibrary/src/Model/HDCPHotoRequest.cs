/*
 * Request carrying clientType and the files to fetch. It does not extend BaseRequest, so no
 * deviceId is sent.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Recreation.CommonLibrary.Model
{
    public class HDCPHotoRequest
    {
        [JsonProperty("clientType")]
        public int ClientType { get; set; }

        /// <summary>
        /// This serializes as an array of objects, e.g. [{"fileId":5}].
        /// </summary>
        [JsonProperty("fileIds")]
        public List<PhotoFileInfo> FileIds { get; set; }
    }

    public class PhotoFileInfo
    {
        [JsonProperty("fileId")]
        public long FileId { get; set; }
    }
}
