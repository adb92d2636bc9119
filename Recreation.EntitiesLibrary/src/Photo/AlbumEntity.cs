using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Recreation.EntitiesLibrary.Photo
{
    /// <summary>
    /// 相册实体类
    /// </summary>
    [Table("t_Album")]
    public class AlbumEntity
    {
        /// <summary>
        /// 相册ID
        /// </summary>
        [Key]
        public long AlbumID { get; set; }
        /// <summary>
        /// 相册类型
        /// </summary>
        public int AlbumType { get; set; }
        /// <summary>
        /// 相册名
        /// </summary>
        public string AlbumName { get; set; }
        /// <summary>
        /// 相册封面
        /// </summary>
        public string CoverId { get; set; }
        /// <summary>
        /// 照片数量
        /// </summary>
        public long Num { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 相册属性
        /// </summary>
        public string AlbumAttr { get; set; }
        /// <summary>
        /// 是否是动态相册
        /// </summary>
        public int Dynamic { get; set; }
        /// <summary>
        /// 最近照片行号
        /// </summary>
        public long LastRowId { get; set; }
        /// <summary>
        /// 最近照片创建时间
        /// </summary>
        public long LastCreTime { get; set; }
        /// <summary>
        /// 封面缩略图路径
        /// </summary>
        public string ThumbFilePath { get; set; }
        /// <summary>
        /// 封面照片详情
        /// </summary>
        public string CoverInfo { get; set; }
        /// <summary>
        /// 扩展属性
        /// </summary>
        public string Attr { get; set; }

        /// <summary>
        /// 文件id
        /// </summary>
        public long FileId { get; set; }
    }
    /// <summary>
    /// 图库资产实体
    /// </summary>
    [Table("t_allasset")]
    public class AllAssetEntity
    {
        /// <summary>
        /// 资产ID
        /// </summary>
        [Key]
        public long AssetID { get; set; }
        /// <summary>
        /// 文件id
        /// </summary>
        public long FileId { get; set; }
        /// <summary>
        /// 文件hash值
        /// </summary>
        public string Hash { get; set; }
        /// <summary>
        /// 上传文件源相册
        /// </summary>
        public long SourceAlbum { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        public long Size { get; set; }
        /// <summary>
        /// 多媒体类型
        /// </summary>
        public string MimeType { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// HDC路径
        /// </summary>
        public string HdcFilePath { get; set; }
        /// <summary>
        /// LCD路径
        /// </summary>
        public string LcdFilePath { get; set; }
        /// <summary>
        /// 方向
        /// </summary>
        public long Orientation { get; set; }
        /// <summary>
        /// 资产修改时间
        /// </summary>
        public long DateModified { get; set; }
        /// <summary>
        /// 时长
        /// </summary>
        public long Duration { get; set; }
        /// <summary>
        /// 宽
        /// </summary>
        public long Width { get; set; }
        /// <summary>
        /// 高
        /// </summary>
        public long Height { get; set; }
        /// <summary>
        /// 是否删除
        /// </summary>
        public long RecycleFlag { get; set; }
        /// <summary>
        /// 国家
        /// </summary>
        public string Country { get; set; }
        /// <summary>
        /// 省
        /// </summary>
        public string Province { get; set; }
        /// <summary>
        /// 市
        /// </summary>
        public string City { get; set; }
        /// <summary>
        /// 区
        /// </summary>
        public string District { get; set; }
        /// <summary>
        /// 街道
        /// </summary>
        public string Township { get; set; }
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 文件创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 文件类型
        /// </summary>
        public long MediaType { get; set; }
        /// <summary>
        /// 天
        /// </summary>
        public long Day { get; set; }
        /// <summary>
        /// 月
        /// </summary>
        public long Month { get; set; }
        /// <summary>
        /// 缩略图
        /// </summary>
        public string ThumbFilePath { get; set; }


        /// <summary>
        /// 原图片的存储地址
        /// </summary>
        public string FileSrcPath { get; set; }

        /// <summary>
        /// 是否喜欢 0-否；1-是
        /// </summary>
        public long Favorite { get; set; }

        /// <summary>
        /// 文件所属人
        /// </summary>
        public string OwnerName { get; set; }

        /// <summary>
        /// 文件所属人的id
        /// </summary>
        public int OwnerId { get; set; }


    }


}
