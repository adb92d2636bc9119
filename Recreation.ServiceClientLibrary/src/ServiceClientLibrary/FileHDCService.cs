/*
 * Wraps the file service's HTTP endpoints as async methods reached through one shared instance:
 * listing, search, folder and file operations, the recycle bin, copy and move tasks, the backup
 * path and device registration. Each method builds a relative path such as "filesvc/mkdir", may
 * append a space category query, serialises a JSON body with Newtonsoft and hands the call to
 * HttpHelper, which returns the deserialised response. The request methods catch exceptions, log
 * them through SystemLogHelper and return null, an empty string or -1 instead. Restoring from the
 * recycle bin takes two steps: RestoreRecycleBinFiles returns a progress id, and GetRecoverProgess
 * then takes that id to query progress.
 */
namespace Recreation.ServiceClientLibrary
{
    using Newtonsoft.Json;
    using Recreation.CommonLibrary;
    using Recreation.CommonLibrary.Infrastructure;
    using Recreation.EntitiesLibrary.Files;
    using Recreation.IService.Models;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading.Tasks;
    using EnumFile = Recreation.CommonLibrary.EnumFile;

    public class FileHDCService
    {
        private static volatile FileHDCService _instance;

        /// <summary>
        /// Query appended for public-space operations, in most methods only when the space is
        /// PrimaryPublic.
        /// </summary>
        private const string publicSpace = "category=public";

        private static readonly object fileSyncRoot = new object();

        /// <summary>
        /// Local failure value returned by the int-result methods when there is no response or an
        /// exception occurs; server codes are otherwise passed through as they are.
        /// </summary>
        private static readonly int nullNum = -1;

        public static FileHDCService Instance
        {
            // Created on the first read and reused afterwards; every field is static, so the
            // shared object carries no per-call state.
            get
            {
                if (FileHDCService._instance == null)
                    FileHDCService._instance = new FileHDCService();
                return FileHDCService._instance;
            }
        }

        /// <summary>
        /// 获取url中的query参数
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        public string GetQueryURL<T>(T requestEntity)
        {
            // Starts with "?" so the result can be appended straight after an endpoint path such
            // as "filesvc/files".
            StringBuilder queryUrl = new StringBuilder("?");
            System.Reflection.PropertyInfo[] properties = requestEntity.GetType().GetProperties();
            // A type with no public properties gives an empty string; if it has properties but all
            // of them are null, the trimmed result is just "?".
            if (properties.Length == 0)
            {
                return string.Empty;
            }

            foreach (System.Reflection.PropertyInfo property in properties)
            {
                // Unreadable properties and null values are skipped, so only fields that are set
                // reach the query; values are written as ToString() returns them.
                if (property.CanRead && property.GetValue(requestEntity) != null)
                {
                    // Names are lowercased except SortType, which becomes "sortType"; Category
                    // values are fully lowercased and SortType values get only their first letter
                    // lowered, so ModifyTime is sent as "modifyTime". Example: Category=Public,
                    // Limit=20, SortType=Name gives "?category=public&limit=20&sortType=name", in
                    // the order reflection lists the properties.
                    if (property.Name.ToLower().Equals("category"))
                        queryUrl.Append(property.Name.ToLower() + "=" + property.GetValue(requestEntity).ToString().ToLower() + "&");
                    else if (property.Name.ToLower().Equals("sorttype"))
                        queryUrl.Append(property.Name.Substring(0, 1).ToLower() + property.Name.Substring(1) + "=" + property.GetValue(requestEntity).ToString().Substring(0, 1).ToLower() + property.GetValue(requestEntity).ToString().Substring(1) + "&");
                    else
                        queryUrl.Append(property.Name.ToLower() + "=" + property.GetValue(requestEntity).ToString() + "&");
                }
            }

            // Removes the "&" left after the last pair.
            return queryUrl.ToString().TrimEnd('&');
        }

        /// <summary>
        /// 初始化最近文件信息
        /// </summary>
        /// <param name="limit"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public async Task<FileBrowResponseEntity<RecentDataEntity>> InitRecentFilesInfoAsync(long limit, long offset)
        {
            try
            {
                // Paging values go straight into the query, e.g. limit 50 and offset 100 give
                // "filesvc/recent?limit=50&offset=100".
                string queryUrl = string.Format("?limit={0}&offset={1}", limit, offset);
                // Uses the recycle GET helper rather than HttpGetRequestAsync, as
                // GetRecoverProgess also does.
                return await HttpHelper.HttpGetRecycleRequestAsync<FileBrowResponseEntity<RecentDataEntity>>(string.Format("{0}{1}", "filesvc/recent", queryUrl), EnumFile.RequestDataType.JSON);
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported to the caller as null.
                SystemLogHelper.WriteErrorInfo("--> init recycle files info async exception: " + ex.Message + " ;");
                return null;
            }
        }

