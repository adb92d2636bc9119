/*
 * Static helpers used by the file views. They turn folder categories, badges and sort states into
 * image keys resolved through PicConverter. They build download, thumbnail and original-file
 * addresses on the base that HttpHelper.GetApiUrl returns for "download". They also format sizes
 * and item counts. Every method is stateless and creates its converter or string per call, so they
 * can be called in any order. Public-space addresses get a category=public query, and personal
 * ones get category=user or no query, depending on the method.
 */
using MemoSpace.Model;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Extend;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CustomControlLibrary.Converter;
using Recreation.EntitiesLibrary.Transmit;
using System;
using System.Linq;
using System.Windows;

namespace MemoSpace.Helpers
{
    public class FileHelper
    {
        /// <summary>
        /// Decimal step used by ShowFileSize, so 1 KB here is 1000 bytes, not 1024.
        /// </summary>
        private const long fileLen = 1000;
        private const int folderLen = -1;
        private const string KB = "KB";
        private const string MB = "MB";
        private const string GB = "GB";
        private const string TB = "TB";
        private const int Month = 30;
        private const int Year = 365;
        //文件后缀类型
        public static string[] fileExtens = new string[] { "bmp", "jpg", "jpeg", "png", "gif", "maa", "webp", "x-ms-bmp", "heic", "tiff",
            "mp4", "mpeg", "quicktime", "x-msvideo", "x-matroska", "3gpp2", "3gpp", "x-flv", "mpeg4-generic", "webm", "x-m4v", "MP2T" };

        /// <summary>
        /// Query fragment that marks a public-space address; GetFileIconPath and GetArtWorkUrl add
        /// it after '?'.
        /// </summary>
        private const string publicSpace = "category=public";
        private const string personalSpace = "category=user";

        /// <summary>
        /// get Folder Url path
        /// </summary>
        /// <param name="categoryType">the type of folder</param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static string GetFolderPath(CategoryType categoryType, long count)
        {
            PicConverter picConverter = new PicConverter();
            // Folder and Media share the plain folder images. A count above zero picks the filled
            // variant, so 0 or a negative count gives the empty one.
            if (categoryType == CategoryType.Folder || categoryType == CategoryType.Media)
            {
                if (count > 0)
                {
                    return picConverter.ConvertBack("ic_folder").ToString();
                }
                else
                {
                    return picConverter.ConvertBack("ic_folder_empty").ToString();
                }
            }
            else if (categoryType == CategoryType.MusicBackup)
            {
                if (count > 0)
                {
                    return picConverter.ConvertBack("ic_folder_list_music").ToString();
                }
                else
                {
                    return picConverter.ConvertBack("ic_folder_empty_list_music").ToString();
                }
            }
            else if (categoryType == CategoryType.DocBackup)
            {
                if (count > 0)
                {
                    return picConverter.ConvertBack("ic_folder_list_file").ToString();
                }
                else
                {
                    return picConverter.ConvertBack("ic_folder_empty_list_file").ToString();
                }
            }
            // Any other category, such as All, gets an empty string rather than null.
            return string.Empty;
        }

        public static string GetFileBadge(FileAttrType attrType)
        {
            PicConverter picConverter = new PicConverter();
            // Only the single-copy safe-box attribute has a badge; every other value yields an
            // empty string.
            if (attrType == FileAttrType.SafeBoxSingleCopyMask)
            {
                return picConverter.ConvertBack("ic_single_copy").ToString();
            }
            return "";
        }
        #region file list UI
        public static string GetFileHeaderIcon(Events.SortType sortType)
        {
            PicConverter picConverter = new PicConverter();
            // Descending maps to the "sort_on" key and Ascending to "sort_down". Any other
            // SortType value gets the neutral "sort_nor" image, the same one GetDefaultHeaderIcon
            // returns.
            if (sortType == Events.SortType.Descending)
            {
                return picConverter.ConvertBack("ic_public_sort_on").ToString();
            }
            else if (sortType == Events.SortType.Ascending)
            {
                return picConverter.ConvertBack("ic_public_sort_down").ToString();
            }
            return picConverter.ConvertBack("ic_public_sort_nor").ToString();
        }
        public static string GetDefaultHeaderIcon()
        {
            PicConverter picConverter = new PicConverter();
            return picConverter.ConvertBack("ic_public_sort_nor").ToString();
        }
        #endregion

