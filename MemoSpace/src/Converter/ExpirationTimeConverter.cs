/*
 * Shows how many days an item has left before it expires, as a day count followed by the "DayBack"
 * resource text. The bound value is read as milliseconds since 1970, and the remaining day count
 * is clamped to the range 0 through 29.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MemoSpace.Converter {
    public class ExpirationTimeConverter : IValueConverter {
        const int ExpirationTime = 30;
        const long DayUnit = 24 * 60 * 60 * 1000L;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (null == value) {
                return string.Empty;
            }

            if (long.TryParse(value.ToString(), out var expirationTicks)) {
                // Any value whose text does not parse as a long, and a null value above, give an
                // empty string instead of a day count.
                return string.Format("{0}{1}", GetOffsetDay(expirationTicks), Application.Current.TryFindResource("DayBack"));
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return null;
        }

        int GetOffsetDay(long ticks) {
            var now = (long)(DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)))
                .TotalMilliseconds;
            // Expiry is the timestamp plus 30 days. Example: an item stamped 10.5 days ago leaves
            // 19.5 days of milliseconds, and integer division by DayUnit gives 19; anything past
            // expiry gives 0.
            var offsetTicks = ticks + 30L * 24L * 3600L * 1000L - now;
            var offSetDay = offsetTicks <= 0 ? 0 : (int)(offsetTicks / DayUnit);
            if (offSetDay < ExpirationTime)
            {
                return offSetDay;
            }
            // A timestamp in the future would give 30 or more days, so the result is held at 29.
            return ExpirationTime - 1;
        }

    }
}
