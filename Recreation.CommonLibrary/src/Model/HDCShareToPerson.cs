/*
 * Request to share an album's files with a person, built on BaseRequest. Each file is listed with
 * its id, owner and name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Recreation.CommonLibrary.Model
{
    public class HDCShareToPerson : BaseRequest
    {
        [JsonProperty("albumId")]
        public  long AlbumId { get; set; }

        [JsonProperty("albumType")]
        public int AlbumType { get; set; }

        [JsonProperty("albumName")]
        public string AlbumName { get; set; }

        [JsonProperty("fileIds")]
        public List<FileIds> FileIds { get; set; }

    }

    /// <summary>
    /// This is one entry of the "fileIds" array. OwnerId is an int here, unlike the long owner ids
    /// in other models.
    /// </summary>
    public class FileIds
    {
        [JsonProperty("fileId")]
        public long FileId { get; set; }
        [JsonProperty("ownerId")]
        public int OwnerId { get; set; }

        [JsonProperty("fileName")]
        public string FileName { get; set; }
    }
}