        #region file icon and file url
        public static string GetFileFromNetUrl(string srcPath, DiskSpaceType diskSpace = DiskSpaceType.Personal)
        {
            // srcPath is appended to the base with no separator added. For example, "/file/a.jpg"
            // in the public space gives base +
            // "/file/a.jpg?type=download&service=filesvc&category=public". A DiskSpaceType other
            // than Public or Personal leaves the address without a query.
            string _url = $"{HttpHelper.GetApiUrl("download", RequestDataType.ImagePath)}{srcPath}";
            if (diskSpace == DiskSpaceType.Public)
            {                
                _url += "?type=" + DownType.Download.ToString().ToLower()+ "&service=filesvc&category=public";
            }
            else if (diskSpace == DiskSpaceType.Personal)
            {
                _url += "?type=" + DownType.Download.ToString().ToLower() + "&service=filesvc&category=user";
            }
            return _url;
        }

        /// <summary>
        /// get file icon url
        /// </summary>
        /// <param name="path">file path</param>
        /// <param name="thumb">thumb string</param>
        /// <param name="type">the type of file</param>
        /// <returns></returns>
        public static string GetFileIconPath(string path, string thumb, string type, DiskSpaceType diskSpace = DiskSpaceType.Personal)
        {
            // A non-empty thumb wins over everything else, even for types that would otherwise get
            // a format icon. The personal thumbnail address has no query, and only the public one
            // adds category=public.
            if (!string.IsNullOrEmpty(thumb))
            {
                string basePath = HttpHelper.GetApiUrl("download", RequestDataType.ImagePath);
                if (diskSpace == DiskSpaceType.Personal)
                {
                    basePath = $"{basePath}{thumb}";
                }else if (diskSpace == DiskSpaceType.Public)
                {
                    basePath = $"{basePath}{thumb}?{publicSpace}";
                }
                return basePath;
            }
            else
            {
                // Without a thumbnail, types in fileExtens load the file itself as the icon. type
                // must be non-null here because it is lowered, and it is compared without a dot,
                // e.g. "jpg", not ".jpg".
                if (fileExtens.Contains(type.ToLower()))
                {
                    string imgUrl = $"{HttpHelper.GetApiUrl("download", RequestDataType.ImagePath)}{path}";
                    if (diskSpace == DiskSpaceType.Public)
                    {
                        imgUrl = $"{imgUrl}?{publicSpace}";
                    }
                    return imgUrl;
                }
                else
                {
                    // Everything else falls back to a format icon. type is passed lowered, since
                    // ReturnPicUrlByExtension matches lower-case names only.
                    return PictureHelper.ReturnPicUrlByExtension(type.ToLower());
                }
            }
        }
        #endregion
        /// <summary>
        /// To obtain formatting file type
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetFileType(string name)
        {
            string type = string.Empty;
            // The last dot wins, and a dot at index 0 is not taken as a separator. So "a.b.txt"
            // gives "txt", while ".config" and "notes." give "". name must not be null.
            if (name.LastIndexOf('.') > 0)
            {
                type = name.Substring(name.LastIndexOf('.') + 1);
            }
            return type;
        }

