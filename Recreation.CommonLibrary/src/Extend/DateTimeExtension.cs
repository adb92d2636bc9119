/*
 * Unix timestamps as the device and the sync program send them (milliseconds, or seconds for the
 * short form) to local time and back.
 */
using System;

namespace Recreation.CommonLibrary.Extend
{
    /// <summary>
    /// 时间戳转换
    /// </summary>
    public static class DateTimeExtension
    {
        /// <summary>
        /// 毫秒时间戳转本地时间
        /// </summary>
        public static DateTime ConvertStringToDateTime(this long timeStamp)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(timeStamp).LocalDateTime;
        }

        /// <summary>
        /// 秒时间戳转本地时间
        /// </summary>
        public static DateTime ConvertStringToDateTimeShort(this long timeStamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(timeStamp).LocalDateTime;
        }

        /// <summary>
        /// 本地时间转毫秒时间戳
        /// </summary>
        public static long ConvertDateTimeToInt(this DateTime time)
        {
            return new DateTimeOffset(time).ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// 毫秒时间戳转本地时间
        /// </summary>
        public static DateTime ToDateTime(this long timeStamp)
        {
            return ConvertStringToDateTime(timeStamp);
        }
    }
}
