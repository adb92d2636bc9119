/*
 * Win32 helpers of the app: INI values read and written through the kernel32 private-profile
 * functions (as the setup program does), and bringing a window to the foreground.
 */
using Recreation.CommonLibrary.SDK;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Recreation.CommonLibrary.Infrastructure
{
    public class WindowsAPIHelper
    {
        #region ini

        /// <summary>
        /// No CharSet is given, so these calls use the default ANSI string marshalling.
        /// </summary>
        [DllImport("kernel32")]
        internal static extern bool WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        internal static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// 读取INI；没有该项时为空字符串
        /// </summary>
        public static string ReadIniString(string section, string key, string filePath)
        {
            // The buffer holds 6000 characters, and a longer value is cut to fit. A missing key,
            // section or file yields the empty default, and the API's returned count is not
            // checked.
            int rowLength = 6000;
            StringBuilder sb = new StringBuilder(rowLength);
            GetPrivateProfileString(section, key, "", sb, rowLength, filePath);
            return sb.ToString();
        }

        /// <summary>
        /// 写入INI，目录不存在时先创建
        /// </summary>
        public static bool WriteIniString(string section, string key, string val, string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }

            try
            {
                // Creates the file's folder if needed; a folder that already exists is not an
                // error. A bare file name has an empty folder part, which makes CreateDirectory
                // throw, so the method returns false.
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            }
            catch (Exception)
            {
                SystemLogHelper.WriteErrorInfo("ini file create failed");
                return false;
            }

            // Returns the kernel32 result, which is true when the value was written.
            return WritePrivateProfileString(section, key, val, filePath);
        }

        public static bool WriteIniString(string section, string key, int val, string filePath)
        {
            // The number is written as decimal text, e.g. 42 becomes "42".
            return WriteIniString(section, key, val.ToString(), filePath);
        }

        #endregion

        /// <summary>
        /// 窗口置前
        /// </summary>
        public static void SetForeground(IntPtr hWnd)
        {
            Win32ApiHelper.ShowAPP(hWnd);
        }
    }
}
