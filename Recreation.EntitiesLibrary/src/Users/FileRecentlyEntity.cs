namespace Recreation.EntitiesLibrary.Users
{
    /// <summary>
    /// 最近文件实体
    /// </summary>
    public class FileRecentlyEntity
    {
        /// <summary>
        /// 文件操作时间
        /// </summary>
        public string FileAccessTime { get; set; }
        /// <summary>
        /// 文件操作类型
        /// </summary>
        public string FileOperationType { get; set; }
        /// <summary>
        /// 文件图标
        /// </summary>
        public System.Windows.Media.ImageSource FileIcon { get; set; }
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileRecentlyName { get; set; }
        /// <summary>
        /// 文件数量  
        /// </summary>
        public int FileRecentlyNum { get; set; }
        /// <summary>
        /// 文件类型
        /// </summary>
        public string FileRecentlyType { get; set; }

        /// <summary>
        /// 文件操作时间 + 文件操作类型
        /// </summary>
        public string FileRecentlyTimeAndOperation { get; set; }
        /// <summary>
        /// 文件信息
        /// </summary>
        public string FileRecentlyInfo { get; set; }


    }
}
