/*
 * Small string checks for input fields and for shortening text on display.
 */
namespace MemoSpace.Helpers
{
    public static class TextHelper
    {
        /// <summary>
        /// 输入框验证空
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool CheckNull(string value)
        {
            // Together the checks return true for null, empty or whitespace-only input such as "
            // ".
            if (string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(value))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 截断字符串
        /// </summary>
        /// <param name="oldStr"></param>
        /// <param name="maxLength"></param>
        /// <param name="replaceStr"></param>
        /// <param name="startLen"></param>
        /// <param name="endLen"></param>
        /// <returns></returns>
        public static string StringTruncat(string oldStr,int maxLength,string replaceStr,int startLen,int endLen)
        {
            // Keeps startLen leading and endLen trailing characters around replaceStr. For
            // example, "abcdefghij" with maxLength 8, "...", 3 and 2 gives "abc...ij". The result
            // length is not capped by maxLength, and a startLen or endLen longer than the string
            // throws.
            if (oldStr.Length>maxLength)
            {
                var head = oldStr.Substring(0, startLen);
                var tail = oldStr.Substring(oldStr.Length - endLen, endLen);
                return $"{head}{replaceStr}{tail}";
            }
            return oldStr;
        }
    }
}
