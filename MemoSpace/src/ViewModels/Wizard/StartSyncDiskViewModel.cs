/*
 * First wizard step: choosing the sync folder and starting the sync process on it. The folder
 * starts at CommonFunHelper's default path and can be changed through a folder browser, which
 * appends the "HomeStorage" resource name and checks characters and UTF-8 length. StartSyncDisk
 * checks the folder again, sending existing non-empty folders through a rename dialog. It then
 * restarts the sync process on that folder, saves the settings, and navigates WizardRegion to
 * StartSyncDiskSuccessful with the folder as "path".
 */
namespace MemoSpace.ViewModels.Wizard
{
    using MemoSpace.Events;
    using MemoSpace.Helpers;
    using MemoSpace.Views.Setting;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Regions;
    using Recreation.CommonLibrary;
    using Recreation.CustomControlLibrary.Control;
    using Recreation.EntitiesLibrary.Setting;
    using Recreation.IService;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Media;

    public class StartSyncDiskViewModel : ViewModelBase, IConfirmNavigationRequest, INavigationAware, IJournalAware
    {
        /// <summary>
        /// Limit in UTF-8 bytes, not characters. A CJK character takes 3 bytes, so 80 of them
        /// already reach 240.
        /// </summary>
        private const int MAX_SYNCDISK_PATH_LENGTH = 240;

        private IRegionManager RegionManager;

        private IEventAggregator EventAggregator;

        private string syncDiskLocation;

        public string SyncDiskLocation
        {
            get
            {
                return this.syncDiskLocation;
            }

            set
            {
                this.syncDiskLocation = value;
                this.RaisePropertyChanged("SyncDiskLocation");
            }
        }

        public DelegateCommand ChangeSyncDickCommand { get; private set; }

        public DelegateCommand StartSyncDiskCommand { get; private set; }

        private ISettingService SettingService;

        public StartSyncDiskViewModel(
            IRegionManager _regionManager,
            IEventAggregator _eventAggregator,
            ISettingService _settingService)
        {
            this.RegionManager = _regionManager;
            this.EventAggregator = _eventAggregator;
            this.SettingService = _settingService;

            this.ChangeSyncDickCommand = new DelegateCommand(ChangeSyncDick);
            this.StartSyncDiskCommand = new DelegateCommand(StartSyncDisk);

            this.SyncDiskLocation = CommonFunHelper.Current.CreateDefaultSynPath();
        }

        private void ChangeSyncDick()
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.RootFolder = Environment.SpecialFolder.MyComputer;
            var result = dialog.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // The sync folder is always a subfolder, named by the "HomeStorage" resource, inside
            // the folder the user picked.
            var resourcePath = Application.Current.FindResource("HomeStorage").ToString();
            string path = System.IO.Path.Combine(dialog.SelectedPath, resourcePath);
            // An existing folder goes through the rename dialog. If that does not succeed, the
            // browser opens again by recursion, and this repeats until the user cancels or picks a
            // usable place.
            if (Directory.Exists(path))
            {
                UCRenameSyncDiskPath ucRenameSyncDiskPath = new UCRenameSyncDiskPath(path, OptionType.Rename);
                ucRenameSyncDiskPath.ShowDialog();
                if (!ucRenameSyncDiskPath.RenameResult)
                {
                    this.ChangeSyncDick();
                    return;
                }
            }

            if (!this.IsPathValid(path))
            {
                return;
            }

            // Only checked when a folder is picked here; the default path set in the constructor
            // is not measured.
            if (Encoding.UTF8.GetByteCount(path) > MAX_SYNCDISK_PATH_LENGTH)
            {
                var pathToLongText = Application.Current.FindResource("DirectoryPathIsTooLong").ToString();
                var caption = Application.Current.FindResource("LoadingTip").ToString();
                WpfMessageBox messageBox = new WpfMessageBox(pathToLongText, caption, null);
                messageBox.OKContentForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0A59F7"));
                messageBox.ShowDialog();
                return;
            }

