/*
 * Turns an upload status into display text for a binding, read from the application resources:
 * Success and Error each get their own message, and any other status gets the in-progress text. A
 * null value, or one that is not an UploadStatusType, gives null, and ConvertBack always returns
 * null.
 */
using MemoSpace.Properties;
using Recreation.CommonLibrary.EnumFile;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MemoSpace.Converter
{
    public class CopyStatusDescribeConvert : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (value != null)
            {
                if (value is UploadStatusType)
                {
                    var status = (UploadStatusType)value;

                    if (status == UploadStatusType.Success)
                    {
                        return Application.Current.Resources["FileCopySuccessTip"].ToString();
                    }
                    else if (status == UploadStatusType.Error)
                    {
                        return Application.Current.Resources["FileCopyFailTip"].ToString();
                    }
                    else
                    {
                        // Every status that is neither Success nor Error ends up here.
                        return Application.Current.Resources["Coping"].ToString();
                    }
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
