/*
 * Unix timestamps as the device and the sync program send them (milliseconds, or seconds for the
 * short form) to local time and back, and the states of the sync program's tasks.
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

    /// <summary>
    /// 同步任务状态
    /// </summary>
    public enum SyncStatus
    {
        同步中 = 1,
    }

    /// <summary>
    /// 同步操作类型
    /// </summary>
    public enum SyncOpType
    {
    }

    /// <summary>
    /// 目录项类型
    /// </summary>
    public enum DentryType
    {
        UNKNOWN = 0,
    }
}
