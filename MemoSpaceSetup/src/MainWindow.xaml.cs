/*
 * The install window the configuration names. Installing copies the program files from the
 * "MemoSpace" folder beside the setup into Program Files\MemoSpace, registers the program under
 * the installed programs, and records the stage in memosystem.ini: [install] schedule is 0 while
 * the install runs (the app waits while it reads 0) and 1 when it is done, [install] version the
 * installed version. The installed app is started at the end.
 */
using MemoSpace_Setup.Helper;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace MemoSpace_Setup
{
    public partial class MainWindow : Window
    {
        private const string UninstallKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        public MainWindow()
        {
            InitializeComponent();
        }

        private async void BtnInstall_Click(object sender, RoutedEventArgs args)
        {
            btnInstall.IsEnabled = false;
            pbInstall.Visibility = Visibility.Visible;
            string programName = Common.InstallEntity.ProgramName;
            string installDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), programName);
            string iniPath = Path.Combine(CommonContext.Current.DBAppSettingPath, WindowsAPIHelper.MemoSystemIni);
            try
            {
                WindowsAPIHelper.WriteIniString(WindowsAPIHelper.SystemByInstall, WindowsAPIHelper.SystemByInstalSetupSchedule, 0, iniPath);
                await Task.Run(() => CopyFolder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, programName), installDir));
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UninstallKeyPath + programName))
                {
                    key.SetValue("DisplayName", programName);
                    key.SetValue("DisplayVersion", App.VersionNumber);
                    key.SetValue("InstallLocation", installDir);
                }

                WindowsAPIHelper.WriteIniString(WindowsAPIHelper.SystemByInstall, WindowsAPIHelper.SystemByInstalVersion, App.VersionNumber, iniPath);
                WindowsAPIHelper.WriteIniString(WindowsAPIHelper.SystemByInstall, WindowsAPIHelper.SystemByInstalSetupSchedule, 1, iniPath);
                SystemLogHelper.WriteLogInfo("install completed: " + installDir);
                Process.Start(Path.Combine(installDir, programName + ".exe"));
                Close();
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("install failed: " + ex);
                pbInstall.Visibility = Visibility.Collapsed;
                tbMessage.Text = Application.Current.Resources["MsgSysException"]?.ToString();
                btnInstall.IsEnabled = true;
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs args)
        {
            Close();
        }

        private static void CopyFolder(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            }

            foreach (string folder in Directory.GetDirectories(source))
            {
                CopyFolder(folder, Path.Combine(target, Path.GetFileName(folder)));
            }
        }
    }
}
