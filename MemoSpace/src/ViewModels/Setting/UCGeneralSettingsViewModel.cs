/*
 * Backs the general settings page. The constructor copies the shared MainContext.Current.SetData
 * values and the auto-start state into bindable properties. Each command handler writes the user's
 * choice back into that same SetData object, then hands the object to the setting service to
 * persist. Auto start is both read and written under appName. The data migration part picks a
 * target folder, validates the resulting path, asks for confirmation and then publishes
 * UpdateSyncCacheDataEvent with the new path for other code to act on.
 */
using MemoSpace.Core;
using MemoSpace.Events;
using MemoSpace.Views.Setting;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Recreation.CommonLibrary;
using Recreation.CustomControlLibrary.Control;
using Recreation.EntitiesLibrary.Setting;
using Recreation.IService;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;

namespace MemoSpace.ViewModels.Setting
{
    public class UCGeneralSettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Maximum length, in characters, of the migration target path; ChangeLocation rejects a
        /// combined path longer than this.
        /// </summary>
        private const int LimitationsCount = 240;
        private IContainerProvider container = null;
        private string fileDownloadPath;
        private bool hasNewAppVersion = false;
        private bool hasNewHDCVersion = false;
        private bool hasautoboot = false;
        private bool isDefaultPath;
        private bool isAutoDetectUpdate;
        /// <summary>
        /// Key used both to check auto start in the constructor and to set it in AutoStart, so the
        /// two refer to the same entry.
        /// </summary>
        private string appName = "MemoSpace";
        private ISettingService settingService;
        // 文件存储路径
        public string FileDownloadPath
        {
            get { return fileDownloadPath; }
            set { this.fileDownloadPath = value;RaisePropertyChanged("FileDownloadPath"); }
        }

        public bool HasNewAppVersion
        {
            get { return hasNewAppVersion; }
            set { hasNewAppVersion = value; }
        }

        public bool HasNewHDCVersion
        {
            get { return hasNewHDCVersion; }
            set { hasNewHDCVersion = value;RaisePropertyChanged("HasNewHDCVersion"); }
        }

        public bool HasAutoBoot
        {
            get { return hasautoboot; }
            set { hasautoboot = value;this.RaisePropertyChanged("HasAutoBoot"); }
        }

        public bool IsDefaultPath
        {
            get { return isDefaultPath; }
            set { this.isDefaultPath = value;RaisePropertyChanged("IsDefaultPath"); }
        }

        public bool IsAutoDetectUpdate
        {
            get
            {
                return isAutoDetectUpdate;
            }
            set
            {
                isAutoDetectUpdate = value;
                this.RaisePropertyChanged("IsAutoDetectUpdate");
            }
        }

        // 开机自启动
        public DelegateCommand<object> AutoStartCommand
        {
            get;
            private set;
        }

        // 改变文件存储路径
        public DelegateCommand ChangeFileDownloadLocationCommand
        {
            get;
            private set;
        }

        public DelegateCommand<object> AutoDetectUpdateCommand
        {
            get;
            private set;
        }

        // 检查是否有新版本
        public DelegateCommand CheckAppUpdateCommand
        {
            get;
            private set;
        }

        public DelegateCommand CheckFirmwareUpdateCommand
        {
            get;
            private set;
        }

        public DelegateCommand<object> ChangeDefaultCommand
        {
            get;
            private set;
        }

        public DelegateCommand ChangeLocationCommand
        {
            get;
            private set;
        }
    

