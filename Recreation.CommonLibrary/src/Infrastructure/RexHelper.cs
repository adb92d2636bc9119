/*
 * Text checks: a log folder named by its date, and names with characters the device refuses.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Recreation.CommonLibrary.Infrastructure
{
    public class RexHelper
    {
        private static readonly Regex SpecialCharacters = new Regex(@"[\\/:*?""<>|]");

        /// <summary>
        /// 是否为 yyyy-MM-dd 格式的日期
        /// </summary>
        public static bool IsDate(string text)
        {
            DateTime date;
            return DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }

        /// <summary>
        /// 是否含有文件名不允许的字符
        /// </summary>
        public static bool IsIncludeSpecialCharacters(string text)
        {
            return !string.IsNullOrEmpty(text) && SpecialCharacters.IsMatch(text);
        }
    }
}
