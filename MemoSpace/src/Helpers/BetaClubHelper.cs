/*
 * Launches the Beta club executable whose path comes from key BetaClub in section Beta of
 * config\memo.ini under the application base folder. When the read gives null or the file does not
 * exist, nothing is started.
 */
using Recreation.CommonLibrary.Infrastructure;
using System;
using System.Diagnostics;
using System.IO;

namespace MemoSpace.Helpers
{
    class BetaClubHelper
    {
        /// <summary>
        /// 启动Beta会所应用
        /// </summary>
        public static void StartBetaClub()
        {
            var iniPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\config\\memo.ini";
            var betaClubPath = WindowsAPIHelper.ReadIniString("Beta", "BetaClub", iniPath);
            if (null != betaClubPath && File.Exists(betaClubPath))
            {
                Process.Start(betaClubPath);
            }
        }
    }
}
