/*
 * File extensions (lowercase, without the dot) by the kind of icon or preview a file gets.
 */
namespace Recreation.CommonLibrary.Infrastructure
{
    /// <summary>
    /// Extension lists for each file kind. Entries are lowercase and have no dot, so a caller must
    /// lowercase a file's extension and strip its dot before matching; for example "Photo.JPG" must
    /// become "jpg".
    /// </summary>
    public static class FileExtensionUtils
    {
        public static readonly string[] PicExtensions = { "bmp", "jpg", "jpeg", "png", "gif", "webp", "heic", "tif", "tiff" };

        public static readonly string[] VideoExtensions = { "mp4", "mov", "avi", "mkv", "flv", "wmv", "3gp", "m4v", "webm", "mpeg", "mpg", "ts" };

        public static readonly string[] AudioExtensions = { "mp3", "wav", "flac", "aac", "m4a", "wma", "ogg", "ape", "amr" };

        public static readonly string[] WordExtensions = { "doc", "docx", "wps", "rtf" };

        public static readonly string[] ExcelExtensions = { "xls", "xlsx", "et", "csv" };

        public static readonly string[] PPTExtensions = { "ppt", "pptx", "dps" };

        public static readonly string[] PdfExtensions = { "pdf" };

        public static readonly string[] TxtExtensions = { "txt", "log" };

        public static readonly string[] HtmlExtensions = { "htm", "html" };

        public static readonly string[] XmlExtensions = { "xml" };

        /// <summary>
        /// Holds zip, 7z, gz and tar only. rar has its own list below, so a check that should cover
        /// both kinds of archive must test ZipExtensions and RarExtensions.
        /// </summary>
        public static readonly string[] ZipExtensions = { "zip", "7z", "gz", "tar" };

        public static readonly string[] RarExtensions = { "rar" };
    }
}
