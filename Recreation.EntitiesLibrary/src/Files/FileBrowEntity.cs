/*
 * Carries the paging, sorting and filtering parameters of a file-browse call and the generic
 * envelope its reply is read into. Json.NET writes SortType and Category as numbers, and writes
 * Filter, which has StringEnumConverter, as its member name. Filter has no JsonProperty, so its
 * key stays "Filter".
 */
using MemoSpace.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Extend;
using System;

namespace Recreation.EntitiesLibrary.Files
{
    /// <summary>
    /// 文件浏览请求实体类
    /// </summary>
    public class FileBrowRequestEntity
    {
        /// <summary>
        /// 文件排序方式
        /// </summary>
        [JsonProperty("sortType")]
        public FileSortType SortType { get; set; }
        /// <summary>
        /// 逆序模式
        /// </summary>
        [JsonProperty("order")]
        public string Order { get; set; }
        /// <summary>
        /// 起始行
        /// </summary>
        [JsonProperty("offset")]
        public long Offset { get; set; }
        /// <summary>
        /// 查询文件总数
        /// </summary>
        [JsonProperty("limit")]
        public int Limit { get; set; }
        /// <summary>
        /// 筛选类型
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public FilterType Filter { get; set; }
        /// <summary>
        /// 相册集合类型
        /// </summary>
        [JsonProperty("category")]
        public DiskSpaceType Category { get; set; }
        /// <summary>
        /// 相册标志位
        /// </summary>
        [JsonProperty("append")]
        public string Append { get; set; }
    }
    /// <summary>
    /// 文件浏览返回实体类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class FileBrowResponseEntity<T>
    {
        public string Version { get; set; }
        /// <summary>
        /// Nullable, so a reply that omits the code deserializes as null rather than 0, letting a
        /// caller tell a missing code from a zero one.
        /// </summary>
        public int? Code { get; set; }
        public string Desc { get; set; }
        public T Data { get; set; }
    }
}
