/*
 * Runs a device list dialog that lets the user switch which connected device the signed-in account
 * uses. Construction starts DeviceDatasAsync, which selects the device flagged IsStart in the
 * shared MainContext list and reads the saved setting for the account and that device. It then
 * fills HDCConnectInfos with devices whose status matches StringHelper.HdcStatus and resets every
 * IsStart flag to match the saved serial. As the selection changes, SelectionChangedDevice
 * compares it with the IsStart device to enable or grey out the save button. ToggleDevice asks for
 * confirmation, then navigates, publishes the new device, saves it as the account's device and
 * calls CommonFunHelper.RestartApp.
 */
using MemoSpace.Events;
using MemoSpace.Helpers;
using MemoSpace.Model;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CustomControlLibrary.Control;
using Recreation.IService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace MemoSpace.ViewModels.Navigat
{
    public class UCListDeviceViewModel : ViewModelBase
    {
        IContainerExtension container;
        IEventAggregator eventAggregator;
        IRegionManager regionManager;
        /// <summary>
        /// Reads and writes the per-account device record, keyed by account and device serial.
        /// </summary>
        IThisSettingService ThisSettingService;
        public DelegateCommand<object> ToggleDeviceCommand { get; private set; }

        public DelegateCommand<object> CloseCommand { get; private set; }
        public DelegateCommand SelectionChangedCommand { get; private set; }

        /// <summary>
        /// The collection is replaced as a whole, so the setter's change notification is what
        /// refreshes the bound list.
        /// </summary>
        private ObservableCollection<HdcDeviceInfo> hDCConnectInfos;
        public ObservableCollection<HdcDeviceInfo> HDCConnectInfos
        {
            get { return hDCConnectInfos; }
            set
            {
                hDCConnectInfos = value;
                RaisePropertyChanged(nameof(HDCConnectInfos));
            }
        }


        /// <summary>
        /// Set from the IsStart device when loading, then compared with it in
        /// SelectionChangedDevice and sent out by ToggleDevice.
        /// </summary>
        private HdcDeviceInfo selectedItemInfo;
        public HdcDeviceInfo SelectedItemInfo
        {
            get { return selectedItemInfo; }
            set
            {
                selectedItemInfo = value;
                RaisePropertyChanged(nameof(SelectedItemInfo));
            }
        }
        /// <summary>
        /// Starts false, so saving stays disabled until a device other than the current one is
        /// selected.
        /// </summary>
        private bool isSaveBtnIsEnabled;
        public bool IsSaveBtnIsEnabled
        {
            get { return isSaveBtnIsEnabled; }
            set
            {
                isSaveBtnIsEnabled = value;
                RaisePropertyChanged(nameof(IsSaveBtnIsEnabled));
            }
        }

        /// <summary>
        /// Starting value only; SelectionChangedDevice replaces it with one of two 8-digit colour
        /// strings.
        /// </summary>
        private string isSaveBtnIsEnabledColor = "#0A59F7";
        public string IsSaveBtnIsEnabledColor
        {
            get { return isSaveBtnIsEnabledColor; }
            set
            {
                isSaveBtnIsEnabledColor = value;
                RaisePropertyChanged(nameof(IsSaveBtnIsEnabledColor));

            }
        }

        public UCListDeviceViewModel(IContainerExtension _container,
           IEventAggregator _eventAggregator,
           IRegionManager _regionManager, IThisSettingService _ThisSettingService)
        {
            container = _container;
            eventAggregator = _eventAggregator;
            regionManager = _regionManager;
            ThisSettingService = _ThisSettingService;
            ToggleDeviceCommand = new DelegateCommand<object>(ToggleDevice);
            CloseCommand = new DelegateCommand<object>(Close);
            SelectionChangedCommand = new DelegateCommand(SelectionChangedDevice);

            // The returned task is wrapped rather than awaited, so the constructor returns while
            // loading continues, with IsLoading reporting progress.
            Task.FromResult(DeviceDatasAsync());
        }

        private async Task DeviceDatasAsync()
        {
            IsLoading = true;
            try
            {
                // First throws if no device in the shared list has IsStart set, and the exception
                // escapes before the try's finally clears IsLoading.
                SelectedItemInfo = MainContext.Current.HDCConnectInfos.Where(item => item.IsStart).First<HdcDeviceInfo>();
                // Setting lookup, device query and list rebuild all finish before IsLoading is
                // cleared, because the started task is awaited.
                await Task.Factory.StartNew(() =>
                {
                    Recreation.EntitiesLibrary.Setting.ThisSettingServiceEntify infos = ThisSettingService.GetInfo(CommonContext.Current.UserInfo.Account, SelectedItemInfo.DeviceSN);
                    RequestCode requestCode;
                    CommonFunHelper.Current.GetHdcs(out requestCode);
                    // DeviceStatus is upper-cased before it is compared with
                    // StringHelper.HdcStatus.
                    List<HdcDeviceInfo> itemLists = MainContext.Current.HDCConnectInfos.Where(item => item.DeviceStatus.ToUpper() == StringHelper.HdcStatus).ToList();
                    HDCConnectInfos = DataSourceHelper.ConvertCollection(itemLists);
                    // Walks the whole shared list, not the filtered copy, so afterwards only
                    // devices with the saved serial have IsStart true.
                    foreach (var item in MainContext.Current.HDCConnectInfos)
                    {
                        item.IsStart = item.DeviceSN == infos.DeviceSN;

                    }
                });

            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Expects obj to be an object array whose element 1 is the UCListDevice window, which is
        /// closed once the switch has been saved.
        /// </summary>
        private void ToggleDevice(object obj)
        {
            WpfMessageBox ConfirmResult = ConfirmTip();
            if (ConfirmResult.WpfMessageBoxResult != WpfMessageBoxResult.OK) { return; }
            IsLoading = true;
            if (obj == null)
            {
                return;
            }
            object[] objs = obj as object[];
            try
            {
                 NavigationParameters queryString = new NavigationParameters();
                queryString.Add("changeDevice", true);
                queryString.Add("SelectedItemDevice", SelectedItemInfo);
                // Passes changeDevice = true and the chosen device to UCCheckView in the main
                // right-hand region.
                regionManager.RequestNavigate("MainRightContentRegion", "UCCheckView", queryString);
                eventAggregator.GetEvent<ToggleDeviceChangedEvent>().Publish(SelectedItemInfo);
                //记为账号绑定的设备，重启后连接该设备
                ThisSettingService.UpdateInfo(new Recreation.EntitiesLibrary.Setting.ThisSettingServiceEntify
                {
                    IsStart = true,
                    DeviceStatus = SelectedItemInfo.DeviceStatus,
                    DevId = SelectedItemInfo.Deviceid_SHA,
                    DeviceSN = SelectedItemInfo.DeviceSN,
                    FilePath = System.IO.Path.Combine(CommonContext.CommonPathItem.DBServicePath, CommonContext.Current.UserInfo.Account, SelectedItemInfo.DeviceSN),
                    Name = CommonContext.Current.UserInfo.Account,
                    SyncDoor = DPAPIHelper.RandomNumberKey()
                });
                // RestartApp runs before the dialog is closed; an exception anywhere in the block
                // is logged with its message only.
                CommonFunHelper.RestartApp(true);
                (objs[1] as Views.Navigat.UCListDevice).Close();
            }
            catch (Exception ex)
            {
                // Log the exception
                SystemLogHelper.WriteErrorInfo("toggle device exception:" + ex.Message);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Takes the same object array as ToggleDevice and closes the window at index 1.
        /// </summary>
        private void Close(object obj)
        {
            if (obj == null)
            {
                return;
            }
            object[] objs = obj as object[];
            (objs[1] as Views.Navigat.UCListDevice).Close();
        }
        private void SelectionChangedDevice()
        {
            if (SelectedItemInfo != null)
            {
                var defaultItem = MainContext.Current.HDCConnectInfos.Where(item => item.IsStart).First<HdcDeviceInfo>();
                // Example: if the saved device has serial A and the user selects B, save becomes
                // enabled; selecting A again disables it.
                IsSaveBtnIsEnabled = SelectedItemInfo.DeviceSN != defaultItem.DeviceSN;
                IsSaveBtnIsEnabledColor = IsSaveBtnIsEnabled ? "#FF0A59F7" : "#12000000";
            }
        }

        /// <summary>
        /// 确认提示框
        /// </summary>
        /// <returns></returns>
        private WpfMessageBox ConfirmTip()
        {

            string title = Application.Current.Resources["HomeStorage"].ToString();
            string msg = Application.Current.Resources["HdcToggleContent"].ToString();
            string header = Application.Current.Resources["HdcToggleTitle"].ToString();
            // ShowDialog blocks until the box closes, so the caller can read WpfMessageBoxResult
            // from the returned box.
            WpfMessageBox mBox = new WpfMessageBox(header, msg, title, WpfMessageBoxButtonType.OKCancel, null)
            {
                OKContent = Application.Current.Resources["Ok"].ToString(),
                OKContentForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0A59F7")),
                CancelContent = Application.Current.Resources["Cancel"].ToString(),
                CancelContentForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0A59F7"))
            };
            mBox.ShowDialog();
            return mBox;
        }

        /// <summary>
        /// Returns true for every context, and the two navigation callbacks below do nothing.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            return;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            return;
        }



    }
}
