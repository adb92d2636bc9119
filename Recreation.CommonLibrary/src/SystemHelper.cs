/*
 * Facts about this PC (OS and program version, host name, addresses, disks) and the process and
 * registry chores of the app: ending processes, starting the sync program with its folder
 * hex-encoded, the Run entries for start at logon, and the installed-software lookup.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Recreation.CommonLibrary
{
    /// <summary>
    /// 系统帮助类
    /// </summary>
    public class SystemHelper
    {
        private const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// Both the native and the 32-bit registry views are searched, because installers can
        /// register in either.
        /// </summary>
        private static readonly string[] UninstallKeyPaths = new string[]
        {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall",
        };

        /// <summary>
        /// Called with null name buffers and zero sizes, so only the serial number and flags are
        /// read.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, int volumeNameSize, out uint volumeSerialNumber, out uint maximumComponentLength, out uint fileSystemFlags, StringBuilder fileSystemNameBuffer, int fileSystemNameSize);

        /// <summary>
        /// 我的文档目录
        /// </summary>
        public static string CurrentPersonal
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.Personal); }
        }

        #region version

        public static string GetOSVersion()
        {
            return Environment.OSVersion.VersionString;
        }

        /// <summary>
        /// 当前程序的版本号
        /// </summary>
        public static string GetPCVersion()
        {
            // GetEntryAssembly can be null when managed code is entered from unmanaged code, hence
            // the fallback to this library's own assembly.
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// 新版本是否高于当前版本
        /// </summary>
        public static bool CompareVersion(string currentVersion, string newVersion)
        {
            Version current;
            Version latest;
            // Any string that does not parse, such as "v1.2", makes the method report no newer
            // version.
            if (!Version.TryParse(currentVersion, out current) || !Version.TryParse(newVersion, out latest))
            {
                return false;
            }

            // Components compare numerically, so "1.2.10" is newer than "1.2.9". A missing
            // component counts as lower than 0, so "1.2.0" is newer than "1.2".
            return latest > current;
        }

        #endregion

        #region network

        public static string GetHostName()
        {
            return Dns.GetHostName();
        }

        /// <summary>
        /// 本机局域网IPv4地址
        /// </summary>
        public static IPAddress GetInternalIP()
        {
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Adapters that are down and the loopback adapter are skipped; the result is the
                // first IPv4 address of the first remaining adapter in the order the OS lists
                // them.
                if (adapter.OperationalStatus != OperationalStatus.Up || adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }

                foreach (UnicastIPAddressInformation address in adapter.GetIPProperties().UnicastAddresses)
                {
                    if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        return address.Address;
                    }
                }
            }

            return IPAddress.Loopback;
        }

        public static string GetFirstMacAddress()
        {
            return GetMacAddresses().FirstOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// 所有网卡的MAC地址，以逗号分隔
        /// </summary>
        public static string PrintAllMacAddress()
        {
            return string.Join(",", GetMacAddresses());
        }

        private static string[] GetMacAddresses()
        {
            // Adapters are included whatever their state. PhysicalAddress prints uppercase hex
            // without separators, e.g. "001A2B3C4D5E", and adapters without an address are
            // dropped.
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(adapter => adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(adapter => adapter.GetPhysicalAddress().ToString())
                .Where(mac => !string.IsNullOrEmpty(mac))
                .ToArray();
        }

        #endregion

        #region disk

        /// <summary>
        /// 系统盘卷序列号
        /// </summary>
        public static string GetDiskSN()
        {
            try
            {
                uint serialNumber;
                uint maxLength;
                uint flags;
                // The root of the system directory, e.g. "C:\", selects the system volume.
                string root = Path.GetPathRoot(Environment.SystemDirectory);
                if (GetVolumeInformation(root, null, 0, out serialNumber, out maxLength, out flags, null, 0))
                {
                    // "X8" pads to eight uppercase hex digits: 0x1A2B becomes "00001A2B". A failed
                    // call or an exception gives an empty string.
                    return serialNumber.ToString("X8");
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("get disk sn exception:", ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// 剩余空间最大的磁盘(如 "D:")
        /// </summary>
        public static string GetMaxDiskSpace()
        {
            // Only fixed drives that are ready count; removable and network drives are ignored.
            DriveInfo drive = DriveInfo.GetDrives()
                .Where(item => item.IsReady && item.DriveType == DriveType.Fixed)
                .OrderByDescending(item => item.AvailableFreeSpace)
                .FirstOrDefault();
            // The trailing separator is trimmed so "D:\" becomes "D:". With no qualifying drive,
            // the root of the Documents folder is used in the same form.
            return drive == null ? Path.GetPathRoot(CurrentPersonal).TrimEnd('\\', '/') : drive.Name.TrimEnd('\\', '/');
        }

        /// <summary>
        /// 磁盘剩余空间(字节)
        /// </summary>
        public static long GetHardDiskFreeSpace(string diskName)
        {
            try
            {
                // Accepts names such as "D", "D:" or "D:\". An invalid or missing drive is logged
                // and reported as 0 bytes.
                return new DriveInfo(diskName).AvailableFreeSpace;
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("get hard disk free space exception:", ex);
                return 0;
            }
        }

        /// <summary>
        /// 默认下载目录，不存在时创建
        /// </summary>
        public static string CreateDefaultDownPath()
        {
            string path = Path.Combine(CurrentPersonal, "MemoSpace Downloads");
            // Does nothing if the folder already exists, so the method can be called repeatedly.
            Directory.CreateDirectory(path);
            return path;
        }

        public static bool ExecDeleteFile(string path)
        {
            try
            {
                // File.Delete does not throw for a file that is absent, so a missing file still
                // returns true.
                File.Delete(path);
                return true;
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("delete file exception:", ex);
                return false;
            }
        }

        #endregion

        #region process

        /// <summary>
        /// 结束进程；名称为空时结束当前进程
        /// </summary>
        public static void KillPro(string processName, string reason)
        {
            SystemLogHelper.WriteLogInfo("kill process " + processName + ": " + reason);
            // An empty name ends this very process, so nothing after this call runs.
            if (string.IsNullOrEmpty(processName))
            {
                Process.GetCurrentProcess().Kill();
                return;
            }

            // The extension is stripped because ProcessName has none: "explorer.exe" matches a
            // process named "explorer".
            string name = Path.GetFileNameWithoutExtension(processName);
            foreach (Process process in Process.GetProcesses().Where(item => string.Equals(item.ProcessName, name, StringComparison.OrdinalIgnoreCase)))
            {
                try
                {
                    // A failure to end one process is logged, and the loop goes on with the rest.
                    process.Kill();
                }
                catch (Exception ex)
                {
                    SystemLogHelper.WriteErrorInfo("kill process exception:", ex);
                }
            }
        }

        /// <summary>
        /// 启动同步程序，参数为同步目录的十六进制编码
        /// </summary>
        public static bool StartMemoSpaceSyn(string exePath, string syncPath)
        {
            try
            {
                // The sync folder is passed hex-encoded, so spaces and non-ASCII characters
                // survive the command line, e.g. "D:\a b" becomes "443a5c612062". A null path
                // gives an empty argument. The sync program starts in its own folder.
                Process.Start(new ProcessStartInfo(exePath, syncPath.ToStringHex()) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(exePath) });
                return true;
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("start memo space sync exception:", ex);
                return false;
            }
        }

        /// <summary>
        /// 结束(true)或重新启动(false)资源管理器
        /// </summary>
        public static void CmdExplorerkill(bool kill)
        {
            try
            {
                if (kill)
                {
                    // Kills every process named explorer; a later call with false starts a new
                    // one.
                    KillPro("explorer", "restart desktop");
                }
                else
                {
                    Process.Start("explorer.exe");
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("explorer restart exception:", ex);
            }
        }

        #endregion

        #region registry

        /// <summary>
        /// 写入或删除开机启动项
        /// </summary>
        public static bool AutoRunRegistryKey(string name, string command, bool autorun)
        {
            try
            {
                // CreateSubKey opens the per-user Run key, or creates it if absent, so writing
                // works even on a fresh profile.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKeyPath))
                {
                    if (autorun)
                    {
                        key.SetValue(name, command);
                    }
                    else
                    {
                        // Passing false makes deleting a value that does not exist a no-op rather
                        // than an error.
                        key.DeleteValue(name, false);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("auto run registry key exception:", ex);
                return false;
            }
        }

        public static void SetAutoStart(bool isStart, string appName, string appPath)
        {
            // The argument order differs from AutoRunRegistryKey: the app name is the value name
            // and the app path is the command.
            AutoRunRegistryKey(appName, appPath, isStart);
        }

        /// <summary>
        /// 是否已设置开机启动
        /// </summary>
        public static bool IsExistKey(string appName)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKeyPath))
                {
                    // A missing key and a missing value both count as not set.
                    return key != null && key.GetValue(appName) != null;
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("is exist key exception:", ex);
                return false;
            }
        }

        /// <summary>
        /// 本程序是否已安装
        /// </summary>
        public static bool CheckHasSoftWare()
        {
            // Matching is by substring of the display name, so any installed entry whose name
            // contains this text counts.
            return CheckHasInstalledSoftWare("MemoSpace");
        }

        /// <summary>
        /// 已安装程序中是否有名称包含 softwareName 的
        /// </summary>
        public static bool CheckHasInstalledSoftWare(string softwareName)
        {
            try
            {
                foreach (string path in UninstallKeyPaths)
                {
                    using (RegistryKey uninstall = Registry.LocalMachine.OpenSubKey(path))
                    {
                        if (uninstall == null)
                        {
                            continue;
                        }

                        foreach (string subKeyName in uninstall.GetSubKeyNames())
                        {
                            using (RegistryKey subKey = uninstall.OpenSubKey(subKeyName))
                            {
                                // Subkeys that cannot be opened, or that have no string
                                // DisplayName, are skipped.
                                string displayName = subKey?.GetValue("DisplayName") as string;
                                // The comparison ignores case, and the first match in either
                                // registry view ends the search.
                                if (displayName != null && displayName.IndexOf(softwareName, StringComparison.OrdinalIgnoreCase) >= 0)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("check installed software exception:", ex);
            }

            // Also reached after an exception, which is logged and reported as not installed.
            return false;
        }

        #endregion
    }
}
