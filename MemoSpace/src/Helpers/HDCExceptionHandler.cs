/*
 * Reacts to status pushes from the connected device: disk changes, repair mode, and format and
 * factory-restore events, plus power and availability checks when connecting. A push is acted on
 * only when its device ID matches the ID in CommonContext.Current.HDCConnectInfo. That same info
 * decides whether admin or common wording is shown. Fatal states open a modal box on the UI
 * dispatcher with its close button hidden and an Exit button that stops the app. Format and
 * restore events only set a flag on CommonFunHelper and close sync.
 */
using Newtonsoft.Json.Linq;
using Recreation.CommonLibrary;
using static Recreation.CommonLibrary.CommonContext;
using Recreation.CommonLibrary.EnumList;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CommonLibrary.SDK;
using Recreation.CustomControlLibrary.Control;
using System;
using System.IO.MemoryMappedFiles;
using System.Windows;
using System.Windows.Media;

namespace MemoSpace.Helpers
{
    public class HDCExceptionHandler
    {
        /// <summary>
        /// Mode value treated as repair. CheckRepairMode shows its exit dialog only when the mode
        /// equals this value.
        /// </summary>
        private const int RepairingMode = 1;
        /// <summary>
        /// Compared as a string with the JSON code. Value&lt;string&gt;() turns a numeric 0 into
        /// "0", so both 0 and "0" match.
        /// </summary>
        private const string CodeSuccess = "0";

        /// <summary>
        /// 判断hdc设备ID是否为当前操作设备
        /// </summary>
        public static bool IsCurrentDevice(string devId)
        {
            // string.Equals here is ordinal and case-sensitive. A missing connection or a null ID
            // is never the current device.
            return CommonContext.Current.HDCConnectInfo != null && devId != null && devId.Equals(CommonContext.Current.HDCConnectInfo.HDCDevId);
        }

        /// <summary>
        /// 是否为管理员账号
        /// </summary>
        /// <returns></returns>
        public static bool IsAdmin()
        {
            // Without connection info this is false, so the common wording is used.
            return CommonContext.Current.HDCConnectInfo != null
                && CommonContext.Current.HDCConnectInfo.Role == RoleType.Admin;
        }

        /// <summary>
        /// 停止同步
        /// </summary>
        public static void StopSync()
        {
            // Sends command 6 with argument "-1" over the sync pipe as the UI role, then shows a
            // tray balloon for 3000 ms.
            IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", (uint)PipeRole.UI, 6u, "-1");
            TrayHelper.Current.ShowBalloon(Application.Current.FindResource("Tray_SyncHasBeenPaused").ToString()
                , Application.Current.FindResource("Tray_SyncIsPausedForTheCurrentFile").ToString()
                , 3000);
        }

        /// <summary>
        /// 盘状态变更处理
        /// </summary>
        /// <param name="devId">设备ID</param>
        /// <param name="serviceData">推送信息</param>
        public static void CheckDiskChange(string devId, string serviceData)
        {
            if (null == devId || null == serviceData)
            {
                return;
            }

            if (!IsCurrentDevice(devId))
            {
                return;
            }

            // If parsing throws, the error is logged and this default model is checked instead.
            var pushJson = new DiskStatusModel();
            try
            {
                pushJson = serviceData.ToObject<DiskStatusModel>();
            }
            catch (Exception)
            {
                SystemLogHelper.WriteErrorInfo("disk change data parse failed.");
            }

            if (null == pushJson)
            {
                return;
            }
            // A non-zero error code drops the push without any dialog.
            if (pushJson.ErrorCode != 0)
            {
                return;
            }
            if (null == pushJson.DiskChangeInfo)
            {
                return;
            }
            var revMonitorType = 0;
            // Takes the first event whose type differs from NoChange. Example: types NoChange, 3,
            // 5 give 3 and the dialog; all NoChange leaves 0 and only a log line.
            foreach (var item in pushJson.DiskChangeInfo)
            {
                if (item.EventType != Convert.ToInt32(DiskEventType.ModeDiskEventTypeNoChange))
                {
                    revMonitorType = item.EventType;
                    break;
                }
            }
            // Only a positive type shows the dialog; zero or a negative type is just logged.
            if (revMonitorType > 0)
            {
                ShowDiskErrorDialog();
            }
            else
            {
                SystemLogHelper.WriteLogInfo("disk change event type => " + revMonitorType);
            }
        }

