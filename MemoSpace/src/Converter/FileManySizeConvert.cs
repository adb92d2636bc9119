/*
 * Multi-value converter that shows a size only for files whose category is Other. The first value
 * is the category name and the second is the length in bytes. Any other valid category shows "--".
 * Fewer than two values, an empty category, an unparsable length or an exception all give the
 * Unknown resource, and each of these except the too-short array is logged.
 */
using MemoSpace.Helpers;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MemoSpace.Converter
{
    public class FileManySizeConvert:IMultiValueConverter
    {
        #region IMultiValueConverter 成员

        /// <summary>
        /// 文件多项长度转换器
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            //值，判断
            if (values == null||values.Length<2)
            {
                return Application.Current.TryFindResource("Unknown");
            }

            try
            {
                if (values[0] == null || string.IsNullOrEmpty(values[0].ToString()))
                {
                    SystemLogHelper.WriteErrorInfo("file type is empty");
                    return Application.Current.TryFindResource("Unknown");
                }

                // Enum.Parse throws for a name that is not a CategoryType member, and the catch
                // below then logs it and falls through to Unknown. For example, "Other" with
                // "2048" reaches FileHelper.ShowFileSize(2048), while any other valid category
                // returns "--" without reading the second value.
                if ((CategoryType)Enum.Parse(typeof(CategoryType), values[0].ToString()) != CategoryType.Other)
                {
                    return "--";
                }

                if (values[1] != null && long.TryParse(values[1].ToString(), out long len))
                {
                    return FileHelper.ShowFileSize(len);
                }
                else
                {
                    SystemLogHelper.WriteErrorInfo("can not convert string to size：" + values[1]);
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("file size convert exception", ex);
            }

            return Application.Current.TryFindResource("Unknown");
        }

        /// <summary>
        /// 无需实现
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
