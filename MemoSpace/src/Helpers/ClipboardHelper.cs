/*
 * Thin wrappers over the WPF clipboard. They copy text, read the dropped file paths into a list,
 * and read back a list of file copy requests stored under a custom format named after that list
 * type's full name. No dropped files gives an empty list, and no request data gives null.
 */
using Recreation.EntitiesLibrary.Files;
using System.Collections.Generic;
using System.Windows;

namespace MemoSpace.Helpers
{
    /// <summary>
    /// 剪贴板操作
    /// </summary>
    public class ClipboardHelper
    {
        #region 拷贝

        /// <summary>
        /// 将字符串拷贝到剪贴板
        /// </summary>
        /// <param name="text">字符串</param>
        public static void CopyText(string text)
        {
            Clipboard.SetText(text);
        }

        #endregion

        #region 粘贴

        /// <summary>
        /// 获取剪贴板列表
        /// </summary>
        /// <returns></returns>
        public static List<string> GetClipboardList()
        {
            var clipboardList = new List<string>();
            var list = Clipboard.GetFileDropList();
            foreach (string item in list)
            {
                clipboardList.Add(item);
            }
            return clipboardList;
        }

        /// <summary>
        /// 获取剪贴板请求数据
        /// </summary>
        /// <returns></returns>
        public static List<FileCopyTaskRequestEntity> GetFromClipboard()
        {
            var dataObject = Clipboard.GetDataObject();
            var format = typeof(List<FileCopyTaskRequestEntity>).FullName;
            // A missing format returns null, and so does data of another type, through the as
            // cast.
            if (dataObject.GetDataPresent(format))
            {
                return dataObject.GetData(format) as List<FileCopyTaskRequestEntity>;
            }
            return null;
        }

        #endregion
    }
}
