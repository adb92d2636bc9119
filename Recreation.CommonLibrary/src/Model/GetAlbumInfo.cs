using Newtonsoft.Json;
using System.Collections.Generic;

namespace Recreation.CommonLibrary.Model
{
    public class GetAlbumInfo
    {
        /// <summary>
        /// 相册id
        /// </summary>
        [JsonProperty("albumId")]
        public long AlbumId { get; set; }

        /// <summary>
        /// 相册类型
        /// </summary>
        [JsonProperty("albumType")]
        public int AlbumType { get; set; }

        /// <summary>
        /// 相册名称
        /// </summary>
        [JsonProperty("albumName")]
        public string AlbumName { get; set; }

        /// <summary>
        /// 相册封面id
        /// </summary>
        [JsonProperty("coverId")]
        public long CoverId { get; set; }

        /// <summary>
        /// 相册图片数量
        /// </summary>
        [JsonProperty("num")]
        public long Num { get; set; }

        /// <summary>
        /// 相册创建时间
        /// </summary>
        [JsonProperty("createTime")]
        public long CreateTime { get; set; }

        /// <summary>
        /// 相册属性
        /// </summary>
        [JsonProperty("albumAttr")]
        public AlbumAttrInfo AlbumAttr { get; set; }

        /// <summary>
        /// 图片缩略图索引
        /// </summary>
        [JsonProperty("thumbFilePath")]
        public string ThumbFilePath { get; set; }

        /// <summary>
        /// 封面信息
        /// </summary>
        [JsonProperty("coverInfo")]
        public List<AlbumCoverInfo> CoverInfo { get; set; }

        /// <summary>
        /// 相册属性
        /// </summary>
        [JsonProperty("attr")]
        public string Attr { get; set; }

        /// <summary>
        /// 图片uuid
        /// </summary>
        [JsonProperty("fileId")]
        public long FileId { get; set; }

        /// <summary>
        /// 查询的时候的游标
        /// </summary>
        [JsonProperty("lastRowId")]
        public long LastRowId { get; set; }

        /// <summary>
        /// 最后一张时间
        /// </summary>
        [JsonProperty("lastCreTime")]
        public long LastCreTime { get; set; }

        // json字段 datatype: 0（旧相册）， 1（dt的人物相册）， 2（dt的事件相册） 3（dt的宝宝相册）

        [JsonProperty("dataType")]
        public int DataType { get; set; }

        [JsonProperty("dynamic")]
        public int Dynamic { get; set; }

        [JsonProperty("toShareAlbum")]
        public int ToShareAlbum { get; set; }

        [JsonProperty("albumDynamicNum")]
        public long AlbumDynamicNum { get; set; }

        [JsonProperty("albumPicNum")]
        public long AlbumPicNum { get; set; }

        [JsonProperty("albumDynamicRangeStart")]
        public long AlbumDynamicRangeStart { get; set; }

        [JsonProperty("isOwner")]
        public int IsOwner { get; set; }

        [JsonProperty("modifyTime")]
        public long ModifyTime { get; set; }
    }

    public class AlbumAttrInfo
    {
        /// <summary>
        /// 性别
        /// </summary>
        public long Gender { get; set; }

        /// <summary>
        /// 生日
        /// </summary>
        public string Birth { get; set; }
    }

    public class AlbumCoverInfo
    {
        /// <summary>
        /// 封面方向
        /// </summary>
        public int Orientation { get; set; }

        /// <summary>
        /// 压缩图路径
        /// </summary>
        public string HdcFilePath { get; set; }

        /// <summary>
        /// 图片所属人名
        /// </summary>
        public string OwnerName { get; set; }

        /// <summary>
        /// 图片Id
        /// </summary>
        public long CoverId { get; set; }

        /// <summary>
        /// 缩略图路径
        /// </summary>
        public string ThumbFilePath { get; set; }

        /// <summary>
        /// 大图
        /// </summary>
        public string lcdFilePath { get; set; }
    }
}
