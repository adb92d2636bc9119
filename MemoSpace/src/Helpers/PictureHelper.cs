/*
 * Maps file names and extensions to the image shown for them. Real image files keep their own
 * address, and everything else gets a format icon key resolved through one shared static
 * PicConverter. FileHelper uses ReturnPicUrlByExtension as its fallback when a file has neither a
 * thumbnail nor a media type.
 */
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CustomControlLibrary.Converter;
using System;
using System.IO;
using System.Linq;

namespace MemoSpace.Helpers
{
    public class PictureHelper
    {
        static PicConverter picConverter = new PicConverter();
        private static string[] audios = new string[] { "mp3", "wav", "flac", "aac", "m4a" };//音频
        private static string[] docs = new string[] { "doc", "docx", "pages" };//word
        private static string[] xls = new string[] { "xls", "xlsx", "xlsm", "numbers" };//excel
        private static string[] ppts = new string[] { "ppt", "pptx", "key" };//ppt
        /// <summary>
        /// 返回指定Url
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string ReturnPicUrl(string url)
        {
            // Path.GetExtension keeps the dot and gives "" when there is none. "photo.JPG" becomes
            // ".jpg" and the URL is returned unchanged, while "report.xlsx" goes on to the icon
            // lookup.
            var extension = Path.GetExtension(url).ToLower();
            if (extension== ".png"|| extension== ".jpg"|| extension== ".jpeg")
            {
                return url;
            }
            return ReturnPicUrlByExtension(extension);
        }

        public static string ReturnPicUrlByExtension(string extension)
        {
            if (string.IsNullOrEmpty(extension))
            {
                return picConverter.ConvertBack("ic_format_other.png").ToString();
            }
            // Dots are removed so ".pdf" and "pdf" both match. The comparisons below are
            // case-sensitive, so only lower-case input reaches a specific icon.
            extension = extension.Replace(".", "");
            if (xls.Contains(extension))
            {
                //Excel
                return picConverter.ConvertBack("ic_format_excel.png").ToString();
            }
            else if (audios.Contains(extension))
            {
                //Audio
                return picConverter.ConvertBack("ic_format_music.png").ToString();
            }
            else if (docs.Contains(extension))
            {
                //Word
                return picConverter.ConvertBack("ic_format_word.png").ToString();
            }
            else if (extension == "png" || extension == "jpg"|| extension== "jpeg")
            {
                //image
                return picConverter.ConvertBack("ic_format_image.png").ToString();
            }
            else if (ppts.Contains(extension))
            {
                //PPT
                return picConverter.ConvertBack("ic_format_ppt.png").ToString();
            }
            else if (extension == "pdf" || extension == "rar" || extension == "xml" || extension == "zip" || extension == "txt" || extension == "html" || extension == "mp4")
            {
                // Only the seven listed extensions get here, so the key comes from a fixed set,
                // e.g. "zip" gives "ic_format_zip.png".
                string src = "ic_format_" + extension + ".png";
                return picConverter.ConvertBack(src).ToString();
            }
            else
            {
                return picConverter.ConvertBack("ic_format_other.png").ToString();
            }
        }

        public static string RetrunThumb(string thumb)
        {
            // Where FileHelper passes "download" as the first argument, this passes the thumb
            // value itself, with the image-path request type.
            return HttpHelper.GetApiUrl(thumb, RequestDataType.ImagePath);
        }
    }
}
