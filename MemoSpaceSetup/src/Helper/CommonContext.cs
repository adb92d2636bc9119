/*
 * The folders the setup shares with the app: the app's settings folder, where memosystem.ini
 * records the install stage, and the setup's log folder.
 */
using System;
using System.IO;

namespace MemoSpace_Setup.Helper
{
    public class CommonContext
    {
        public static CommonContext Current { get; } = new CommonContext();

        private static readonly string ProgramDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MemoSpace");

        /// <summary>
        /// 应用的设置目录(memosystem.ini 所在)
        /// </summary>
        public string DBAppSettingPath { get; } = Path.Combine(ProgramDataPath, "AppSetting");

        /// <summary>
        /// 安装日志目录，以分隔符结尾
        /// </summary>
        public string LogAppPath { get; } = Path.Combine(ProgramDataPath, "Log", "Setup") + Path.DirectorySeparatorChar;
    }
}
