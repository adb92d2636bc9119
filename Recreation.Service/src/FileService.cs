using Recreation.CommonLibrary.EnumFile;
using Recreation.EntitiesLibrary.Files;
using Recreation.IService;
using Recreation.ServiceClientLibrary;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Recreation.Service
{
    /// <summary>
    /// 文件服务层
    /// </summary>
    public class FileService : IFileService
    {
        #region 模块接口
        /// <summary>
        /// 我的文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileBrowRequestEntity"></param>
        /// <returns></returns>
        public async Task<FileBrowResponseEntity<FileDataEntity>> GetMyFileAsync(string filePath, FileBrowRequestEntity fileBrowRequestEntity)
        {
            return await FileHDCService.Instance.InitFilesInfoAsync(filePath, fileBrowRequestEntity);
        }

        /// <summary>
        /// 首页最近文件
        /// </summary>
        /// <param name="limit"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public async Task<FileBrowResponseEntity<RecentDataEntity>> GetRecentlyFileAsync(long limit, long offset)
        {
            return await FileHDCService.Instance.InitRecentFilesInfoAsync(limit, offset);
        }

        /// <summary>
        /// 回收站
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public async Task<RecycleBrowReponseEntity> GetRecycleBinFileAsync(FileBrowRequestEntity requestData)
        {
            return await FileHDCService.Instance.InitRecycleBinFilesInfoAsync(requestData);
        }
        #endregion

        #region 文件操作

        /// <summary>
        /// 我的文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public async Task<FileBrowResponseEntity<FileDataEntity>> GetMyFileAsync(string filePath)
        {
            return await FileHDCService.Instance.InitFilesInfoAsync(filePath);
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="diskSpace"></param>
        /// <returns></returns>
        public async Task<int> CreateFolder(string filePath, DiskSpaceType diskSpace = DiskSpaceType.Stocked)
        {
            return await FileHDCService.Instance.CreateFolder(filePath, diskSpace);
        }
        /// <summary>
        /// 文件夹重命名
        /// </summary>
        /// <param name="oldPath"></param>
        /// <param name="newPath"></param>
        /// <param name="diskSpace"></param>
        /// <returns></returns>
        public async Task<int> RenameFileOrFolder(string oldPath, string newPath, DiskSpaceType diskSpace = DiskSpaceType.Stocked)
        {
            return await FileHDCService.Instance.RenameFileOrFolder(oldPath, newPath, diskSpace);

        }
        /// <summary>
        /// 文件删除
        /// </summary>
        /// <param name="files"></param>
        /// <param name="diskSpace"></param>
        /// <returns></returns>
        public async Task<int> RemoveFiles(string[] files, DiskSpaceType diskSpace = DiskSpaceType.Stocked)
        {
            return await FileHDCService.Instance.RemoveFiles(files, diskSpace);
        }

        /// <summary>
        /// 文件详情
        /// </summary>
        /// <param name="entryId"></param>
        /// <param name="path"></param>
        /// <param name="diskSpace"></param>
        /// <returns></returns>
        public async Task<FileDetail> GetFileDetail(string entryId, string path, DiskSpaceType diskSpace)
        {
            return await FileHDCService.Instance.GetFileDetail(entryId, path, diskSpace);
        }

        /// <summary>
        /// 自动备份
        /// </summary>
        /// <returns></returns>
        public async Task<FileBackupEntity> FileAutoBackup()
        {
            return await FileHDCService.Instance.FileAutoBackup();
        }

        /// <summary>
        /// 文件保护
        /// </summary>
        /// <param name="diskSpaceType"></param>
        /// <param name="fileAttrType"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public async Task<int> SetDiskProtection(DiskSpaceType diskSpaceType, FileAttrType fileAttrType, string[] path)
        {
            return await FileHDCService.Instance.SetDiskProtection(diskSpaceType, fileAttrType, path);
        }

        /// <summary>
        /// 任务文件操作
        /// </summary>
        /// <param name="taskDatas"></param>
        /// <param name="operationType"></param>
        /// <param name="diskSpace"></param>
        /// <returns></returns>
        public async Task<FileOperationResponseEntity<FileTaskUploadEntity>> TaskFileOperation(IEnumerable<FileCopyTaskRequestEntity> taskDatas, TaskOperationType operationType, DiskSpaceType diskSpace = DiskSpaceType.Stocked)
        {
            return await FileHDCService.Instance.TaskFileOperation(taskDatas, operationType, diskSpace);
        }

        /// <summary>
        /// 获取任务状态
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="operation"></param>
        /// <returns></returns>
        public async Task<FileOperationResponseEntity<TaskStatusEntity>> GetTaskStatus(long taskId, string operation)
        {
            return await FileHDCService.Instance.GetTaskStatus(taskId, operation);
        }

        /// <summary>
        /// 回收站操作
        /// </summary>
        /// <param name="actionEnum"></param>
        /// <param name="files"></param>
        /// <param name="spaceType"></param>
        /// <returns></returns>
        public async Task<int> RecycleActionAsync(RecycleActionType actionEnum, long[] files, DiskSpaceType spaceType = DiskSpaceType.Stocked)
        {
            return await FileHDCService.Instance.RecycleBinOperation(actionEnum, files, spaceType);
        }


        /// <summary>
        /// 恢复回收站文件
        /// </summary>
        /// <param name="fileIds"></param>
        /// <param name="spaceType"></param>
        /// <returns></returns>
        public async Task<string> RestoreRecycleBinFiles(long[] fileIds, DiskSpaceType spaceType = DiskSpaceType.Stocked)
        {
            return await FileHDCService.Instance.RestoreRecycleBinFiles(fileIds, spaceType);

        }

        /// <summary>
        ///  恢复文件进度查询
        /// </summary>
        /// <param name="progerssId"></param>
        /// <param name="diskSpace"></param>
        /// <returns></returns>
        public async Task<RecoverProgressData> GetRecoverProgess(string progerssId, DiskSpaceType diskSpace = DiskSpaceType.Stocked)
        {
            return await FileHDCService.Instance.GetRecoverProgess(progerssId, diskSpace);
        }

        /// <summary>
        /// 添加文件到分类目录下
        /// </summary>
        /// <param name="fileAlbum"></param>
        /// <param name="diskSpace"></param>
        /// <returns></returns>
        public async Task<int> AddFilesAlbumInfos(FileAlbum fileAlbum, DiskSpaceType diskSpace)
        {
            return await FileHDCService.Instance.AddFilesAlbumInfos(fileAlbum, diskSpace);
        }

        /// <summary>
        /// 搜索文件
        /// </summary>
        /// <param name="searchRequestEntity"></param>
        /// <returns></returns>
        public async Task<FileBrowResponseEntity<FileDataEntity>> GetFileSearchData(FileSearchRequestEntity searchRequestEntity)
        {
            var result = await FileHDCService.Instance.SearchFilesInfoAsync(searchRequestEntity);
            return result;
        }

        /// <summary>
        /// 连接测试
        /// </summary>
        /// <param name="appVersion"></param>
        /// <returns></returns>
        public async Task<ConntionHdcResponses> PostConnectHdcAsync(string appVersion)
        {
            return await FileHDCService.Instance.PostConnectHdcAsync(appVersion);
        }
        #endregion
    }
}
