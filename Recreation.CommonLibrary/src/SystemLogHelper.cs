/*
 * Appends timestamped messages to text files in a folder per day (yyyy-MM-dd) under
 * CommonPathItem.LogAppPath, which the app prunes at start: Info, Error, Kcp (tunnel traffic) and
 * Fatal files. Values passed after the message are private (ids, tokens)
 * and are masked wherever they appear in it. Writing never throws.
 */
using System;
using System.IO;
using System.Text;

namespace Recreation.CommonLibrary
{
    /// <summary>
    /// 日志记录器
    /// </summary>
    public class SystemLogHelper
    {
        private static readonly object logLock = new object();

        /// <summary>
        /// 写日志信息
        /// </summary>
        public static void WriteLogInfo(string msg, params string[] privateValues)
        {
            Write("Info", msg, privateValues);
        }

        /// <summary>
        /// 写错误信息
        /// </summary>
        public static void WriteErrorInfo(string msg, params string[] privateValues)
        {
            Write("Error", msg, privateValues);
        }

        /// <summary>
        /// 写异常信息
        /// </summary>
        public static void WriteErrorInfo(string msg, Exception ex)
        {
            Write("Error", msg + Environment.NewLine + ex, null);
        }

        /// <summary>
        /// 写P2P通道日志
        /// </summary>
        public static void WriteKcpInfo(string msg, params string[] privateValues)
        {
            Write("Kcp", msg, privateValues);
        }

        /// <summary>
        /// 写致命错误
        /// </summary>
        public static void WriteFatalInfo(string msg, params string[] privateValues)
        {
            Write("Fatal", msg, privateValues);
        }

        private static void Write(string level, string msg, string[] privateValues)
        {
            try
            {
                StringBuilder text = new StringBuilder(msg ?? string.Empty);
                if (privateValues != null)
                {
                    foreach (string value in privateValues)
                    {
                        if (!string.IsNullOrEmpty(value))
                        {
                            text.Replace(value, Mask(value));
                        }
                    }
                }

                string logPath = Path.Combine(CommonContext.CommonPathItem.LogAppPath, DateTime.Now.ToString("yyyy-MM-dd"));
                string fileName = level + ".txt";
                lock (logLock)
                {
                    Directory.CreateDirectory(logPath);
                    File.AppendAllText(Path.Combine(logPath, fileName), string.Format("  {0} Time：{1}   \r\n{2}\r\n\r\n", level.ToLower(), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), text));
                }
            }
            catch (Exception)
            {
            }
        }

        private static string Mask(string value)
        {
            return value.Length <= 4 ? "****" : value.Substring(0, 2) + "****" + value.Substring(value.Length - 2);
        }
    }
}
