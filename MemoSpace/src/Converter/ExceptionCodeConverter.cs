/*
 * Turns an ExceptionCode, or its name as text, into a message string from the application
 * resources for display through a binding. Four codes have a message of their own; any other code,
 * and a null value, give an empty string.
 */
using MemoSpace.Events;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace MemoSpace.Converter {
    public class ExceptionCodeConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            var str = string.Empty;
            if (null != value) {
                // Enum.Parse works on value.ToString(), so an enum value, its member name such as
                // "DeviceOffline", or its numeric text all resolve; text that matches no member
                // throws ArgumentException out of Convert.
                switch ((ExceptionCode) Enum.Parse(typeof(ExceptionCode), value.ToString())) {
                    case ExceptionCode.LocalNetworkException:
                        str = Application.Current.Resources["Exception_LocalNetworkException"].ToString();
                        break;
                    case ExceptionCode.DeviceOffline:
                        str = Application.Current.Resources["Exception_DeviceOffline"].ToString();
                        break;
                    case ExceptionCode.NotEnoughSpaceForHomeStorage:
                        str = Application.Current.Resources["Exception_NotEnoughSpaceForHomeStorage"].ToString();
                        break;
                    case ExceptionCode.HeartBeatFailed:
                        str = Application.Current.Resources["Exception_HeartBeatFailed"].ToString();
                        break;
                }
            }

            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // Only the display direction is supported, so a binding that writes back into the
            // source raises this exception.
            throw new NotSupportedException();
        }
    }
}
