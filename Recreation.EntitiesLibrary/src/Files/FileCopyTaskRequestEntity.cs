using MemoSpace.Helpers;
using Newtonsoft.Json;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Extend;
using System;

namespace Recreation.EntitiesLibrary.Files
{
    /// <summary>
    /// 文件操作实体类
    /// </summary>
    [Serializable]
    public class FileCopyTaskRequestEntity
    {
        /// <summary>
        /// ;是否自动重命名
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// 原始路径列表
        /// </summary>
        [JsonProperty("sCategory")]
        public string SCategory { get; set; }
        /// <summary>
        ///原始路径列表
        /// </summary>
        [JsonProperty("sPaths")]
        public string[] SPaths { get; set; }
        /// <summary>
        /// 目的路径
        /// </summary>
        [JsonProperty("dCategory")]
        public string DCategory { get; set; }
        /// <summary>
        /// 目的路径
        /// </summary>
        [JsonProperty("dPath")]
        public string DPath { get; set; }
        /// <summary>
        /// 若移动成回收站则使用
        /// </summary>
        [JsonProperty("dVersion")]
        public long DVersion { get; set; }
        /// <summary>
        /// 只有收藏文件才有
        /// </summary>
        [JsonProperty("fileId")]
        public long FileId { get; set; }

        /// <summary>
        /// 操作类型
        /// </summary>
        public TaskOperationType TaskOperationType { get;set;}
    }
}
