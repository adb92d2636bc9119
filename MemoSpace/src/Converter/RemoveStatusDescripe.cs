/*
 * Maps the UploadStatusType of a move operation to a localized status text. Success and Fail each
 * have a message, and every other status reads as still moving.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Recreation.CommonLibrary.EnumFile;

namespace MemoSpace.Converter {
    public class RemoveStatusDescripe : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (null != value) {
                if (value is UploadStatusType)
                {
                    var status = (UploadStatusType)value;
                    if (status == UploadStatusType.Success)
                    {
                        return Application.Current.Resources["FileMoveSuccessTip"].ToString();
                    }
                    else if (status == UploadStatusType.Fail)
                    {
                        return Application.Current.Resources["FileMoveFailTip"].ToString();
                    }
                    // Any status other than Success or Fail shows the in-progress text.
                    return Application.Current.Resources["Moving"].ToString();
                }
            }
            // A null value or any value that is not an UploadStatusType yields null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return null;
        }
    }
}
