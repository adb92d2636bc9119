/*
 * Stand-in for the maker's updater SoftUpdataApp.exe. The app (AppUpdateInfoViewModel) starts it
 * from its own folder, elevated, with the new version name once the package is downloaded, and
 * exits. It starts the package, the setup program, from the app's update folder
 * %ProgramData%\MemoSpace\update, where UpgradeDownLoad keeps it under the file name of its URL
 * (MemoSpaceSetup.crdownload there is an unfinished download; the version is not needed to find
 * it), without arguments as the setup is started by hand, and exits: 0 started, 1 no package,
 * 2 it could not be started. A zip package (the setup program with the app's files in a folder
 * MemoSpace beside it, as the setup program expects) is unpacked beside it first and its
 * MemoSpaceSetup.exe is started.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace SoftUpdataApp
{
    public static class Program
    {
        private const string PartialName = "MemoSpaceSetup.crdownload";

        private const string SetupName = "MemoSpaceSetup.exe";

        public static int Main(string[] args)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MemoSpace", "update");
            FileInfo package = Directory.Exists(folder) ? new DirectoryInfo(folder).GetFiles().Where(o => o.Name != PartialName).OrderByDescending(o => o.LastWriteTimeUtc).FirstOrDefault() : null;
            if (package == null)
            {
                return 1;
            }

            string setup = package.FullName;
            try
            {
                if (string.Equals(package.Extension, ".zip", StringComparison.OrdinalIgnoreCase))
                {
                    string unpacked = Path.Combine(folder, Path.GetFileNameWithoutExtension(package.Name));
                    if (Directory.Exists(unpacked))
                    {
                        Directory.Delete(unpacked, true);
                    }

                    ZipFile.ExtractToDirectory(package.FullName, unpacked);
                    setup = Path.Combine(unpacked, SetupName);
                }

                Process.Start(new ProcessStartInfo(setup) { UseShellExecute = true, WorkingDirectory = Path.GetDirectoryName(setup) });
            }
            catch (Exception ex) when (ex is Win32Exception || ex is IOException || ex is InvalidDataException)
            {
                return 2;
            }

            return 0;
        }
    }
}
