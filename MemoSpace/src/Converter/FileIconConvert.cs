/*
 * Loads an image for a binding from a URL. Pack URIs pass through unchanged. Other URLs are
 * downloaded with the session's Token and Cookie headers, copied into memory and turned into a
 * frozen BitmapImage. On any failure the message is logged and the converter returns a generic
 * file icon path from PicConverter, so the binding gets a string instead of an image. Null input
 * gives null, and ConvertBack throws.
 */
using MemoSpace.Helpers;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CustomControlLibrary.Converter;
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace MemoSpace.Converter
{
    public class FileIconConvert : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            //set default thumb or original
            var url = (string)value;
            if (url.Contains("pack://application"))
            {
                return value;
            }

            BitmapImage img = new BitmapImage();
            try
            {
                using (MemoryStream memoryStream = new MemoryStream())
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers.Add("Token", CommonContext.Current.HDCConnectInfo.DataToken);
                    webClient.Headers.Add("Cookie", "ID=" + CommonContext.Current.HDCConnectInfo.DataSession);

                    //先把缩略图放入内存中
                    using (var stream = webClient.OpenRead(url))
                    using (Bitmap data = new Bitmap(stream))
                    {
                        // Saving through System.Drawing.Bitmap in its RawFormat leaves a complete
                        // copy of the image in memory after the web stream has been closed.
                        data.Save(memoryStream, data.RawFormat);
                    }

                    //内存中的数据放入image中
                    memoryStream.Seek(0, SeekOrigin.Begin);

                    img.BeginInit();
                    img.StreamSource = memoryStream;

                    // OnLoad makes the bitmap read all its data during EndInit, so disposing the
                    // memory stream at the end of the using block does not affect the image.
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    img.EndInit();

                    // A frozen image can be used on threads other than the one that built it.
                    img.Freeze();
                }
                return img;
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo(ex.Message);
                return new PicConverter().ConvertBack("ic_format_other.png").ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