        /// <summary>
        /// 检测修复模式
        /// </summary>
        /// <param name="mode">修复模式</param>
        /// <returns>返回是否为修复模式</returns>
        /// <param name="onlyProcess">是否只关闭主进程（否则关闭所有memospace进程）</param>
        public static bool CheckRepairMode(int mode, bool onlyProcess)
        {
            // Sync is stopped and the box is shown synchronously through Dispatcher.Invoke. True
            // is returned once the box closes, telling callers to stop their checks.
            if (RepairingMode == mode)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    StopSync();
                    var title = Application.Current.Resources["LoadingTip"]?.ToString();
                    var msgKey = IsAdmin() ? "RepairModeAdmin" : "RepairModeCommon";
                    var content = Application.Current.Resources[msgKey]?.ToString();
                    WpfMessageBox messageBox = new WpfMessageBox(content
                        , title
                        , WpfMessageBoxButtonType.OK
                        , null)
                    {
                        IsShowClose = Visibility.Hidden,
                        OKContent = Application.Current.Resources["Exit"].ToString(),
                        OKContentForeground = new SolidColorBrush(Colors.Red),
                    };
                    messageBox.ShowDialog();
                    // onlyProcess goes to StopApp: CheckDeviceAvailable passes true and the push
                    // handler below passes false.
                    if (messageBox.WpfMessageBoxResult == WpfMessageBoxResult.OK)
                    {
                        //退出程序
                        CommonFunHelper.StopApp(onlyProcess);
                    }
                });
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检测修复模式
        /// </summary>
        /// <param name="devId">设备ID</param>
        /// <param name="serviceData">设备信息</param>
        public static void CheckRepairMode(string devId, string serviceData)
        {
            if (!IsCurrentDevice(devId))
            {
                return;
            }
            try
            {
                // Expects data.mode. A missing key gives null from the indexer and is skipped; bad
                // JSON or data that is not an object throws and is logged.
                var deviceRepairInfo = JObject.Parse(serviceData);
                if (null != deviceRepairInfo
                    && null != deviceRepairInfo["data"]
                    && null != deviceRepairInfo["data"]["mode"])
                {
                    CheckRepairMode(deviceRepairInfo["data"]["mode"].ToObject<int>(), false);
                }
            }
            catch (Exception)
            {
                SystemLogHelper.WriteErrorInfo("repair mode data parse failed.");
            }
        }

        /// <summary>
        /// 检测设备是否可用
        /// </summary>
        /// <param name="hdcInfo">设备信息</param>
        /// <returns></returns>
        public static bool CheckDeviceAvailable(PushHdcConnectInfo hdcInfo)
        {
            // Power is checked first. A null hdcInfo passes that check, so the null case below
            // handles it.
            if (!CheckDevicePower(hdcInfo))
            {
                return false;
            }

            // With no connection info, the main window is brought forward before the exit dialog
            // is shown.
            if (null == hdcInfo || null == hdcInfo.Encrypted)
            {
                CommonFunHelper.Current.ShowWindows();
                var errorTitle = Application.Current.Resources["Exception_DeviceIsError"]?.ToString();
                var errorContent = Application.Current.TryFindResource("HdcNotConnect")?.ToString();
                ShowDialogWithExit(errorTitle, errorContent);
                return false;
            }
            // Repair mode has already shown its own exit dialog, so this just reports the device
            // as unavailable.
            if (CheckRepairMode(hdcInfo.Encrypted.RepairMode, true))
            {
                return false;
            }
            if (hdcInfo.Encrypted.SysCode == (int)SysErrorCode.MemoDiskDataError)
            {
                ShowDiskErrorDialog();
                return false;
            }
            // True only when power, connection info, repair mode and disk data all pass.
            return true;
        }

        /// <summary>
        /// 检测设备电量
        /// </summary>
        /// <param name="hdcInfo"></param>
        /// <returns></returns>
        public static bool CheckDevicePower(PushHdcConnectInfo hdcInfo)
        {
            // Null info counts as powered; only the power-off code blocks.
            if (null != hdcInfo && hdcInfo.Code == (int)SysErrorCode.PowerOffCode)
            {
                var errorTitle = Application.Current.Resources["Exception_DeviceLinkFailed"]?.ToString();
                var errorContent = Application.Current.TryFindResource("HdcShutdown")?.ToString();
                ShowDialogWithExit(errorTitle, errorContent);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 展示带退出的消息框
        /// </summary>
        /// <param name="title">标题内容</param>
        /// <param name="content">副标题内容</param>
        public static void ShowDialogWithExit(string title, string content)
        {
            // Blocks the caller until the box is dismissed. title is the main text, content
            // becomes the tip, and the LoadingTip resource is the caption.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var caption = Application.Current.Resources["LoadingTip"]?.ToString();
                //展示消息框
                WpfMessageBox messageBox = new WpfMessageBox(title
                    , caption
                    , WpfMessageBoxButtonType.OK
                    , null)
                {
                    IsShowClose = Visibility.Hidden,
                    ContentType = WpfMessageBoxContentType.Text,
                    IconType = WpfMessageBoxIconType.ErrReminding,
                    MessageTip = content,
                    OKContent = Application.Current.Resources["Exit"].ToString(),
                    OKContentForeground = new SolidColorBrush(Colors.Red),
                };
                messageBox.ShowDialog();
                if (messageBox.WpfMessageBoxResult == WpfMessageBoxResult.OK)
                {
                    //退出程序
                    CommonFunHelper.StopApp(true);
                }
            });
        }

