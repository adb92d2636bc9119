/*
 * Supplies the thumbnail for a FileModel in a file list. Picture files are fetched from the
 * server's download endpoint using the model's Thumb path and the current connection's token and
 * session. Every other file gets a format icon from the application resources, picked by its
 * extension. Convert chooses between the two paths, GetImage downloads and decodes, and
 * GetImageByExtension maps extensions to icons; a failed download falls back to the generic image
 * icon and does not throw.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using MemoSpace.Model;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Infrastructure;

namespace MemoSpace.Converter {
    public class FileModelThumbConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A null value or any object that is not a FileModel gets the generic icon, returned
            // as whatever object the resource holds.
            if (null == value || !(value is FileModel model)) {
                return Application.Current.TryFindResource("ic_format_other");
            }
            // The extension is lowercased and loses its dot, so "Holiday.JPG" becomes "jpg", and a
            // name without an extension gives an empty string.
            var extension = Path.GetExtension(model.Name).TrimStart('.').ToLower();

            if (FileExtensionUtils.PicExtensions.Contains(extension)) {
                var url = string.Empty;
                // Files in the public space need "?category=public" after the Thumb path; files in
                // other spaces use the bare path.
                if (DiskSpaceType.Public == model.SpaceType)
                {
                    url =string.Format("{0}{1}{2}",HttpHelper.GetApiUrl("download",RequestDataType.File),model.Thumb,"?category=public");
                }
                else {
                    url = string.Format("{0}{1}", HttpHelper.GetApiUrl("download", RequestDataType.File), model.Thumb);
                }
                return GetImage(url);
            }
            else {
                return GetImageByExtension(extension);
            }
           
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return null;
        }

        private BitmapImage GetImage(string url) {
            BitmapImage bitmap = null;
            try
            {
                // The download runs synchronously inside Convert, so the binding waits for the
                // server before the thumbnail appears.
                using (var memoryStream = new MemoryStream())
                using (var webClient = new System.Net.WebClient())
                {
                    // The server gets the data token as a Token header and the session as an ID
                    // cookie. Both are read from the shared CommonContext at the moment of the
                    // call.
                    webClient.Headers.Add("Token", CommonContext.Current.HDCConnectInfo.DataToken);
                    webClient.Headers.Add("Cookie", "ID=" + CommonContext.Current.HDCConnectInfo.DataSession);
                    using (var stream = webClient.OpenRead(url))
                    using (var dBitmap = new System.Drawing.Bitmap(stream))
                    {
                        // Decoding through System.Drawing and saving again in the image's own
                        // format copies the bytes into memoryStream, which leaves its position at
                        // the end.
                        dBitmap.Save(memoryStream, dBitmap.RawFormat);
                    }

                    // Rewinding is required because BitmapImage reads from the stream's current
                    // position; without it the decoder would see no data.
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.StreamSource = memoryStream;
                    // OnLoad makes EndInit read the whole stream at once. That is what lets
                    // memoryStream be disposed when the using block ends while the image stays
                    // usable.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.EndInit();
                    if (bitmap.CanFreeze)
                    {
                        // A frozen image is read-only and can be used from threads other than the
                        // one that created it.
                        bitmap.Freeze();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the download or the decoding lands here and returns the
                // generic picture icon. The as cast gives null if that resource is not a
                // BitmapImage.
                bitmap = Application.Current.TryFindResource("ic_format_image") as BitmapImage; ;
            }
            return bitmap;
        }

        private BitmapImage GetImageByExtension(string extension) {
            // The lists are checked in this order and the first match wins, so an extension that
            // appears in two lists gets the earlier icon.
            if (FileExtensionUtils.ExcelExtensions.Contains(extension)) {
                return Application.Current.TryFindResource("ic_format_excel") as BitmapImage; 
            }
            else if (FileExtensionUtils.PPTExtensions.Contains(extension))
            {
                return Application.Current.TryFindResource("ic_format_ppt") as BitmapImage;
            }
            else if (FileExtensionUtils.WordExtensions.Contains(extension))
            {
                return Application.Current.TryFindResource("ic_format_word") as BitmapImage;
            }
            else if (FileExtensionUtils.AudioExtensions.Contains(extension))
            {
                return Application.Current.TryFindResource("ic_format_music") as BitmapImage;
            }
            else if (FileExtensionUtils.VideoExtensions.Contains(extension))
            {
                return Application.Current.TryFindResource("ic_format_mp4") as BitmapImage;
            }
            else if (FileExtensionUtils.TxtExtensions.Contains(extension))
            {
                return Application.Current.TryFindResource("ic_format_txt") as BitmapImage;
            }
            else if (FileExtensionUtils.HtmlExtensions.Contains(extension))
            {
                return Application.Current.TryFindResource("ic_format_html") as BitmapImage;
            }
            else if (FileExtensionUtils.PdfExtensions.Contains(extension))
            {
                return Application.Current.TryFindResource("ic_format_pdf") as BitmapImage;
            }
            else if (FileExtensionUtils.XmlExtensions.Contains(extension))
            {
                return Application.Current.TryFindResource("ic_format_xml") as BitmapImage;
            }
            else if (FileExtensionUtils.ZipExtensions.Contains(extension))
            {
                return Application.Current.TryFindResource("ic_format_zip") as BitmapImage;
            }
            else if (FileExtensionUtils.RarExtensions.Contains(extension))
            {
                return Application.Current.TryFindResource("ic_format_rar") as BitmapImage; 
            }

            // Extensions found in no list get the generic icon.
            return Application.Current.TryFindResource("ic_format_other") as BitmapImage;
        }
    }
}
