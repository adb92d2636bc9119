using Newtonsoft.Json;
using System.Collections.Generic;

namespace Recreation.CommonLibrary.Model
{
    public class Base_Results
    {
        /// <summary>
        /// 缩略图路径
        /// </summary>
        public string ThumbFilePath { get; set; }
    }

    public class Ocr_Results: Base_Results
    { 
        /// <summary>
        /// fileId 这是UUId
        /// </summary>
        public long FileId { get; set; }

        /// <summary>
        /// 大图
        /// </summary>
        public string LcdFilePath { get; set; }

        /// <summary>
        /// 图片喜欢状态
        /// </summary>
        public long Favorite { get; set; }

        /// <summary>
        /// 媒体类型 1,图片;3,音频;4视频
        /// </summary>
        public int MediaType { get; set; }

        /// <summary>
        /// 图片创建时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public long DateModified { get; set; }

        /// <summary>
        /// 时长
        /// </summary>
        public long Duration { get; set; }

        /// <summary>
        /// 大小
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// 日月
        /// </summary>
        public long Day { get; set; }

        public string Comment { get; set; }
    }

    public class CoverInfo : Base_Results
    {
        /// <summary>
        /// 图片Id
        /// </summary>
        public long CoverId { get; set; }

        /// <summary>
        /// 压缩图路径
        /// </summary>
        public string HdcFilePath { get; set; }

        /// <summary>
        /// 封面方向
        /// </summary>
        public int Orientation { get; set; }

        /// <summary>
        /// 图片所属人名
        /// </summary>
        public string OwnerName { get; set; }
    }

    public class Album_Results
    {
        /// <summary>
        /// 相册封面信息
        /// </summary>
        public List<CoverInfo> CoverInfo { get; set; }

        /// <summary>
        /// 相册ID
        /// </summary>
        public long AlbumId { get; set; }

        /// <summary>
        /// 相册name
        /// </summary>
        public string AlbumName { get; set; }

        // 相册类型：0（旧相册）， 1（dt的人物相册）， 2（dt的事件相册） 3（dt的宝宝相册）

        public int AlbumType { get; set; }

        /// <summary>
        /// 相册数量
        /// </summary>
        public int Num { get; set; }
    }

    public class HDCPhotoSearchResponse
    {
        public List<Ocr_Results> Results { get; set; }

        public List<Ocr_Results> Ocr_results { get; set; }

        public int Count { get; set; }

        public int Ocr_count { get; set; }

        public List<string> Stats { get; set; }

        public int Album_count { get; set; }

        public List<Album_Results> Album_results { get; set; }
    }
}