        /// <summary>
        /// 初始化文件信息
        /// </summary>
        /// <returns></returns>
        public async Task<FileBrowResponseEntity<FileDataEntity>> InitFilesInfoAsync(string filePath, FileBrowRequestEntity files)
        {
            try
            {
                string queryUrl = string.Empty;
                // Without a request entity the listing is fetched with no query string at all.
                if (null != files)
                {
                    queryUrl = GetQueryURL(files);
                }

                Dictionary<string, object> headers = new Dictionary<string, object>();
                // The folder to list travels URL-encoded in the Dest-File header, not in the
                // query.
                headers.Add("Dest-File", HttpHelper.UrlEncode(filePath));
                return await HttpHelper.HttpGetRequestAsync<FileBrowResponseEntity<FileDataEntity>>(string.Format("{0}{1}", "filesvc/files", queryUrl), headers, EnumFile.RequestDataType.JSON);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("--> result exception >> 1: " + ex.Message + " ;");
                return null;
            }
        }

        /// <summary>
        /// 初始化文件信息
        /// </summary>
        /// <returns></returns>
        public async Task<FileBrowResponseEntity<FileDataEntity>> InitFilesInfoAsync(string filePath)
        {
            try
            {
                Dictionary<string, object> headers = new Dictionary<string, object>();
                headers.Add("Dest-File", HttpHelper.UrlEncode(filePath));
                // Sends the same request as the other overload, with no filters or paging.
                return await HttpHelper.HttpGetRequestAsync<FileBrowResponseEntity<FileDataEntity>>(string.Format("{0}{1}", "filesvc/files", string.Empty), headers, EnumFile.RequestDataType.JSON);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("--> result exception >> 2: " + ex.Message + " ;");
                return null;
            }
        }