            // The folder is created as soon as it is picked, so CheckSyncInitPath later finds it
            // existing and empty.
            this.SyncDiskLocation = path;
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Returns true when the path passes IsPathValid and is either created now or empty. A
        /// non-empty folder goes through the rename dialog; if that fails, the browser reopens and
        /// false is returned, so StartSyncDisk stops until the user presses start again.
        /// </summary>
        private bool CheckSyncInitPath()
        {
            if (!IsPathValid(this.SyncDiskLocation))
            {
                return false;
            }

            if (!Directory.Exists(this.SyncDiskLocation))
            {
                Directory.CreateDirectory(this.SyncDiskLocation);
                return true;
            }

            if (Directory.Exists(this.SyncDiskLocation))
            {
                if (Directory.GetFiles(this.SyncDiskLocation).Count() <= 0 &&
                    Directory.GetDirectories(this.SyncDiskLocation).Count() <= 0)
                {
                    return true;
                }

                UCRenameSyncDiskPath ucRenameSyncDiskPath = new UCRenameSyncDiskPath(this.SyncDiskLocation, OptionType.Rename);
                ucRenameSyncDiskPath.ShowDialog();
                if (!ucRenameSyncDiskPath.RenameResult)
                {
                    this.ChangeSyncDick();
                    return false;
                }
            }

            return true;
        }

        private void StartSyncDisk()
        {
            if (!CheckSyncInitPath())
            {
                return;
            }

            // Order: mark sync as in use, stop any running sync process and clear its cache, start
            // a new one on this folder, announce the start, save settings, then navigate.
            EventAggregator.GetEvent<SynUsingEvent>().Publish(true);

            // Any running MemoSpaceSync process is killed and cached data removed before a new one
            // is started on the chosen folder.
            if (Process.GetProcessesByName("MemoSpaceSync").Count() > 0)
            {
                MainContext.Current.EventAggregator.GetEvent<SyncIsStartEvent>().Publish(false);
                SystemHelper.KillPro("MemoSpaceSync", "sync disk wizard kill sync disk process");
                CommonFunHelper.RemoveCacheData(true);
            }

            SystemHelper.StartMemoSpaceSyn(Recreation.CommonLibrary.CommonContext.CommonPathItem.MemoSpaceSyncExePath, this.SyncDiskLocation);
            MainContext.Current.EventAggregator.GetEvent<SyncIsStartEvent>().Publish(true);

            // The settings object is changed in place and reassigned. The save through
            // UpdateSetDataAsync is not awaited.
            SetDataEntify setData = MainContext.Current.SetData;
            setData.SyncPath = this.SyncDiskLocation;
            setData.IsOpenSync = true;
            MainContext.Current.SetData = setData;
            this.SettingService.UpdateSetDataAsync(setData);

            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("path", this.SyncDiskLocation);
            // StartSyncDiskSuccessfulViewModel.OnNavigatedTo reads this "path" parameter.
            this.RegionManager.RequestNavigate("WizardRegion", "StartSyncDiskSuccessful", parameters);
        }

        private bool IsPathValid(string path)
        {
            // Backslash, space, colon, underscore and ASCII and full-width parentheses are
            // stripped first. Each remaining character must then be an ASCII letter, a digit or in
            // the CJK range 一-龥. "D:\Memo Space" passes, while "D:\a-b.c" fails on '-' and shows
            // the message box.
            foreach (char c in path.Replace("\\", "").Replace(" ", "").Replace(":", "").Replace("(", "").Replace("（", "").Replace(")", "").Replace("）", "").Replace("_", "").ToArray())
            {
                if (Regex.IsMatch(c.ToString(), @"[^_0-9a-zA-Z一-龥]"))
                {
                    var text = Application.Current.FindResource("Exception_Path").ToString();
                    var caption = Application.Current.FindResource("LoadingTip").ToString();
                    WpfMessageBox messageBox = new WpfMessageBox(text, caption, null);
                    messageBox.OKContentForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0A59F7"));
                    messageBox.ShowDialog();
                    return false;
                }
            }

            return true;
        }

        public bool PersistInHistory() => true;

        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            continuationCallback(true);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            this.EventAggregator.GetEvent<WizardStepChangedEvent>().Publish(WizardStepType.StartSyncDisk);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
    }
}