        /// <summary>
        /// 格式化事件处理
        /// </summary>
        /// <param name="devId">设备ID</param>
        /// <param name="serviceData">信息</param>
        public static void CheckFormat(string devId, string serviceData)
        {
            try
            {
                if (devId == null || string.IsNullOrEmpty(serviceData) || !IsCurrentDevice(devId))
                {
                    SystemLogHelper.WriteLogInfo("check format hdc data is null");
                    return;
                }

                // Reads the top-level errorcode. A missing token gives null, which fails the match
                // and is logged as an error.
                var jsonJtoken = JToken.Parse(serviceData).SelectToken("errorcode");
                if (CodeSuccess.Equals(jsonJtoken?.Value<string>()))
                {
                    SystemLogHelper.WriteLogInfo("check format hdc wait");
                    // No dialog here: the flag is set and then sync is closed.
                    CommonFunHelper.Current.IsDiskFormatEvent = true;
                    CommonFunHelper.CloseSync();
                }
                else
                {
                    SystemLogHelper.WriteErrorInfo("format data error code:"
                        + jsonJtoken?.Value<string>()
                        + ",devId:"
                        + devId, devId);
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("format data error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 恢复出厂设置事件处理
        /// </summary>
        /// <param name="devId">设备ID</param>
        /// <param name="serviceData">信息</param>
        public static void CheckRestore(string devId, string serviceData)
        {
            try
            {
                if (devId == null || string.IsNullOrEmpty(serviceData) || !IsCurrentDevice(devId))
                {
                    SystemLogHelper.WriteLogInfo("check restore hdc data is null");
                    return;
                }

                // Same flow as CheckFormat, except the success field is named code instead of
                // errorcode.
                var jsonJtoken = JToken.Parse(serviceData).SelectToken("code");
                if (CodeSuccess.Equals(jsonJtoken?.Value<string>()))
                {
                    SystemLogHelper.WriteLogInfo("check restore hdc wait");
                    CommonFunHelper.Current.IsDiskRestoreEvent = true;
                    CommonFunHelper.CloseSync();
                }
                else
                {
                    SystemLogHelper.WriteErrorInfo("restore data error code:"
                        + jsonJtoken?.Value<string>()
                        + ",devId:"
                        + devId, devId);
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("restore data error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 展示盘重刷事件提示弹框
        /// </summary>
        private static void ShowDiskErrorDialog()
        {
            // The texts are read on the calling thread; only the box itself runs on the
            // dispatcher, with admin or common wording.
            var title = Application.Current.Resources["LoadingTip"]?.ToString();
            var subTitle = Application.Current.Resources["DiskChange"]?.ToString();
            var msgKey = IsAdmin() ? "DiskChangeExceptionAdmin" : "DiskChangeExceptionCommon";
            var content = Application.Current.Resources[msgKey]?.ToString();
            Application.Current.Dispatcher.Invoke(() =>
            {
                //展示消息框
                WpfMessageBox messageBox = new WpfMessageBox(subTitle
                    , title
                    , WpfMessageBoxButtonType.OK
                    , null)
                {
                    IsShowClose = Visibility.Hidden,
                    ContentType = WpfMessageBoxContentType.Text,
                    IconType = WpfMessageBoxIconType.ErrReminding,
                    MessageTip = content,
                    OKContent = Application.Current.Resources["Exit"].ToString(),
                    OKContentForeground = new SolidColorBrush(Colors.Red),
                };
                messageBox.ShowDialog();
                if (messageBox.WpfMessageBoxResult == WpfMessageBoxResult.OK)
                {
                    //退出程序
                    CommonFunHelper.StopApp(true);
                }
            });
        }
    }
}
