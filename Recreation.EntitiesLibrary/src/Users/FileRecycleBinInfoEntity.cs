namespace Recreation.EntitiesLibrary.Users
{
    /// <summary>
    /// 文件回收箱列表
    /// </summary>
    public class FileRecycleBinInfoEntity
    {
        /// <summary>
        /// 文件全称
        /// </summary>
        public string FileRecycleBinFullName { get; set; }
        /// <summary>
        /// 文件图标路径
        /// </summary>
        public System.Windows.Media.ImageSource FileIconPath { get; set; }
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileRecycleBinName { get; set; }
        /// <summary>
        /// 文件时间
        /// </summary>
        public string FileExpirationTime { get; set; }
        /// <summary>
        /// 文件类型
        /// </summary>
        public string FileRecycleBinType { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        public string FileRecycleBinSize { get; set; }
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelectFile { get; set; }
    }
}
