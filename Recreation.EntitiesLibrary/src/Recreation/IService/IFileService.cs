/*
 * Gives async access to device file storage. It covers browsing, recent files, search, the recycle
 * bin, folder and file changes, details, backup, protection attributes, copy or move tasks, album
 * adding and the connection handshake. Most writes return an int and take a DiskSpaceType that
 * defaults to Stocked. Restoring from the recycle bin is a two-step flow: start the restore, then
 * poll its progress.
 */
using Recreation.CommonLibrary.EnumFile;
using Recreation.EntitiesLibrary.Files;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Recreation.IService
{
    /// <summary>
    /// FileService 的接口
    /// </summary>
    public interface IFileService
    {
        Task<FileBrowResponseEntity<FileDataEntity>> GetMyFileAsync(string filePath, FileBrowRequestEntity fileBrowRequestEntity);

        Task<FileBrowResponseEntity<RecentDataEntity>> GetRecentlyFileAsync(long limit, long offset);

        Task<RecycleBrowReponseEntity> GetRecycleBinFileAsync(FileBrowRequestEntity requestData);

        /// <summary>
        /// This overload takes no request entity but returns the same response type as the first
        /// one.
        /// </summary>
        Task<FileBrowResponseEntity<FileDataEntity>> GetMyFileAsync(string filePath);

        /// <summary>
        /// Create, rename and remove act on DiskSpaceType.Stocked unless another space is passed,
        /// so callers working on other spaces must pass it explicitly.
        /// </summary>
        Task<int> CreateFolder(string filePath, DiskSpaceType diskSpace = DiskSpaceType.Stocked);

        Task<int> RenameFileOrFolder(string oldPath, string newPath, DiskSpaceType diskSpace = DiskSpaceType.Stocked);

        Task<int> RemoveFiles(string[] files, DiskSpaceType diskSpace = DiskSpaceType.Stocked);

        Task<FileDetail> GetFileDetail(string entryId, string path, DiskSpaceType diskSpace);

        Task<FileBackupEntity> FileAutoBackup();

        Task<int> SetDiskProtection(DiskSpaceType diskSpaceType, FileAttrType fileAttrType, string[] path);

        Task<FileOperationResponseEntity<FileTaskUploadEntity>> TaskFileOperation(IEnumerable<FileCopyTaskRequestEntity> taskDatas, TaskOperationType operationType, DiskSpaceType diskSpace = DiskSpaceType.Stocked);

        Task<FileOperationResponseEntity<TaskStatusEntity>> GetTaskStatus(long taskId, string operation);

        Task<int> RecycleActionAsync(RecycleActionType actionEnum, long[] files, DiskSpaceType spaceType = DiskSpaceType.Stocked);

        /// <summary>
        /// Returns a progress id string rather than a status code. Pass that id to
        /// GetRecoverProgess, with the same disk space, to follow the restore.
        /// </summary>
        Task<string> RestoreRecycleBinFiles(long[] fileIds, DiskSpaceType spaceType = DiskSpaceType.Stocked);

        Task<RecoverProgressData> GetRecoverProgess(string progerssId, DiskSpaceType diskSpace = DiskSpaceType.Stocked);

        Task<int> AddFilesAlbumInfos(FileAlbum fileAlbum, DiskSpaceType diskSpace);

        Task<FileBrowResponseEntity<FileDataEntity>> GetFileSearchData(FileSearchRequestEntity searchRequestEntity);

        /// <summary>
        /// The reply carries the session id from the device file service.
        /// </summary>
        Task<ConntionHdcResponses> PostConnectHdcAsync(string appVersion);
    }
}