        public static FileInformation GetFolderInfo()
        {
            // Unsaved placeholder for a folder about to be created: temporary, name-editable, zero
            // size, with the empty-folder image key as its path. The DefaultFolderName and
            // Type_Folder resources must exist, or ToString fails.
            FileInformation folderInfo = new FileInformation();
            PicConverter picConverter = new PicConverter();
            folderInfo.IsModifyFileName = true;
            folderInfo.IsTempFile = true;
            folderInfo.FileName = Application.Current.Resources["DefaultFolderName"].ToString();
            folderInfo.FileSize = 0;
            folderInfo.Type = CategoryType.Folder;
            folderInfo.FilePath = picConverter.ConvertBack("ic_folder_empty").ToString();
            folderInfo.FileType = Application.Current.Resources["Type_Folder"].ToString();
            folderInfo.FileUpdateTime = DateTimeExtension.ConvertDateTimeToInt(DateTime.Now);
            return folderInfo;
        }
        /// <summary>
        /// Display files or folder size units
        /// </summary>
        /// <param name="fileSize"></param>
        /// <returns></returns>
        public static string ShowFileSize(long fileSize)
        {
            string fileByte = string.Empty;
            // The band is chosen before rounding to two decimals, midpoint away from zero. 999
            // gives "999B"; 1536 is 1.536, shown as "1.54KB"; 2500000 gives "2.50MB"; 999999 stays
            // in the KB band as "1000.00KB". A negative size falls into this first branch, e.g.
            // "-5B". The decimal separator follows the current culture.
            if (fileSize < fileLen)
            {
                fileByte = $"{fileSize}B";
            }
            else if (fileSize >= fileLen && fileSize < (fileLen * fileLen))
            {
                fileByte = $"{Math.Round((fileSize * 1.0 / 1000), 2, MidpointRounding.AwayFromZero).ToString("0.00")}{KB}";
            }
            else if (fileSize >= (fileLen * fileLen) && fileSize < (fileLen * fileLen * fileLen))
            {
                fileByte = $"{Math.Round((fileSize * 1.0 / 1000000), 2, MidpointRounding.AwayFromZero).ToString("0.00")}{MB}";
            }
            else if (fileSize >= (fileLen * fileLen * fileLen) && fileSize < (fileLen * fileLen * fileLen * fileLen))
            {
                fileByte = $"{Math.Round((fileSize * 1.0 / 1000000000), 2, MidpointRounding.AwayFromZero).ToString("0.00")}{GB}";
            }
            else if (fileSize >= (fileLen * fileLen * fileLen * fileLen))
            {
                fileByte = $"{Math.Round((fileSize * 1.0 / 1000000000000), 2, MidpointRounding.AwayFromZero).ToString("0.00")}{TB}";
            }
            return fileByte;
        }

        public static string ShowFolderItem(long fileSize)
        {
            // The localized Item text follows the number with no space in between.
            return $"{fileSize}{Application.Current.Resources["Item"].ToString()}";
        }

        public static string GetCurPath(CategoryType categoryType, string parentPath, string fileName)
        {
            // Path.Combine adds a backslash only when parentPath does not already end in a
            // separator, and returns fileName alone if it is rooted. Parent "/file/" and name
            // "Docs" with CategoryType.Folder give "/file/Docs/"; CategoryType.All adds no
            // trailing slash.
            string curPath = System.IO.Path.Combine(parentPath, fileName);
            if (categoryType != CategoryType.All)
            {
                curPath += "/";
            }
            return curPath;
        }

        public static string GetArtWorkUrl(string path, DiskSpaceType diskSpace = DiskSpaceType.Personal)
        {
            // Unlike GetFileFromNetUrl, this address carries no type or service parameters, and
            // the personal space gets no query at all.
            string _url = $"{HttpHelper.GetApiUrl("download", RequestDataType.ImagePath)}{path}";
            if (diskSpace == DiskSpaceType.Public)
            {
                _url = $"{_url}?{publicSpace}";
            }
            return _url;
        }
        /// <summary>
        /// 初始化创建默认文件夹
        /// </summary>
        /// <returns></returns>
        public static FileModel GetDirectoryFolderInfo()
        {
            // Same defaults as GetFolderInfo but for FileModel. It sets IsModifyMenuName and fills
            // in no icon path or type text.
            FileModel fileModel = new FileModel();
            PicConverter picConverter = new PicConverter();
            fileModel.IsModifyMenuName = true;
            fileModel.Name = Application.Current.Resources["DefaultFolderName"].ToString();
            fileModel.Size = 0;
            fileModel.Type = CategoryType.Folder;
            fileModel.MTime = DateTimeExtension.ConvertDateTimeToInt(DateTime.Now);
            return fileModel;
        }
    }
}
