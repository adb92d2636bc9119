/*
 * Appends timestamped messages to per-day text files in CommonContext.Current.LogAppPath:
 * informational ones go to a SetupInfo file and errors to a SetupError file. Both methods create
 * the folder when it is absent and open the day's file in append mode. Each entry is a header line
 * with the current time, then the message, then two blank lines, after which the writer is closed
 * before its stream.
 */
using System;
using System.Linq;
using System.IO;
using MemoSpace_Setup.Helper; 

namespace MemoSpace_Setup
{
    /// <summary>
    /// 日志记录器
    /// </summary>
    public class SystemLogHelper
    {
        /// <summary>
        /// 写日志信息
        /// </summary>
        public static void WriteLogInfo(string msg)
        {
            string dateStr = DateTime.Now.ToString("yyyy-MM-dd");
            string fileName = "SetupInfo" + dateStr + ".txt";

            // The folder is created first so that FileMode.Append can open the file, creating it
            // when missing. The name is joined to LogAppPath without a separator, so that path
            // must end with one.
            if (!Directory.Exists(CommonContext.Current.LogAppPath))
            {
                Directory.CreateDirectory(CommonContext.Current.LogAppPath);
            }
            FileStream fs = new FileStream(CommonContext.Current.LogAppPath + fileName,FileMode.Append);
            StreamWriter sw = new StreamWriter(fs);
            //开始写入
            msg = "  info Time：" + DateTime.Now.ToString() + "   \r\n" + msg;
            sw.WriteLine(msg);
            sw.WriteLine();
            sw.WriteLine();
            sw.Close();
            fs.Close();
        }

        /// <summary>
        /// 写日志信息
        /// </summary>
        public static void WriteErrorInfo(string msg)
        {
            string dateStr = DateTime.Now.ToString("yyyy-MM-dd");
            string fileName = "SetupError" + dateStr + ".txt";

            if (!Directory.Exists(CommonContext.Current.LogAppPath))
            {
                Directory.CreateDirectory(CommonContext.Current.LogAppPath);
            }
            FileStream fs = new FileStream(CommonContext.Current.LogAppPath + fileName, FileMode.Append);
            StreamWriter sw = new StreamWriter(fs);
            //开始写入
            msg = "  error Time：" + DateTime.Now.ToString() + "   \r\n" + msg;
            sw.WriteLine(msg);
            sw.WriteLine();
            sw.WriteLine();
            sw.Close();
            fs.Close();
        }
    }
}
