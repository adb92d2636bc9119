/*
 * Uploads crash data at most once a day, and only for users who opted in. It zips the dump folder
 * together with the app and service logs and adds a JSON event record. It then hands the archive
 * to the log uploader and moves the uploaded dumps aside into a temporary folder. The public entry
 * point also starts, on a worker thread, a separate upload of one service error log as a feedback
 * report. The ini key crash_upload holds the date of the last attempt. The temporary folder holds
 * the moved dumps, the archives built for upload and short-lived nested archives.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using MemoSpace.Core;
using MemoSpace.Properties;
using Recreation.CommonLibrary;
using static Recreation.CommonLibrary.CommonContext;
using Recreation.CommonLibrary.EnumList;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CommonLibrary.SDK;
using MemoSpace.Model;
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace MemoSpace.Helpers
{
    public class AppCrashHandler
    {
        /// <summary>
        /// Checked case by case: with 11 or more files in the temporary folder, every file in it is
        /// deleted before the next upload; with 10 or fewer, all are kept.
        /// </summary>
        private const int MAX_TMP_FILE = 10; // 保留最大上传失败文件次数，超出则删除
        /// <summary>
        /// Compared against the size of the zipped dump folder, not individual dumps. An archive of
        /// 2048 bytes or less is discarded and nothing is uploaded.
        /// </summary>
        private const int MIN_DUMP_FILE = 2048; // dump文件大小最小数值，低于这个不会上传

        /// <summary>
        /// app异常dump文件路径
        /// </summary>
        private static string DumpPath
        {
            get
            {
                // Sits inside the log root, so the dumps are also swept into the nested app-log
                // archive that CollectLog builds.
                return Path.Combine(CommonPathItem.LogRootPath, "dump");
            }
        }

        /// <summary>
        /// app异常dump临时文件路径
        /// </summary>
        private static string DumpTmpPath
        {
            get
            {
                // Created on demand by the entry point and by HandleEventRecord.
                return Path.Combine(CommonPathItem.LocalUserPath, "dump_tmp");
            }
        }

        /// <summary>
        /// 检测并处理应用异常的dump文件
        /// </summary>
        /// <returns></returns>
        public static bool CheckAndHanleDumpFile()
        {
            // Unless the user takes part in the plan, nothing happens here, not even the
            // event-record upload.
            if (!MainContext.Current.SetData.IsParticipatePlan)
            {
                return false;
            }
            // Fire-and-forget: the event-record upload runs whether or not any dump exists.
            Task.Run(() =>
            {
                HandleEventRecord();
            });
            if (!Directory.Exists(DumpPath) || Directory.GetFiles(DumpPath).Count() <= 0)
            {
                return false;
            }
            var iniFile = Path.Combine(CommonPathItem.DBAppSettingPath, "memosystem.ini");
            var nowDate = DateTime.Now.ToString("yyyyMMdd");
            // The ini stores the yyyyMMdd date of the last upload attempt. If it matches today,
            // true is returned without uploading, so the dumps wait until the next day.
            var crashDate = WindowsAPIHelper.ReadIniString("app", "crash_upload", iniFile);
            if (string.Equals(nowDate, crashDate))
            {
                return true;
            }
            // Today's date is written before the upload starts, so an upload that fails still
            // counts as today's attempt.
            WindowsAPIHelper.WriteIniString("app", "crash_upload", nowDate, iniFile);
            if (!Directory.Exists(DumpTmpPath))
            {
                Directory.CreateDirectory(DumpTmpPath);
            }
            if (Directory.GetFiles(DumpTmpPath).Count() > MAX_TMP_FILE)
            {
                foreach (var item in Directory.GetFiles(DumpTmpPath))
                {
                    File.Delete(item);
                }
            }
            // Not awaited: true only means an upload was started, not that it succeeded.
            Task.Run(async () =>
            {
                await UploadFileAsync();
            });
            return true;
        }

        /// <summary>
        /// 异步上传dump文件
        /// </summary>
        /// <returns></returns>
        private static async Task UploadFileAsync()
        {
            try
            {
                SystemLogHelper.WriteErrorInfo("start upload app crash data.");

                // An empty path means the dump archive was too small and has already been deleted.
                var zipFile = BuildUploadData();
                if (string.IsNullOrEmpty(zipFile))
                {
                    return;
                }

                // Dumps are moved only after this call returns. If it, or anything before it,
                // throws, they stay in DumpPath and are retried on a later day.
                await LogUploader.Instance().StartUploadAsync(zipFile);

                foreach (var item in Directory.GetFiles(DumpPath))
                {
                    var newFile = Path.Combine(DumpTmpPath, Path.GetFileName(item));
                    // File.Move throws when the target exists, so an older copy with the same name
                    // is removed first.
                    if (File.Exists(newFile))
                    {
                        File.Delete(newFile);
                    }
                    File.Move(item, newFile);
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("app crash upload failed : " + ex.Message);
            }
        }

        /// <summary>
        /// 生成需要上传的zip文件
        /// </summary>
        /// <returns></returns>
        private static string BuildUploadData()
        {
            // The id, 32 hex digits without hyphens, links the archive name, the .log entry name
            // and the S1 field.
            var crashId = Guid.NewGuid().ToString("N");
            // Milliseconds elapsed since 1970-01-01 taken as local time. It is used as the
            // trailing timestamp in both the archive and entry names.
            var utcTime = DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
            var zipFile = $"{DumpTmpPath}\\MemoSpaceAPP_{App.VersionNumber}_{crashId}_{Convert.ToString((long)utcTime.TotalMilliseconds)}.zip";
            // CollectLog returns false only when the dump archive is too small, and in that case
            // it has already deleted the archive.
            if (!CollectLog(zipFile))
            {
                return string.Empty;
            }
            // The uploaded .log entry holds two lines of JSON: this header with OS, user and app
            // version, then the crash event built below.
            var uploadJObject = new JObject();
            uploadJObject["S1"] = crashId;
            uploadJObject["ostype"] = "windows";
            uploadJObject["osversion"] = SystemHelper.GetOSVersion();
            uploadJObject["userId"] = CommonContext.Current.UserInfo.Account;
            uploadJObject["nickname"] = "unknown";
            uploadJObject["appversion"] = App.VersionNumber;
            var crashJObject = new JObject();
            crashJObject["happentime"] = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            crashJObject["eventid"] = "980000007";
            var paramJObject = new JObject();
            paramJObject["eventtype"] = 0; //应用异常类型 0：应用启动异常退出（客户端通过dump文件发现应用启动异常退出）； 1：应用运行异常退出（目前未启用，为后续扩展使用）
            crashJObject["param"] = paramJObject;
            var str = new StringBuilder();
            str.AppendLine(StringHelper.ToJSON(uploadJObject));
            str.AppendLine(StringHelper.ToJSON(crashJObject));
            var uploadFileName = $"memospace_windows_evt_{App.VersionNumber}_{crashId}_{Convert.ToString((long)utcTime.TotalMilliseconds)}.log";
            // Written into the same archive that already holds the dumps and the nested log
            // archives.
            ZIPHelper.CompressEntry(zipFile, uploadFileName, System.Text.Encoding.UTF8.GetBytes(str.ToString()));
            return zipFile;
        }

        /// <summary>
        /// 收集相关日志
        /// </summary>
        /// <param name="zipFile"></param>
        /// <returns></returns>
        private static bool CollectLog(string zipFile)
        {
            if (string.IsNullOrEmpty(zipFile))
            {
                return false;
            }
            // The dumps go in first, so the size check below measures only them.
            ZIPHelper.CompressDirectory(DumpPath, zipFile);
            // Example: a 2048-byte archive is deleted and rejected, while a 2049-byte one goes on
            // to collect logs.
            if (new FileInfo(zipFile).Length <= MIN_DUMP_FILE)
            {
                SystemLogHelper.WriteLogInfo("invalid dump file, do not upload.");
                File.Delete(zipFile);
                return false;
            }

            // 收集崩溃日志
            var appLogFile = DumpTmpPath + "\\MemoSpaceLog.zip";
            // A leftover from an interrupted run is removed, so only this run's logs are nested.
            if (File.Exists(appLogFile))
            {
                File.Delete(appLogFile);
            }
            ZIPHelper.CompressDirectory(CommonPathItem.LogRootPath, appLogFile);
            // The whole app-log archive becomes one entry of the upload archive; the temporary
            // copy is then deleted.
            ZIPHelper.CompressEntry(zipFile, "MemoSpaceLog.zip", File.ReadAllBytes(appLogFile));
            File.Delete(appLogFile);

            // 收集server日志
            var workLogFile = DumpTmpPath + "\\WorkPathLog.zip";
            if (File.Exists(workLogFile))
            {
                File.Delete(workLogFile);
            }
            // Service logs come from the program data workpath, separate from the app's own log
            // root.
            ZIPHelper.CompressDirectory(Path.Combine(CommonPathItem.ProgramDataPath, "workpath", "logs"), workLogFile);
            ZIPHelper.CompressEntry(zipFile, "WorkPathLog.zip", File.ReadAllBytes(workLogFile));
            File.Delete(workLogFile);

            return true;
        }

        /// <summary>
        /// 处理事件记录
        /// </summary>
        private static async void HandleEventRecord()
        {
            try
            {
                // Only this one service error log triggers a feedback upload; without it the
                // method returns at once.
                var evtFile = Path.Combine(CommonPathItem.ProgramDataPath, "ListenServiceLog", "read_usn_journal_err.log");
                if (!File.Exists(evtFile))
                {
                    return;
                }
                var nowTime = DateTime.Now;
                var zipFile = string.Format("{0}\\Feedback-pc_windows_{1}_Question_{2}_MemoSpace_{3}.zip"
                    , DumpTmpPath
                    , App.VersionNumber
                    , nowTime.ToString("yyyyMMddHHmmss")
                    , App.VersionNumber);
                // Feedback description sent next to the raw log; IsShareLog is false.
                var questionModel = new QuestionModel
                {
                    Content = "read_usn_journal_err",
                    IsShareLog = false,
                    Frequency = 0,
                    Contact = "12300000000",
                    OccurTime = nowTime.ToString("yyyy-MM-dd HH:mm")
                };
                // CreateDirectory does nothing when the folder exists. File.Create makes or
                // truncates the archive, so entries go into an empty file.
                Directory.CreateDirectory(DumpTmpPath);
                File.Create(zipFile).Dispose();
                ZIPHelper.CompressEntry(zipFile: zipFile
                    , entryName: string.Format("pc_windows_FeedbackUILOG.log")
                    , entryBuffer: Encoding.UTF8.GetBytes(await LogHelper.BuildFeedbackLogAsync(questionModel)));
                ZIPHelper.CompressEntry(zipFile, "read_usn_journal_err.log", File.ReadAllBytes(evtFile));
                // The error log is deleted only after the upload returns; an exception leaves it
                // in place for the next start.
                await LogUploader.Instance().StartUploadAsync(zipFile);
                File.Delete(evtFile);
            }
            catch (Exception)
            {
                // Errors are logged and swallowed, so none escape this async void method.
                SystemLogHelper.WriteErrorInfo("event record upload failed.");
            }
        }
    }
}
