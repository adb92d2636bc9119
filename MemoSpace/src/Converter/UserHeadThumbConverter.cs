/*
 * Loads a user's avatar from the URL given as the bound value and returns it as a frozen
 * BitmapImage. An empty value or any failure gives the default user icon. The request carries no
 * Token header or session cookie, unlike the file thumbnail converters.
 */
using MemoSpace.Model;
using Recreation.CommonLibrary.EnumFile;
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CustomControlLibrary.Helper;

namespace MemoSpace.Converter {
    public class UserHeadThumbConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A null value, or one whose text is empty, never reaches the network.
            if (null == value || string.IsNullOrEmpty(value.ToString())) {
                return Application.Current.TryFindResource("ic_user_nor");
            }

            BitmapImage bitmap = null;
            try
            {
                using (var memoryStream = new MemoryStream())
                using (var webClient = new System.Net.WebClient())
                {
                    // The text of the value is used directly as the address, so it has to be a
                    // full URL that WebClient can open.
                    using (var stream = webClient.OpenRead(value.ToString()))
                    using (var dBitmap = new System.Drawing.Bitmap(stream))
                    {
                        dBitmap.Save(memoryStream, dBitmap.RawFormat);
                    }

                    // Rewinding first, then OnLoad, lets the image be fully decoded before
                    // memoryStream is disposed.
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.StreamSource = memoryStream;
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.EndInit();
                    if (bitmap.CanFreeze)
                    {
                        bitmap.Freeze();
                    }
                }
            }
            catch (Exception)
            {
                // On any exception the default avatar is returned, or null if that resource is not
                // a BitmapImage.
                bitmap = Application.Current.TryFindResource("ic_user_nor") as BitmapImage; ;
            }
            return bitmap;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return null;
        }
    }
}