        // 界面显示东西
        public UCGeneralSettingsViewModel(IContainerProvider _container,ISettingService _settingService)
        {
            container = _container;
            settingService= _settingService;
            // Auto-start state comes from SystemHelper rather than from SetData, so it reflects
            // what is registered under appName.
            this.HasAutoBoot = SystemHelper.IsExistKey(appName);
            SetDataEntify setData = MainContext.Current.SetData;
            FileDownloadPath = setData.DefaultPath;
            IsDefaultPath = setData.IsDefaultPath;
            IsAutoDetectUpdate = setData.IsAutoDetectUpdate;
            HasNewAppVersion = setData.HasNewAppVersion;
            HasNewHDCVersion = setData.HasNewHDCVersion;
            // 开机自启按钮点击事件
            AutoStartCommand = new DelegateCommand<object>(AutoStart);
            // 改变文件下载路径事件
            ChangeFileDownloadLocationCommand = new DelegateCommand(ChangeFileDownloadLocation);
            // 检查app是否有新版本事件
            CheckAppUpdateCommand = new DelegateCommand(CheckAppUpdate);
            // 检查固件是否有更新
            CheckFirmwareUpdateCommand = new DelegateCommand(CheckFirmwareUpdate);
            ChangeDefaultCommand = new DelegateCommand<object>(ChangeDefault);
            this.AutoDetectUpdateCommand = new DelegateCommand<object>(new Action<object>(this.AutoDetectUpdate));
            ChangeLocationCommand= new DelegateCommand(ChangeLocation);
        }

        private void AutoStart(object obj)
        {
            // The command parameter is expected to be the toggle's bool; anything else leaves
            // isStart false, which asks SystemHelper to turn auto start off.
            bool isStart = false;
            if (obj is bool)
            {
                isStart = (bool)obj;
            }
            // The full path of the running executable is handed to SystemHelper together with
            // appName, so the registered entry points at this program.
            string appPath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;

            SystemHelper.SetAutoStart(isStart, this.appName, appPath);


        }

        private void AutoDetectUpdate(object obj)
        {
            // Same convention as AutoStart: a non-bool parameter stores false. Only SetData is
            // changed here before it is saved.
            bool isAuto = false;
            if (obj is bool)
            {
                isAuto = (bool)obj;
            }
            MainContext.Current.SetData.IsAutoDetectUpdate = isAuto;
            ChangeSetSqlData();
        }
        /// <summary>
        /// 是否更改存储文件的路径
        /// </summary>
        /// <param name="obj"></param>
        private void ChangeDefault(object obj)
        {
            bool isDefault = false;
            if (obj is bool)
            {
                isDefault = (bool)obj;
            }
            // A non-bool parameter leaves isDefault false. The flag goes into the shared SetData
            // and is persisted; this handler does not update the IsDefaultPath property.
            MainContext.Current.SetData.IsDefaultPath = isDefault;       
            ChangeSetSqlData();
        }

