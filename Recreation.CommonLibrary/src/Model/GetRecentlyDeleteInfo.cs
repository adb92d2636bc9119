namespace Recreation.CommonLibrary.Model
{
    public class GetRecentlyDeleteInfo
    {
        /// <summary>
        /// 图片uuid-fileid
        /// </summary>
        public long FileId { get; set; }

        /// <summary>
        /// 图片缩略图相对路径
        /// </summary>
        public string ThumbFilePath { get; set; }

        /// <summary>
        /// 图片压缩图相对路径
        /// </summary>
        public string HdcFilePath { get; set; }

        /// <summary>
        /// 文件类型
        /// </summary>
        public long MediaType { get; set; }

        /// <summary>
        /// 图片原图路径
        /// </summary>
        public string FileSrcPath { get; set; }

        /// <summary>
        /// 文件地址
        /// </summary>
        public string ViewPath { get; set; }

        /// <summary>
        /// 视频持续时间【仅视频类型返回】
        /// </summary>
        public long Duration { get; set; }

        /// <summary>
        /// 放入回收站时间
        /// </summary>
        public int Mtime { get; set; }



    }
}
