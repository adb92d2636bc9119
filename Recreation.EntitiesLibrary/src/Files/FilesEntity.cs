/*
 * One entry of a file list, made of an id, a name, a CategoryType and, for folders, the number of
 * items inside.
 */
using Recreation.CommonLibrary.EnumFile;

namespace Recreation.EntitiesLibrary.Files
{
    /// <summary>
    /// 文件列表中的一项
    /// </summary>
    public class FilesEntity
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public CategoryType Type { get; set; }

        /// <summary>
        /// 文件夹内的项数
        /// </summary>
        public long Count { get; set; }
    }
}
