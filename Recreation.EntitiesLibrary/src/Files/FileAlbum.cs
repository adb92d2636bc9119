using Newtonsoft.Json;
using System;

namespace Recreation.EntitiesLibrary.Files
{
    public class AlbumFiles
    {
        public long AlbumId { get; set; }
        public string[] Files { get; set; }
    }
    public class FileAlbum
    {
        [JsonProperty("albumId")]
        public long AlbumId;
        [JsonProperty("files")]
        public string[] Files;
    }

    /// <summary>
    /// 备份数据实体类
    /// </summary>
    public class FileBackupDataEntity
    {
        /// <summary>
        /// 视频路径集
        /// </summary>
        public string DocumentPath { get; set; }
        /// <summary>
        /// 音频文件路径集
        /// </summary>
        public string AudioPath { get; set; }
        /// <summary>
        /// 测试路径
        /// </summary>
        public string Path { get; set; }
    }
    /// <summary>
    /// 备份实体类
    /// </summary>
    public class FileBackupEntity
    {
        /// <summary>
        /// 文件列表版本号
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// 文件数据
        /// </summary>
        public FileBackupDataEntity Data { get; set; }
    }
}
