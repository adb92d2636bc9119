/*
 * Reads the embedded install settings and keeps the one program entry whose name matches the
 * configured program in Helper.Common.InstallEntity. If the match fails, it shows a message box
 * and ends the process. It then records the run mode and replaces the application's start window
 * with that program's start URI.
 */
namespace MemoSpace_Setup
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using MemoSpace_Setup.Control;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public const string VersionNumber = "3.0.0.131";

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var config = Helper.Common.GetSysInstallConfig("MemoSpace_Setup.Helper.InstallApp.config");
            List<Helper.ProgramsEntity> ProgramsEntityList = config.ListPrograms.Where(o => o.ProgramName == config.UsingProgramName).ToList();
            // Only exactly one match continues; zero or duplicate entries both lead to the error
            // dialog.
            if (ProgramsEntityList.Count == 1)
            {
                Helper.Common.InstallEntity = ProgramsEntityList[0];
            }
            else
            {
                AlertTip(Current.Resources["MsgSysException"]?.ToString());
                // Runs after the modal dialog closes, and ends the process with exit code 0.
                System.Environment.Exit(0);
            }
            // Without arguments this stays the integer 0; otherwise it becomes the first argument
            // as a string.
            Properties["RunType"] = 0;
            if (e.Args != null && e.Args.Count() > 0)
            {
                Properties["RunType"] = e.Args[0];
            }
            // Replaces the start window set in App.xaml.
            Current.StartupUri = new Uri(Helper.Common.InstallEntity.StartupUri, UriKind.RelativeOrAbsolute);
        }

        private void AlertTip(string tips)
        {
            WpfMessageBox wpfMessageBox = new WpfMessageBox(tips, Current.Resources["Tip"]?.ToString(), WpfMessageBoxButtonType.OK);
            wpfMessageBox.OKContentForeground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue);
            wpfMessageBox.CancelContentForeground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue);
            wpfMessageBox.ShowDialog();
        }
    }
}
