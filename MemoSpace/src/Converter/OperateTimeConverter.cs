/*
 * Turns a long timestamp, turned into a DateTime by DateTimeHelper.GetTime, into a relative label
 * for display, picking the first matching bucket from newest to oldest. ConvertBack always returns
 * null.
 */
using Recreation.CustomControlLibrary.Helper;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MemoSpace.Converter {
    public class OperateTimeConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            long timeSpan;
            
            // Anything but a boxed long, including null or an int, gives null.
            if (value != null && value is long ticks) {
                timeSpan = ticks;
            }
            else {
                return null;
            }
            var dTime = DateTimeHelper.GetTime(timeSpan, true);
            var flagSpan = DateTime.Now - dTime;
            // The order matters: an entry 30 minutes old today gets the minutes-ago text, not
            // Today.
            if (flagSpan < TimeSpan.FromMinutes(1)) {
                return Application.Current.TryFindResource("Just").ToString();
            }

            if (flagSpan < TimeSpan.FromHours(1)) {
                // The cast truncates, so 90 seconds shows 1 and 59.9 minutes shows 59.
                return string.Format("{0}{1}", (int)flagSpan.TotalMinutes, Application.Current.TryFindResource("MinutesAgo"));
            }

            if (dTime.Date == DateTime.Now.Date) {
                return string.Format("{0} {1}", Application.Current.TryFindResource("Today"), dTime.ToString("HH:mm"));
            }

            if (dTime.Date == DateTime.Now.Date.AddDays(-1)) {
                return string.Format("{0} {1}", Application.Current.TryFindResource("Yesterday"), dTime.ToString("HH:mm"));
            }
            else if (dTime.Year == DateTime.Now.Year) {
                // Reached for dates in the current year older than yesterday.
                return dTime.ToString("MM/dd HH:mm");
            }
            else {
                return dTime.ToString("yyyy/MM/dd HH:mm");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return null;
        }
    }
}
