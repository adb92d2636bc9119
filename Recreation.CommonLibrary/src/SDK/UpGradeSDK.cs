/*
 * Checks for an app update through the native updater and downloads it. GetUpGrade passes the
 * stored delegate to DllUpdateMemospace.GetUpgradeInfo, and GetUpdateMessag, when invoked with the
 * reply, stores it in UpdateInfo. GetUpGrade then un-hexes and parses UpdateInfo into NewAppInfo.
 * IsDownLoadApp later hands that NewAppInfo's DownUrl and VersionName to UpgradeDownLoad together
 * with the local "updata" folder. All of this state lives on the shared Instance, so a successful
 * check has to come before a download.
 */
using System;
using System.IO;
using Recreation.CommonLibrary.Infrastructure;

namespace Recreation.CommonLibrary.SDK
{
    public class UpGradeSDK
    {
        private static UpGradeSDK _instance;

        private string updatePath = string.Empty;

        /// <summary>
        /// Kept in a field so the delegate handed to native code stays referenced by this object
        /// instead of being a temporary that the garbage collector could reclaim.
        /// </summary>
        private GetUpgradeWithCallback getUpgradeWith;

        private UpdateAppInfo newAppInfo;

        public string UpdateInfo;

        public const int Fail = -1;

        public bool IsDownloading;

        public static UpGradeSDK Instance
        {
            get
            {
                // Created on first access and reused by every later access.
                var instance = _instance == null ? new UpGradeSDK() : _instance;
                _instance = instance;
                return instance;
            }
        }

        public UpdateAppInfo NewAppInfo
        {
            get
            {
                // Never returns null: an empty UpdateAppInfo is created on first read if none has
                // been set.
                if (this.newAppInfo == null)
                {
                    this.newAppInfo = new UpdateAppInfo();
                }

                return this.newAppInfo;
            }
            set
            {
                this.newAppInfo = value;
            }
        }

        public UpGradeSDK()
        {
            this.getUpgradeWith = this.GetUpdateMessag;
        }

        public bool GetUpGrade()
        {
            var result = false;        

            try
            {
                DllUpdateMemospace.GetUpgradeInfo(this.getUpgradeWith);

                // An empty UpdateInfo means the handler reported failure or stored no reply; the
                // method then returns false.
                if (!string.IsNullOrEmpty(this.UpdateInfo))
                {
                    // UpdateInfo holds hex text of UTF-8 JSON. A reply without an UpdateAppInfo
                    // object leaves NewAppInfo unchanged and returns false.
                    var returnResult = StringHelper.UnHex(this.UpdateInfo).FromJSON<ReturnUpdate>();

                    if (returnResult != null && returnResult.UpdateAppInfo != null)
                    {
                        this.NewAppInfo = returnResult.UpdateAppInfo;

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("get up grade error:" + ex);
            }

            return result;
        }

        public bool IsDownLoadApp()
        {
            bool isDownLoadResult = false;

            try
            {
                //获取要下载的地址，这个地址本地SDK的原生C++的
                var downloadPath = GetUpdatePath();

                var downloadResult = DllUpdateMemospace.UpgradeDownLoad(this.newAppInfo.DownUrl, downloadPath, this.newAppInfo.VersionName);

                // Native result codes map as follows: -1 gives false, 0 gives true, and any other
                // code, such as 1, falls through to the false default.
                if (downloadResult == Fail)
                {
                    return false;
                }

                if (downloadResult == 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("is download app error:" + ex.ToString());
            }

            return isDownLoadResult;
        }

        private string GetUpdatePath()
        {
            // The folder sits under the application's base directory and is created on first use.
            string updatePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "updata");

            if (!Directory.Exists(updatePath))
            {
                Directory.CreateDirectory(updatePath);
            }

            return updatePath + "\\";
        }

        private int GetUpdateMessag(Boolean success, string result)
        {
            try
            {
                // Returns 0 to the native caller on success. On failure it returns -1 and clears
                // UpdateInfo, so a failed check cannot reuse an older reply.
                if (success)
                {
                    this.UpdateInfo = result;
                    return 0;
                }
                else
                {
                    this.UpdateInfo = string.Empty;
                    return -1;
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("back get update messag error:" + ex);
            }

            return -1;
        }
    }
}