        /// <summary>
        /// 修改文件下载地址
        /// </summary>
        private void ChangeFileDownloadLocation()
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The property setter raises change notification for the view; the field, now
                // holding the same value, is then copied into SetData before saving. Cancelling
                // the dialog changes nothing.
                FileDownloadPath = folderBrowserDialog.SelectedPath;
                MainContext.Current.SetData.DefaultPath = fileDownloadPath;
                ChangeSetSqlData();
            }
        }

        /// <summary>
        /// Saves the whole shared SetData object, so every field changed so far is written, not
        /// only the one the caller touched. Declared async void, so callers carry on without
        /// waiting for the save to finish.
        /// </summary>
        private async void ChangeSetSqlData()
        {
            await this.settingService.UpdateSetDataAsync(MainContext.Current.SetData);
        }

        // 检查是否有新版本
        private void CheckAppUpdate()
        {
            // The dialog view is resolved from the container on each call and shown modally; a
            // null result simply ends the command.
            AppUpdateInfoView view = this.container.Resolve<AppUpdateInfoView>();
            if (view == null)
            {
                return;
            }
            view.ShowDialog();

        }

        private void CheckFirmwareUpdate()
        {
            HDCUpdateInfoView view = this.container.Resolve<HDCUpdateInfoView>();
            if (view == null)
            {
                return;
            }
            view.ShowDialog();
        }

        #region 数据迁移
        private void ChangeLocation()
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderBrowserDialog.RootFolder = Environment.SpecialFolder.MyComputer;
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The folder name comes from the HomeStorage resource and is appended to the
                // chosen folder, e.g. choosing D:\Data gives D:\Data\<HomeStorage value>. If a
                // folder with that name already exists, a tip is shown and the migration stops, so
                // data only goes into a new directory.
                string dirName = Application.Current.Resources["HomeStorage"].ToString();
                string path = System.IO.Path.Combine(folderBrowserDialog.SelectedPath, dirName);
                if (System.IO.Directory.Exists(path))
                {
                    OkTips(Application.Current.Resources["ExistsDireTip"].ToString());
                    return;
                }
                // Checks run in order: characters first, then length, then confirmation. Each
                // failing check shows its own dialog and ends the command, so SyncShowDialog only
                // runs for a path that passed both.
                if (RegexPath(path))
                {
                    if (path.Length > LimitationsCount)
                    {
                        MessageShowDialog(Application.Current.Resources["DirectoryPathIsTooLong"].ToString());
                        path = string.Empty;
                        return;
                    }
                    SyncShowDialog(dirName, path);
                }
                return;
            }
        }

        
        private void OkTips(string tips)
        {
            WpfMessageBox messageBox = new WpfMessageBox(tips);
            messageBox.OKContentForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF254FF7"));
            messageBox.ShowDialog();
        }

        private bool RegexPath(string path)
        {
            // Backslashes, spaces, colons, ASCII and full-width parentheses and underscores are
            // removed first, which makes them allowed. Every remaining character must be an ASCII
            // letter or digit or fall in the 一-龥 range. For example, D:\My Files(2)\a_b reduces to
            // DMyFiles2ab and passes, while D:\data.old keeps the dot and fails.
            string option = path.Replace("\\", "").Replace(" ", "").Replace(":", "").Replace("(", "").Replace("（", "").Replace(")", "").Replace("）", "").Replace("_","");
            foreach (char character in option.ToArray())
            {
                if (Regex.IsMatch(character.ToString(), @"[^_0-9a-zA-Z一-龥]"))
                {
                    // Shows the Exception_Path message on the first disallowed character and stops
                    // checking.
                    MessageShowDialog(Application.Current.Resources["Exception_Path"]?.ToString());
                    return false;
                }
            }
            return true;
        }

        private WpfMessageBox MessageShowDialog(string message)
        {
            // Modal Ok-only box with the LoadingTip resource as its second argument. It is shown
            // before returning, so the caller gets it back already closed.
            WpfMessageBox messageBox = new WpfMessageBox(message, Application.Current.Resources["LoadingTip"]?.ToString(), WpfMessageBoxButtonType.Ok);
            messageBox.OKContentForeground= new SolidColorBrush(Colors.Blue);
            messageBox.ShowDialog();
            return messageBox;
        }

        private void SyncShowDialog(string dirName, string path)
        {
            // The ChangeSyncMessage resource is a format string whose {0} receives the folder
            // name.
            WpfMessageBox messageBox = new WpfMessageBox(string.Format(Application.Current.Resources["ChangeSyncMessage"].ToString(), dirName),
                                                         Application.Current.Resources["ChangeSyncMessageTips"].ToString(),
                                                         Application.Current.Resources["HomeStorage"].ToString(),
                                                         WpfMessageBoxButtonType.CancelAndOk);
            messageBox.OKContentForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
            messageBox.OKContent = Application.Current.Resources["Ok"].ToString();
            messageBox.OKBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0A59F7"));
            messageBox.CancelContentForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0A59F7"));
            messageBox.CancelContent = Application.Current.Resources["Cancel"].ToString();
            messageBox.ShowDialog();
            // Only an explicit Ok publishes the event; closing or cancelling the box leaves
            // everything unchanged. The payload is the full target path, including the HomeStorage
            // folder name.
            if (messageBox.WpfMessageBoxResult == WpfMessageBoxResult.Ok)
            {
                MainContext.Current.EventAggregator.GetEvent<UpdateSyncCacheDataEvent>().Publish(path);
            }
        }
        #endregion

    }
}
