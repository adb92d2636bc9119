/*
 * At start, when automatic update checks are on, asks the update service whether the device has
 * a newer version and records the answer in the settings (HasNewHDCVersion).
 */
using Recreation.CommonLibrary;
using Recreation.EntitiesLibrary.Setting;
using Recreation.Service;
using Recreation.ServiceClientLibrary;
using System;

namespace MemoSpace.Helpers
{
    public class HDCUpgradeHandler
    {
        /// <summary>
        /// 检查设备版本(在后台线程调用)
        /// </summary>
        public static void CheckHDCUpgrade()
        {
            try
            {
                SetDataEntify setData = MainContext.Current.SetData;
                if (setData == null || !setData.IsAutoDetectUpdate)
                {
                    return;
                }

                VersionDataEntify response = SetHDCService.Instance.GetHDCVersionAsync(setData.HDCVersion).Result;
                bool hasNewVersion = response != null && response.Code == 0;
                if (setData.HasNewHDCVersion != hasNewVersion)
                {
                    setData.HasNewHDCVersion = hasNewVersion;
                    new SettingService().UpdateSetDataAsync(setData).Wait();
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("check hdc upgrade exception:", ex);
            }
        }
    }
}
