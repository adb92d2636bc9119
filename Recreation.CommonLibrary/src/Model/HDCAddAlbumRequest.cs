/*
 * Request to add files to an album, built on BaseRequest, so it also carries clientType and a
 * computed deviceId. A matching response type lists the file ids that succeeded and those that
 * failed.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Recreation.CommonLibrary.Model
{
    public class HDCAddAlbumRequest:BaseRequest
    {
        [JsonProperty("albumId")]
        public long AlbumId { get; set; }
        [JsonProperty("albumName")]
        public string AlbumName { get; set; }
        [JsonProperty("albumType")]
        public int AlbumType { get; set; }
        [JsonProperty("membs")]
        public List<PhotoFileInfo> Membs { get; set; }

        /// <summary>
        /// It has no JsonProperty, so by default it is serialized as "AddTime", unlike the
        /// camelCase keys above.
        /// </summary>
        public long AddTime { get; set; }
    }

    public class BaseResponse
    {
        public long Code { get; set; }
        public string Des { get; set; }
    }

    /// <summary>
    /// Code and Des come from BaseResponse, and the two lists split the requested files by outcome.
    /// </summary>
    public class AlbumMemb : BaseResponse
    {
        public List<PhotoFileInfo> SucIds { get; set; }
        public List<PhotoFileInfo>  FailIds { get; set; }
    }
}
