/*
 * Stand-in for the maker's updater SoftUpdataApp.exe. The app (AppUpdateInfoViewModel) starts it
 * from its own folder, elevated, with the new version name once the package is downloaded, and
 * exits. It starts the package, the setup program, from the app's update folder
 * %ProgramData%\MemoSpace\update, where UpgradeDownLoad keeps it under the file name of its URL
 * (MemoSpaceSetup.crdownload there is an unfinished download; the version is not needed to find
 * it), without arguments as the setup is started by hand, and exits: 0 started, 1 no package,
 * 2 it could not be started.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace SoftUpdataApp
{
    public static class Program
    {
        private const string PartialName = "MemoSpaceSetup.crdownload";

        public static int Main(string[] args)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MemoSpace", "update");
            FileInfo package = Directory.Exists(folder) ? new DirectoryInfo(folder).GetFiles().Where(o => o.Name != PartialName).OrderByDescending(o => o.LastWriteTimeUtc).FirstOrDefault() : null;
            if (package == null)
            {
                return 1;
            }

            try
            {
                Process.Start(new ProcessStartInfo(package.FullName) { UseShellExecute = true, WorkingDirectory = folder });
            }
            catch (Win32Exception)
            {
                return 2;
            }

            return 0;
        }
    }
}
