/*
 * The sync-folder tree of the first-run and settings screens: a folder of the device with its
 * check state, the roots sent to the sync program, the current path while browsing, and the
 * sync program's reply on whether a path is synced.
 */
using Prism.Mvvm;
using Recreation.CommonLibrary.EnumFile;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MemoSpace.Model
{
    /// <summary>
    /// 同步目录树的一个目录
    /// </summary>
    public class SynFolder : BindableBase
    {
        private bool isChecked;
        private bool isExpanded;
        private bool isModifyDirName;
        private string folderName;
        private string folderPath;

        public string Id { get; set; }

        /// <summary>
        /// 设备上的路径，以 / 结尾
        /// </summary>
        public string CurDir { get; set; }

        public DiskSpaceType DiskType { get; set; }

        public string FolderName
        {
            get { return folderName; }
            set { SetProperty(ref folderName, value); }
        }

        /// <summary>
        /// 目录图标
        /// </summary>
        public string FolderPath
        {
            get { return folderPath; }
            set { SetProperty(ref folderPath, value); }
        }

        /// <summary>
        /// 界面上的勾选
        /// </summary>
        public bool IsChecked
        {
            get { return isChecked; }
            set { SetProperty(ref isChecked, value); }
        }

        /// <summary>
        /// 同步程序中的实际同步状态
        /// </summary>
        public bool TureChecked { get; set; }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { SetProperty(ref isExpanded, value); }
        }

        /// <summary>
        /// 子目录是否已加载过
        /// </summary>
        public bool IsInit { get; set; }

        public bool IsModifyDirName
        {
            get { return isModifyDirName; }
            set { SetProperty(ref isModifyDirName, value); }
        }

        public ObservableCollection<SynFolder> Childrens { get; set; } = new ObservableCollection<SynFolder>();
    }

    /// <summary>
    /// 发给同步程序的同步目录
    /// </summary>
    public class SyncRoot
    {
        public List<PathsItem> paths { get; set; } = new List<PathsItem>();
    }

    public class PathsItem
    {
        public string path { get; set; }

        /// <summary>
        /// 1 同步，0 不同步
        /// </summary>
        public int visible { get; set; }
    }

    /// <summary>
    /// 浏览中的当前路径
    /// </summary>
    public class FileLinkedListNode
    {
        public string Path { get; set; }
    }

    /// <summary>
    /// 同步程序对路径是否同步的应答
    /// </summary>
    public class FileInfoRoot
    {
        public int Success { get; set; }

        public List<SyncPathInfo> Info { get; set; }
    }

    public class SyncPathInfo
    {
        public int Visible { get; set; }
    }
}
