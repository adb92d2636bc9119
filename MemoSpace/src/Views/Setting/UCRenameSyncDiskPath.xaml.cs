/*
 * Lets the user free an existing sync-disk path by renaming its folder. The constructor picks the
 * first unused numbered name beside it and shows both names in a localized message. Rename_Click
 * moves the folder and sets RenameResult, which stays false if the move fails.
 */
using Recreation.CommonLibrary;
using System;
using System.IO;
using System.Windows;

namespace MemoSpace.Views.Setting
{
    /// <summary>
    /// 同步盘路径已存在时的处理方式
    /// </summary>
    public enum OptionType
    {
        /// <summary>
        /// 重命名已存在的文件夹
        /// </summary>
        Rename
    }

    /// <summary>
    /// 所选同步盘路径已存在：确认后把已有文件夹改名为第一个未被占用的“名称(n)”，让出该路径
    /// </summary>
    public partial class UCRenameSyncDiskPath : Window
    {
        private readonly string path;
        private readonly string newPath;

        /// <summary>
        /// 已有文件夹是否已改名，路径可以使用
        /// </summary>
        public bool RenameResult { get; private set; }

        public UCRenameSyncDiskPath(string _path, OptionType _option)
        {
            InitializeComponent();
            path = _path.TrimEnd(Path.DirectorySeparatorChar);
            int index = 1;
            do
            {
                // Trailing separators were trimmed, so D:\Sync\ yields D:\Sync(1), then D:\Sync(2)
                // if a file or folder named Sync(1) exists.
                newPath = $"{path}({index++})";
            }
            while (Directory.Exists(newPath) || File.Exists(newPath));
            tbMessage.Text = string.Format(Application.Current.Resources["Rename_Message"].ToString(), path, Path.GetFileName(newPath));
        }

        private void Rename_Click(object sender, RoutedEventArgs args)
        {
            try
            {
                Directory.Move(path, newPath);
                RenameResult = true;
            }
            catch (Exception ex)
            {
                // A failure is only logged; the window still closes, with RenameResult left false.
                SystemLogHelper.WriteErrorInfo("rename sync disk path exception:", ex);
            }
            Close();
        }
    }
}