        /// <summary>
        /// 搜索文件信息
        /// </summary>
        /// <param name="searchRequestEntity"></param>
        /// <returns></returns>
        public async Task<FileBrowResponseEntity<FileDataEntity>> SearchFilesInfoAsync(FileSearchRequestEntity searchRequestEntity)
        {
            try
            {
                // Search criteria go in the POST body as the serialised entity, not in the query.
                return await HttpHelper.HttpPostRequestAsync<FileBrowResponseEntity<FileDataEntity>>("filesvc/search", JsonConvert.SerializeObject(searchRequestEntity), EnumFile.RequestDataType.JSON);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("--> result exception >> 3: " + ex.Message + " ;");
                return null;
            }
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public async Task<int> CreateFolder(string path, EnumFile.DiskSpaceType diskSpace = EnumFile.DiskSpaceType.Personal)
        {
            try
            {
                string uri = "filesvc/mkdir";

                // Only PrimaryPublic adds the category, so the request goes to
                // "filesvc/mkdir?category=public" for that space and to "filesvc/mkdir" for every
                // other one.
                if (diskSpace == EnumFile.DiskSpaceType.PrimaryPublic)
                {
                    uri = string.Format("{0}?{1}", uri, publicSpace);
                }

                // The body is just {"Path": path}.
                FileOperationResponseEntity<object> result = await HttpHelper.HttpPostRequestAsync<FileOperationResponseEntity<object>>(uri, JsonConvert.SerializeObject(new { Path = path }), EnumFile.RequestDataType.JSON);

                // -1 stands for no response; otherwise the server's own code is returned unchanged
                // for the caller to interpret.
                if (null == result)
                {
                    return nullNum;
                }
                else
                {
                    return result.Code;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged in full and reported with the same -1.
                SystemLogHelper.WriteErrorInfo(ex.ToString());
                return nullNum;
            }
        }

        /// <summary>
        /// 重命名文件或文件夹
        /// </summary>
        /// <param name="oldPath"></param>
        /// <param name="newPath"></param>
        /// <returns></returns>
        public async Task<int> RenameFileOrFolder(string oldPath, string newPath, EnumFile.DiskSpaceType diskSpace = EnumFile.DiskSpaceType.Personal)
        {
            try
            {
                string uri = "filesvc/rename";

                if (diskSpace == EnumFile.DiskSpaceType.PrimaryPublic)
                {
                    uri = string.Format("{0}?{1}", uri, publicSpace);
                }

                // The body pairs the source Path with the target DstPath.
                FileOperationResponseEntity<object> result = await HttpHelper.HttpPostRequestAsync<FileOperationResponseEntity<object>>(uri, JsonConvert.SerializeObject(new { Path = oldPath, DstPath = newPath }), EnumFile.RequestDataType.JSON);

                if (null == result)
                {
                    return nullNum;
                }
                else
                {
                    return result.Code;
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo(ex.ToString());
                return nullNum;
            }
        }

        /// <summary>
        /// 删除文件或文件夹
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        public async Task<int> RemoveFiles(string[] files, EnumFile.DiskSpaceType diskSpace = EnumFile.DiskSpaceType.Personal)
        {
            try
            {
                string uri = "filesvc/remove";

                if (diskSpace == EnumFile.DiskSpaceType.PrimaryPublic)
                {
                    uri = string.Format("{0}?{1}", uri, publicSpace);
                }

                // All paths go in one request as a Paths array, so a single returned code answers
                // the whole request.
                FileOperationResponseEntity<object> result = await HttpHelper.HttpPostRequestAsync<FileOperationResponseEntity<object>>(uri, JsonConvert.SerializeObject(new { Paths = files }), EnumFile.RequestDataType.JSON);

                if (null == result)
                {
                    return nullNum;
                }

                // The server code is logged before it is returned.
                SystemLogHelper.WriteLogInfo(result.Code.ToString());
                return result.Code;
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo(ex.ToString());
                return nullNum;
            }
        }

        /// <summary>
        /// 获取文件详情
        /// </summary>
        /// <param name="entryId"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public async Task<FileDetail> GetFileDetail(string entryId, string path, EnumFile.DiskSpaceType diskSpace = EnumFile.DiskSpaceType.Personal)
        {
            try
            {
                string uri = "filesvc/detail";
                if (EnumFile.DiskSpaceType.PrimaryPublic == diskSpace)
                {
                    uri = string.Format("{0}?{1}", uri, publicSpace);
                }

                // Posts both EntryID and Path; the response is deserialised straight to
                // FileDetail, so no status code is checked here.
                return await HttpHelper.HttpPostRequestAsync<FileDetail>(uri, JsonConvert.SerializeObject(new { EntryID = entryId, Path = path }), EnumFile.RequestDataType.JSON);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 获取文件自动备份的路径
        /// </summary>
        /// <returns></returns>
        public async Task<FileBackupEntity> FileAutoBackup()
        {
            try
            {
                // Unlike the other calls, the path is first resolved through HttpHelper.GetApiUrl,
                // and that result is what the GET helper receives.
                return await HttpHelper.HttpGetRequestAsync<FileBackupEntity>(HttpHelper.GetApiUrl("filesvc/backupDir", EnumFile.RequestDataType.JSON), EnumFile.RequestDataType.JSON);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 文件容错设置
        /// </summary>
        /// <param name="diskSpace"></param>
        /// <param name="fileAttrType"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public async Task<int> SetDiskProtection(EnumFile.DiskSpaceType diskSpace, EnumFile.FileAttrType fileAttrType, string[] path)
        {
            try
            {
                string uri = "filesvc/redundancy";
                if (diskSpace == EnumFile.DiskSpaceType.PrimaryPublic)
                {
                    uri = string.Format("{0}?{1}", uri, publicSpace);
                }
                // AttrType is sent as the enum's integer value, and the one attribute applies to
                // every path in the array.
                FileOperationResponseEntity<object> result = await HttpHelper.HttpPostRequestAsync<FileOperationResponseEntity<object>>(uri, JsonConvert.SerializeObject(new { Paths = path, AttrType = (int)fileAttrType }), EnumFile.RequestDataType.JSON);

                if (null == result)
                {
                    return nullNum;
                }
                else
                {
                    return result.Code;
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo(ex.ToString());
                return nullNum;
            }
        }

        /// <summary>
        /// 文件复制或移动
        /// </summary>
        /// <param name="taskDatas"></param>
        /// <param name="operationType"></param>
        /// <returns></returns>
        public async Task<FileOperationResponseEntity<FileTaskUploadEntity>> TaskFileOperation(IEnumerable<FileCopyTaskRequestEntity> taskDatas, EnumFile.TaskOperationType operationType, EnumFile.DiskSpaceType diskSpace = EnumFile.DiskSpaceType.Personal)
        {
            try
            {
                // Every space sends its category here, built from the enum name lowercased, e.g.
                // Personal gives "?category=personal", unlike the methods that only add
                // category=public.
                string category = "?category=" + diskSpace.ToString().ToLower();
                // Copy and Move map to trans/copy and trans/move with the same Datas body; any
                // other operation type returns null without sending a request.
                if (operationType == EnumFile.TaskOperationType.Copy)
                {
                    return await HttpHelper.HttpPostRequestAsync<FileOperationResponseEntity<FileTaskUploadEntity>>(string.Format("{0}{1}", "trans/copy", category), JsonConvert.SerializeObject(new { Datas = taskDatas }), EnumFile.RequestDataType.JSON);
                }
                else if (operationType == EnumFile.TaskOperationType.Move)
                {
                    return await HttpHelper.HttpPostRequestAsync<FileOperationResponseEntity<FileTaskUploadEntity>>(string.Format("{0}{1}", "trans/move", category), JsonConvert.SerializeObject(new { Datas = taskDatas }), EnumFile.RequestDataType.JSON);
                }

                return null;
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 获取文件任务进度
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="operation"></param>
        /// <returns></returns>
        public async Task<FileOperationResponseEntity<TaskStatusEntity>> GetTaskStatus(long taskId, string operation)
        {
            try
            {
                // Progress is looked up by task id alone, e.g. taskId 42 gives
                // "trans/status?taskId=42".
                string queryUrl = string.Format("?taskId={0}", taskId);
                return await HttpHelper.HttpGetRequestAsync<FileOperationResponseEntity<TaskStatusEntity>>(string.Format("{0}{1}", "trans/status", queryUrl), EnumFile.RequestDataType.JSON);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 获取回收站文件信息
        /// </summary>
        /// <returns></returns>
        public async Task<RecycleBrowReponseEntity> InitRecycleBinFilesInfoAsync(FileBrowRequestEntity requestData)
        {
            try
            {
                // requestData is not null-checked: a null makes GetQueryURL throw, and the catch
                // turns that into a null result.
                string queryUrl = GetQueryURL(requestData);
                // An empty header set is passed, so no Dest-File header is sent for the recycle
                // bin.
                Dictionary<string, object> headers = new Dictionary<string, object>();
                return await HttpHelper.HttpGetRequestAsync<RecycleBrowReponseEntity>(string.Format("{0}{1}", "filesvc/recycleFiles", queryUrl), headers, EnumFile.RequestDataType.JSON);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 清空或删除回收站文件
        /// </summary>
        /// <param name="files"></param>
        /// <param name="actionType"></param>
        /// <returns></returns>
        public async Task<int> RecycleBinOperation(EnumFile.RecycleActionType actionType, long[] files, EnumFile.DiskSpaceType diskSpace = EnumFile.DiskSpaceType.Personal)
        {
            try
            {
                string uri = "filesvc/recycleDelFiles";
                // Here both PrimaryPublic and Public add category=public; other spaces send none.
                if (diskSpace == EnumFile.DiskSpaceType.PrimaryPublic || diskSpace == EnumFile.DiskSpaceType.Public)
                {
                    uri = string.Format("{0}?{1}", uri, publicSpace);
                }
                // ActionType carries the enum name lowercased, and Files holds numeric recycle
                // entry ids rather than paths.
                FileOperationResponseEntity<object> result = await HttpHelper.HttpPostRequestAsync<FileOperationResponseEntity<object>>(uri, JsonConvert.SerializeObject(
                    new
                    {
                        ActionType = actionType.ToString().ToLower(),
                        Files = files
                    }), EnumFile.RequestDataType.JSON);

                if (null == result)
                {
                    return nullNum;
                }
                else
                {
                    return result.Code;
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo(ex.ToString());
                return nullNum;
            }
        }

        /// <summary>
        /// 回收站还原文件
        /// </summary>
        /// <returns></returns>
        public async Task<string> RestoreRecycleBinFiles(long[] files, EnumFile.DiskSpaceType spaceType = EnumFile.DiskSpaceType.Personal)
        {
            // Stays empty unless the server accepts the restore, so an empty string means a
            // failure or no progress to follow.
            string progressId = string.Empty;
            try
            {
                // Restore shares the recycleDelFiles endpoint with deletion and is told apart by
                // ActionType "restore"; the space category is always sent from the enum name, e.g.
                // "?category=personal".
                FileOperationResponseEntity<object> result = await HttpHelper.HttpPostRequestAsync<FileOperationResponseEntity<object>>(string.Format("{0}?category={1}", "filesvc/recycleDelFiles", spaceType.ToString().ToLower()), JsonConvert.SerializeObject(new
                {
                    ActionType = EnumFile.RecycleActionType.Restore.ToString().ToLower(),
                    Files = files
                }), EnumFile.RequestDataType.JSON);

                // A progress id is taken only when the response exists, its code is 0 and its data
                // holds a non-empty ProgressId; the caller passes it to GetRecoverProgess with the
                // same space.
                if (null != result && result.Code == 0 && null != result.Data && !string.IsNullOrEmpty(result.Data.ProgressId))
                {
                    progressId = result.Data.ProgressId;
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("recyclebin restore exception:", ex);
            }

            return progressId;
        }

        /// <summary>
        /// 添加文件至文件周期相册中
        /// </summary>
        /// <param name="fileAlbum"></param>
        /// <returns></returns>
        public async Task<int> AddFilesAlbumInfos(FileAlbum fileAlbum, EnumFile.DiskSpaceType diskSpace)
        {
            try
            {
                // Album additions go through the transfer service's acrosscopy endpoint, with
                // category=public only for PrimaryPublic.
                string uri = "trans/acrosscopy";
                if (diskSpace == EnumFile.DiskSpaceType.PrimaryPublic)
                {
                    uri = string.Format("{0}?{1}", uri, publicSpace);
                }
                // A null fileAlbum throws here and ends up as -1 through the catch.
                FileOperationResponseEntity<object> result = await HttpHelper.HttpPostRequestAsync<FileOperationResponseEntity<object>>(uri, JsonConvert.SerializeObject(new { AlbumId = fileAlbum.AlbumId, Paths = fileAlbum.Files }), EnumFile.RequestDataType.JSON);

                if (null == result)
                {
                    return nullNum;
                }
                else
                {
                    return result.Code;
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo(ex.ToString());
                return nullNum;
            }
        }

        /// <summary>
        /// 获取回收站还原进度
        /// </summary>
        /// <param name="progerssId"></param>
        /// <returns></returns>
        public async Task<RecoverProgressData> GetRecoverProgess(string progerssId, EnumFile.DiskSpaceType diskSpace = EnumFile.DiskSpaceType.Personal)
        {
            // Built before the try from the id returned by RestoreRecycleBinFiles and the
            // lowercased space name.
            string uri = string.Format("{0}?progressId={1}&category={2}", "filesvc/recoverProgress", progerssId, diskSpace.ToString().ToLower());

            try
            {
                ResponseBaseModel<RecoverProgressData> res = await HttpHelper.HttpGetRecycleRequestAsync<ResponseBaseModel<RecoverProgressData>>(uri, EnumFile.RequestDataType.JSON);

                // Only the Data part is returned; a missing response, missing data or an exception
                // all yield null.
                if (null != res && null != res.Data)
                {
                    return res.Data;
                }

            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("recyclebin restore exception:", ex);
            }

            return null;

        }


        /// <summary>
        /// post连接hdc
        /// </summary>
        /// <param name="appVersion"></param>
        /// <returns></returns>
        public async Task<ConntionHdcResponses> PostConnectHdcAsync(string appVersion)
        {
            try
            {
                // Gathers host name, MAC, internal IP and disk serial through SystemHelper; a
                // failure while collecting them also lands in the catch and gives a null result.
                var requestData = StringHelper.ToJSON(new
                {
                    HostName = SystemHelper.GetHostName(),
                    Mac = SystemHelper.PrintAllMacAddress(),
                    Ip = SystemHelper.GetInternalIP().ToString(),
                    DiskNo = SystemHelper.GetDiskSN(),
                    AppVersion = appVersion
                });

                // Registration is sent with a fixed version header of "0", separate from
                // appVersion in the body.
                Dictionary<string, string> headers = new Dictionary<string, string>() { { "version", "0" } };
                return await HttpHelper.HttpPostRequestAsync<ConntionHdcResponses>("filesvc/connecthdc", requestData, headers, EnumFile.RequestDataType.JSON);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("post connect hdc async exception:", ex);
                return null;
            }
        }
    }
}
