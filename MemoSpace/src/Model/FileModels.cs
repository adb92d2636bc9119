/*
 * Entries of the file lists: a file or folder of a space, a new folder's information, and a
 * recently used file.
 */
using Prism.Mvvm;
using Recreation.CommonLibrary.EnumFile;

namespace MemoSpace.Model
{
    /// <summary>
    /// 文件列表项
    /// </summary>
    public class FileModel : BindableBase
    {
        private bool isModifyMenuName;

        public string Name { get; set; }

        public long Size { get; set; }

        public long MTime { get; set; }

        public CategoryType Type { get; set; }

        public string Thumb { get; set; }

        public DiskSpaceType SpaceType { get; set; }

        /// <summary>
        /// 是否在编辑名称
        /// </summary>
        public bool IsModifyMenuName
        {
            get { return isModifyMenuName; }
            set { SetProperty(ref isModifyMenuName, value); }
        }
    }

    /// <summary>
    /// 文件(夹)信息
    /// </summary>
    public class FileInformation : BindableBase
    {
        private bool isModifyFileName;

        public string FileName { get; set; }

        /// <summary>
        /// 图标
        /// </summary>
        public string FilePath { get; set; }

        public long FileSize { get; set; }

        public string FileType { get; set; }

        public long FileUpdateTime { get; set; }

        public CategoryType Type { get; set; }

        /// <summary>
        /// 尚未在设备上创建
        /// </summary>
        public bool IsTempFile { get; set; }

        public bool IsModifyFileName
        {
            get { return isModifyFileName; }
            set { SetProperty(ref isModifyFileName, value); }
        }
    }

    /// <summary>
    /// 最近文件
    /// </summary>
    public class RecentlyModel
    {
        public string Path { get; set; }

        public string Thumb { get; set; }

        public DiskSpaceType SpaceType { get; set; }
    }
}
