/*
 * Image names ("ic_folder", "ic_format_other.png") to the pack address of the image among the
 * app's resources; ".png" is added to a name without an extension. Both directions give the
 * address, so a binding to an image name shows the image.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace Recreation.CustomControlLibrary.Converter
{
    /// <summary>
    /// 图片路径转换器
    /// </summary>
    public class PicConverter : IValueConverter
    {
        /// <summary>
        /// Folder of the app's images
        /// </summary>
        private const string ImageFolder = "pack://application:,,,/MemoSpace;component/Resources/Images/";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertBack(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertBack(value);
        }

        /// <summary>
        /// The pack address of the named image.
        /// </summary>
        public object ConvertBack(object value)
        {
            string name = value.ToString();
            if (!Path.HasExtension(name))
            {
                name += ".png";
            }
            return ImageFolder + name;
        }
    }
}
