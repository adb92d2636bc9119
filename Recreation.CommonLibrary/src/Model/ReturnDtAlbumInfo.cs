using System.Collections.Generic;

namespace Recreation.CommonLibrary.Model
{
    /// <summary>
    /// 返回dt相册信息
    /// </summary>
    public class ReturnDtAlbumInfo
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
        public long PicNum { get; set; }

        /// <summary>
        /// 图片id列表
        /// </summary>
        public List<ReturnPictureId> Pictures { get; set; }
    }

    public class ReturnPictureId
    {
        /// <summary>
        /// 图片id
        /// </summary>
        public long FileId { get; set; }
    }
}
