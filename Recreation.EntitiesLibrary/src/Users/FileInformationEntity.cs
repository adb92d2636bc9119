using Recreation.CommonLibrary.Extend;

namespace Recreation.EntitiesLibrary.Users
{
    /// <summary>
    /// 文件信息实体
    /// </summary>
    public class FileInformationEntity
    {
        /// <summary>
        /// 文件版本号
        /// </summary>
        public string FileVersion { get; set; }
        /// <summary>
        /// 文件全称
        /// </summary>
        public string FileFullName { get; set; }
        /// <summary>
        /// 文件路径
        /// </summary>
        public System.Windows.Media.ImageSource FilePath { get; set; }
        /// <summary>
        /// 文件标识
        /// </summary>
        public string FileBadge { get; set; }
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 文件共享用户
        /// </summary>
        public string FileShareUser { get; set; }
        /// <summary>
        /// 文件更新时间
        /// </summary>
        public string FileUpdateTime { get; set; }
        /// <summary>
        /// 文件类型
        /// </summary>
        public string FileType { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize { get; set; }
        /// <summary>
        /// 文件状态
        /// </summary>
        public int FileStatus { get; set; }

    }
}
