/*
 * Formats a byte count for display in binary units: B, KB, MB or GB with two decimals.
 */
namespace MemoSpace.Helpers
{
    /// <summary>
    /// 文件大小转换
    /// </summary>
    public class SizeConversionHelper
    {
        private const double KB = 1024;
        private const double MB = KB * 1024;
        private const double GB = MB * 1024;

        /// <summary>
        /// 字节数转为 B/KB/MB/GB 文本
        /// </summary>
        public static string ByteConversionGBMBKB(long size)
        {
            if (size < KB)
            {
                return size + "B";
            }

            if (size < MB)
            {
                return (size / KB).ToString("0.00") + "KB";
            }

            if (size < GB)
            {
                return (size / MB).ToString("0.00") + "MB";
            }

            return (size / GB).ToString("0.00") + "GB";
        }
    }
}
