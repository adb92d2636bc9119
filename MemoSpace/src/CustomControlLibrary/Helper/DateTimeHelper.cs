/*
 * Unix timestamps (milliseconds as the device sends them, or seconds) to local time.
 */
using System;

namespace Recreation.CustomControlLibrary.Helper
{
    /// <summary>
    /// 时间帮助类
    /// </summary>
    public static class DateTimeHelper
    {
        /// <summary>
        /// 时间戳转本地时间
        /// </summary>
        /// <param name="timeStamp">Unix timestamp</param>
        /// <param name="isMilliseconds">true: milliseconds, false: seconds</param>
        public static DateTime GetTime(long timeStamp, bool isMilliseconds)
        {
            DateTimeOffset time = isMilliseconds ? DateTimeOffset.FromUnixTimeMilliseconds(timeStamp) : DateTimeOffset.FromUnixTimeSeconds(timeStamp);
            return time.LocalDateTime;
        }
    }
}
