/*
 * Chooses a default download location. It lists local fixed and removable drives through WMI,
 * reads each one's free space, and keeps the drive with the most. GetRemovableDeviceID yields IDs
 * such as "C:". CreateDefaultDownPath strips the colon before GetHardDiskFreeSpace adds ":\" back
 * to match DriveInfo.Name.
 */
using Newtonsoft.Json;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;

namespace MemoSpace.Helpers
{
    public class SystemDiskHelper
    {

        /// <summary>
        /// 获取磁盘剩余可用空间
        /// </summary>
        /// <param name="hardDiskName">磁盘盘符</param>
        /// <returns></returns>
        public static long GetHardDiskFreeSpace(string hardDiskName)
        {
            long resultFreeSpace = 0;

            // "D" becomes "D:\", the form DriveInfo.Name uses. The match is case-sensitive, so "d"
            // finds nothing. Missing or not-ready drives and any exception give 0.
            hardDiskName = hardDiskName + ":\\";

            try
            {
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    if (drive.IsReady && drive.Name == hardDiskName)
                    {
                        resultFreeSpace = drive.TotalFreeSpace;
                    }
                }
            }
            catch (Exception)
            {
            }

            return resultFreeSpace;
        }

        /// <summary>
        /// 获取设备类型信息
        /// </summary>
        /// <returns></returns>
        public static List<string> GetRemovableDeviceID()
        {
            List<string> deviceIDStr = new List<string>();
            ManagementObjectSearcher mosDisks = new ManagementObjectSearcher("SELECT  *  From  Win32_LogicalDisk ");
            foreach (ManagementObject moDisk in mosDisks.Get())
            {
                // WMI's numeric DriveType is compared with System.IO.DriveType values. Removable
                // and fixed drives are kept, while network, optical and RAM disks are skipped.
                switch (Int32.Parse(moDisk["DriveType"].ToString()))
                {
                    case (int)DriveType.Removable:
                        {
                            deviceIDStr.Add(moDisk["DeviceID"].ToString());
                            break;
                        }
                    case (int)DriveType.Fixed:
                        {
                            deviceIDStr.Add(moDisk["DeviceID"].ToString());
                            break;
                        }
                }
            }
            return deviceIDStr;
        }
        /// <summary>
        /// 创建默认下载路径
        /// </summary>
        /// <returns></returns>
        public static string CreateDefaultDownPath()
        {
            //获取设备ID
            List<string> listDevice = GetRemovableDeviceID();
            //最终目录地址
            string resultPath = string.Empty;
            //剩余空间
            long resultFreeSpace = 0;
            //需要创建的默认下载文件夹名称
            string defaultFolderName = @"\HomeStorage\Downloads";
            foreach (string item in listDevice)
            {
                long deviceFreeSapce = GetHardDiskFreeSpace(item.Replace(":", ""));
                // Strictly greater, so on a tie the earlier drive stays. For example, C: with 50
                // GB and D: with 200 GB give "D:\HomeStorage\Downloads". If no drive reports free
                // space, resultPath stays empty and only "\HomeStorage\Downloads" is returned.
                if (deviceFreeSapce > resultFreeSpace)
                {
                    resultFreeSpace = deviceFreeSapce;
                    resultPath = item;
                }
            }
            return resultPath + defaultFolderName;
        }

    }
}
