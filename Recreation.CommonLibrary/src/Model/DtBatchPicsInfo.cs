/*
 * Query or result object for a batch of pictures in an album, with id, type, owner, wanted count,
 * lastRowId and data type. AlbumName has no JsonProperty, so by default it is serialized under its
 * C# name.
 */
using Newtonsoft.Json;

namespace Recreation.CommonLibrary.Model
{
    public class DtBatchPicsInfo
    {
        [JsonProperty("albumId")]
        public long AlbumId { get; set; }

        [JsonProperty("albumType")]
        public int AlbumType { get; set; }

        [JsonProperty("addTime")]
        public long AddTime { get; set; }  

        [JsonProperty("ownerId")]
        public long OwnerId { get; set; }

        [JsonProperty("picWantedNum")]
        public long PicWantedNum { get; set; }

        [JsonProperty("lastRowId")]
        public long LastRowId { get; set; }

        [JsonProperty("dataType")]
        public long DataType { get; set; }

        /// <summary>
        /// 图片相册名称(AlbumType=2时返回)
        /// </summary>
        public string AlbumName { get; set; }
    }
}
