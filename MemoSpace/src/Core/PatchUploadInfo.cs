/*
 * Data shapes for uploading a patch file. PatchUploadInfo carries the file's MD5 and SHA-256, its
 * size, the HTTP method, the target URL, the object id and a PatchUploadHeader set, all mapped to
 * JSON names by Newtonsoft attributes. FilePath is only for local use, because JsonIgnore leaves
 * it out of serialization.
 */
using Newtonsoft.Json;

namespace MemoSpace.Core
{
    /// <summary>
    /// 补丁上传信息
    /// </summary>
    public class PatchUploadInfo
    {
        /// <summary>
        /// 本地文件路径
        /// </summary>
        [JsonIgnore]
        public string FilePath { get; set; }

        [JsonProperty("fileMd5")]
        public string FileMd5 { get; set; }

        [JsonProperty("fileSha256")]
        public string FileSha256 { get; set; }

        [JsonProperty("fileSize")]
        public long FileSize { get; set; }

        [JsonProperty("method")]
        public string UploadMethod { get; set; }

        [JsonProperty("uploadUrl")]
        public string UploadUrl { get; set; }

        [JsonProperty("headers")]
        public PatchUploadHeader UploadHeaders { get; set; }

        [JsonProperty("objectId")]
        public string ObjectId { get; set; }
    }

    /// <summary>
    /// 补丁上传请求头
    /// </summary>
    public class PatchUploadHeader
    {
        [JsonProperty("Authorization")]
        public string Authorization { get; set; }

        /// <summary>
        /// x-amz-content-sha256 and x-amz-date are the header names used in Amazon S3 request
        /// signing. JsonProperty keeps these exact spellings, hyphens included, in the JSON.
        /// </summary>
        [JsonProperty("x-amz-content-sha256")]
        public string ContentSha256 { get; set; }

        [JsonProperty("x-amz-date")]
        public string Date { get; set; }

        [JsonProperty("Host")]
        public string Host { get; set; }

        [JsonProperty("user-agent")]
        public string UserAgent { get; set; }

        [JsonProperty("Content-MD5")]
        public string ContentMD5 { get; set; }

        [JsonProperty("Content-Length")]
        public long ContentLength { get; set; }

        [JsonProperty("Content-Type")]
        public string ContentType { get; set; }
    }
}
