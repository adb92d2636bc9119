/*
 * Backs a personal panel that shows storage usage and opens account, settings, help and exit
 * actions. The constructor hooks MainContext.Current property changes, starts DeviceServer, builds
 * the commands and subscribes to ToggleDeviceChangedEvent so a toggled device becomes
 * SelectedItemInfo. Each DeviceInfo change is turned into used and total size text plus two bar
 * widths by OnMainContextChanged, which builds a temporary Device and passes it through
 * OnCurrentDeviceChanged. The commands open modal windows, call the account center on a background
 * task, or publish ExitAppEvent once the user confirms.
 */
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.SDK;
using Recreation.EntitiesLibrary;
using MemoSpace.Core;
using MemoSpace.Events;
using MemoSpace.Model;
using MemoSpace.Views.Navigat;
using MemoSpace.Views.Setting;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace MemoSpace.ViewModels.Navigat
{
    public class UCPersonViewModel : ViewModelBase
    {
        IRegionManager regionManager;
        protected IEventAggregator eventAggregator;

        public UCPersonViewModel(IRegionManager _regionManager, IEventAggregator _eventAggregator)
        {
            this.regionManager = _regionManager;
            this.eventAggregator = _eventAggregator;
            // The handler is attached before the server is started, so a DeviceInfo change raised
            // once DeviceServer runs already reaches OnMainContextChanged.
            MainContext.Current.PropertyChanged += OnMainContextChanged;
            GetUseDiskData();
            ShowDeviceViewCommand = new DelegateCommand(ShowDeviceView);
            SettingCommand = new DelegateCommand(Setting);
            AccountCenterCommand = new DelegateCommand(AccountCenter);
            AccountExitCommand = new DelegateCommand(AccountExit);
            HelpAndFeedbackCommand = new DelegateCommand(HelpAndFeedback);
            ExitClientCommand = new DelegateCommand(ExitClient);
            AboutCommand = new DelegateCommand(AbooutClick);
            // RsetData replaces SelectedItemInfo with whatever HdcDeviceInfo the event carries.
            this.eventAggregator.GetEvent<ToggleDeviceChangedEvent>().Subscribe(RsetData);
        }

        /// <summary>
        /// This initializer runs before the constructor body and takes the first started
        /// connection, or null when none has IsStart set.
        /// </summary>
        private HdcDeviceInfo selectedItemInfo = MainContext.Current.HDCConnectInfos.Where(item => item.IsStart).FirstOrDefault();

        private double _selfUsedWidth;
        public double SelfUsedWidth
        {
            get { return this._selfUsedWidth; }
            set
            {
                this._selfUsedWidth = value;
                this.RaisePropertyChanged("SelfUsedWidth");
            }
        }

        private double _otherUsedWidth;
        public double OtherUsedWidth
        {
            get { return this._otherUsedWidth; }
            set
            {
                this._otherUsedWidth = value;
                this.RaisePropertyChanged("OtherUsedWidth");
            }
        }

        private string _totalSize;
        public string TotalSize
        {
            get { return this._totalSize; }
            set
            {
                this._totalSize = value;
                this.RaisePropertyChanged("TotalSize");
            }
        }

        private string _usedSize;
        public string UsedSize
        {
            get { return this._usedSize; }
            set
            {
                this._usedSize = value;
                this.RaisePropertyChanged("UsedSize");
            }
        }

        /// <summary>
        /// Unit factor that OnMainContextChanged divides out of the total and
        /// OnCurrentDeviceChanged multiplies back in, so the two cancel.
        /// </summary>
        private const double size = 1024;
        /// <summary>
        /// Bar length that stands for the whole capacity; a usage share is scaled onto this value.
        /// </summary>
        private const double width = 160;

        //当前选中硬盘的信息
        public HdcDeviceInfo SelectedItemInfo
        {
            get => this.selectedItemInfo;
            set
            {
                this.selectedItemInfo = value;
                this.RaisePropertyChanged("SelectedItemInfo");
            }
        }
        //弹出设备列表视图
        public DelegateCommand ShowDeviceViewCommand { get; private set; }
        //弹出设置界面
        public DelegateCommand SettingCommand { get; private set; }
        //帐号中心
        public DelegateCommand AccountCenterCommand { get; private set; }
        //退出账号
        public DelegateCommand AccountExitCommand { get; private set; }
        //帮助和反馈
        public DelegateCommand HelpAndFeedbackCommand { get; private set; }
        //关于
        public DelegateCommand AboutCommand { get; private set; }
        //退出应用
        public DelegateCommand ExitClientCommand { get; private set; }

        //显示设备列表
        private void ShowDeviceView()
        {
            UCListDevice uCListDevice = new UCListDevice();
            uCListDevice.ShowDialog();
        }
        //设置
        private void Setting()
        {
            UCSetMain uCSetMain = new UCSetMain();
            uCSetMain.ShowDialog();
        }
        //帐号中心
        private void AccountCenter()
        {
            // The SDK call runs on a pool thread so the UI thread is not blocked; its return value
            // is discarded.
            Task.Factory.StartNew(() => { return HilinkSDK.Instance.PullUpAccountCenter(); });
        }
        //退出帐号
        private void AccountExit()
        {
            // Each resource key must exist, because a missing key gives null and ToString then
            // throws, with nothing here to catch it.
            string title = Application.Current.Resources["ExitDevice"].ToString();
            string title2 = Application.Current.Resources["ExitAccount"].ToString();
            string exitAccountDescp = Application.Current.Resources["ExitAccountDescp"].ToString();
            string exitAccountTip = Application.Current.Resources["ExitAccountTip"].ToString();
            var boxView = new Recreation.CustomControlLibrary.Control.WpfMessageBox(title2, exitAccountDescp, exitAccountTip, title)
            {
                OKContent = Application.Current.Resources["GoToAccountCenter"].ToString(),
                OKContentForeground = new SolidColorBrush(((Color)ColorConverter.ConvertFromString("#FFFFFF"))),//#FFFFFF
                OKBackground = new SolidColorBrush(((Color)ColorConverter.ConvertFromString("#0A59F7"))),
                CancelContentForeground = new SolidColorBrush(((Color)ColorConverter.ConvertFromString("#0A59F7")))      //#0A59F7
            };
            boxView.ShowDialog();
            // Only the OK result opens the account center; closing or cancelling the box does
            // nothing.
            if (boxView.WpfMessageBoxResult == Recreation.CustomControlLibrary.Control.WpfMessageBoxResult.OK)
            {
                Task.Factory.StartNew(() => { return HilinkSDK.Instance.PullUpAccountCenter(); });
            }
        }
        //帮助和反馈
        private void HelpAndFeedback()
        {
            UCHelper uCHelper = new UCHelper();
            uCHelper.ShowDialog();
        }
        //关于
        private void AbooutClick()
        {
            UCPrivacy uCPrivacy = new UCPrivacy();
            uCPrivacy.ShowDialog();
        }
        //退出
        private void ExitClient()
        {
            // Resources are read with as string here, so a missing key yields null text rather
            // than an exception, and any failure in the dialog is logged instead of thrown.
            try
            {
                var title = Application.Current.Resources["ExitClientTitle"] as string;
                var message = Application.Current.Resources["ExitClientTip"] as string;
                var title2 = Application.Current.Resources["ExitClient"] as string;
                var boxView = new Recreation.CustomControlLibrary.Control.WpfMessageBox(title, message, title2)
                {
                    OKContent = Application.Current.Resources["Exit"] as string,
                    OKContentForeground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red),
                    CancelContentForeground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue)
                };
                boxView.ShowDialog();
                if (boxView.WpfMessageBoxResult == Recreation.CustomControlLibrary.Control.WpfMessageBoxResult.OK)
                {
                    // Publishes on the context's aggregator, not the injected one, so subscribers
                    // registered there handle the shutdown.
                    MainContext.Current.EventAggregator.GetEvent<ExitAppEvent>().Publish();
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("exitclient exception：" + ex.ToString());
            }
        }
        /// <summary>
        /// Marks the old device unused and the new one in use, then sets both bar widths from the
        /// new device's shares of its capacity.
        /// </summary>
        private void OnCurrentDeviceChanged(Device newDevice, Device oldDevice)
        {
            if (oldDevice != null)
            {
                oldDevice.IsUse = false;
            }
            if (newDevice != null)
            {
                newDevice.IsUse = true;
                // Since Capacity_Total was stored as TotalSize / 1024, multiplying by size
                // restores the byte total: TotalSize 1000 and UserUsage 250 give 250 / 1000 * 160
                // = 40.
                this.SelfUsedWidth = newDevice.Capacity_PersonSize / (newDevice.Capacity_Total * size) * width;
                this.OtherUsedWidth = newDevice.Capacity_OtherSize / (newDevice.Capacity_Total * size) * width;
            }
        }
        /// <summary>
        /// 设备用量更新：显示已用/总容量及自己与其他空间的占比
        /// </summary>
        private void OnMainContextChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // DeviceInfo is read from the shared context and not from the event args, so the check
            // below always sees the current value.
            var info = MainContext.Current.DeviceInfo;
            // Other property names are ignored, and a missing or non-positive total returns early,
            // which keeps the width formulas from dividing by zero.
            if (e.PropertyName != nameof(MainContext.DeviceInfo) || info == null || info.TotalSize <= 0)
            {
                return;
            }
            this.UsedSize = MemoSpace.Helpers.SizeConversionHelper.ByteConversionGBMBKB(info.UsedSize);
            this.TotalSize = MemoSpace.Helpers.SizeConversionHelper.ByteConversionGBMBKB(info.TotalSize);
            // Other usage is whatever is used beyond the user's own share; for example UsedSize
            // 500 and UserUsage 250 give 250, which is 40 width on a 1000 total. Passing null as
            // the old device leaves only the new-device branch to run.
            OnCurrentDeviceChanged(new Device { Capacity_Total = info.TotalSize / size, Capacity_PersonSize = info.UserUsage, Capacity_OtherSize = info.UsedSize - info.UserUsage }, null);
        }
        private void GetUseDiskData()
        {
            try
            {
                // A failure to start the server is logged and swallowed, so construction of the
                // view model still completes.
                DeviceServer.Instance.Start();
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("get use disk data exception：" + ex.ToString());
            }
        }
        /// <summary>
        /// Event handler for ToggleDeviceChangedEvent; setting the property raises the change
        /// notification for bindings.
        /// </summary>
        private void RsetData(HdcDeviceInfo info)
        {
            this.SelectedItemInfo = info;
        }
    }
}
