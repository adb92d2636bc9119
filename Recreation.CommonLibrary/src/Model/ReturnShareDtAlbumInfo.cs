using Newtonsoft.Json;
using System.Collections.Generic;

namespace Recreation.CommonLibrary.Model
{
    /// <summary>
    /// 返回分享相册详情
    /// </summary>
    public class ReturnShareDtAlbumInfo
    {
        /// <summary>
        /// 相册添加点时间
        /// </summary>
        public long AddTime { get; set; }

        /// <summary>
        /// 相册所属userid
        /// </summary>
        public long OwnerId { get; set; }

        /// <summary>
        /// 相册所属人名称
        /// </summary>
        public string OwnerName { get; set; }

        /// <summary>
        /// 相册图片个数
        /// </summary>
        public int PicNum { get; set; }

        /// <summary>
        /// 图片id列表
        /// </summary>
        public List<DtPhotoInfo> Pictures { get; set; }
    }

    /// <summary>
    /// 相册图片信息
    /// </summary>
    public class DtPhotoInfo
    {

        /// <summary>
        /// 城市
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// Comment
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 国家
        /// </summary>

        public string Country { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public long DateModified { get; set; }


        public long Day { get; set; }


        /// <summary>
        /// 小区
        /// </summary>
        public string District { get; set; }

        /// <summary>
        /// 时长
        /// </summary>
        public long Duration { get; set; }

        /// <summary>
        /// 喜好标记
        /// </summary>
        public long Favorite { get; set; }


        /// <summary>
        /// 图片fileId
        /// </summary>
        public long FileId { get; set; }

        /// <summary>
        /// 获取图片原路径得
        /// </summary>
        public string FileSrcPath { get; set; }

        public string Hash { get; set; }

        /// <summary>
        /// 图片压缩图路径
        /// </summary>
        public string HdcFilePath { get; set; }

        /// <summary>
        /// 图片高度
        /// </summary>
        public long Height { get; set; }


        /// <summary>
        /// 图片路径大图
        /// </summary>
        public string LcdFilePath { get; set; }


        /// <summary>
        /// 图片类型
        /// </summary>
        public long MediaType { get; set; }

        /// <summary>
        /// 类型名
        /// </summary>
        public string MimeType { get; set; }

        public long Orientation { get; set; }

        /// <summary>
        /// 月
        /// </summary>
        public long Month { get; set; }

        /// <summary>
        /// 图片所有者姓名
        /// </summary>
        public string OwnerName { get; set; }

        /// <summary>
        /// 图片所有者id
        /// </summary>
        public int OwnerId { get; set; }

        /// <summary>
        /// 省份
        /// </summary>
        public string Province { get; set; }

        /// <summary>
        /// 回收站标记
        /// </summary>
        public long RecycleFlag { get; set; }

        /// <summary>
        /// 图片大小
        /// </summary>
        public long Size { get; set; }

        public long SourceAlbum { get; set; }

        /// <summary>
        /// 图片缩略图路径
        /// </summary>
        public string ThumbFilePath { get; set; }

        /// <summary>
        /// 小区
        /// </summary>
        public string Township { get; set; }

        /// <summary>
        /// 图片宽度
        /// </summary>
        public long Width { get; set; }
    }
}
