namespace Recreation.HDCServiceLibrary
{
    public class RequestAddressURL
    {

        #region FileStorage
        /// <summary>
        /// FileService
        /// </summary>
        public const string RTStorageGetURLFileService = "api/system/fileService";

        /// <summary>
        /// FileHeartBeat
        /// </summary>
        public const string RTStorageGetURLHeartBeat = "fileHeart";

        /// <summary>
        /// Logout
        /// </summary>
        public const string RTStoragePostURLLogout = "logout";


        public const string RTStoragePostURLConnecthdc = "filesvc/connecthdc";

        /// <summary>
        /// 查询目录下文件和文件夹
        /// </summary>
        public const string RTStorageGetURLScandir = "filesvc/files";

        public const string RTStoragePostURLDetail = "filesvc/detail";

        /// <summary>
        /// 回收站
        /// </summary>
        public const string RtStorageGetURLRecycle = "filesvc/recycleFiles";

        /// <summary>
        /// 回收站-删除或回收
        /// </summary>
        public const string RtStorageGetURLRecycleOperation = "filesvc/recycleDelFiles";

        /// <summary>
        /// 是否有回收进度  跟删除
        /// </summary>
        public const string RtStorageGetURLRecoverProgress = "filesvc/recoverProgress";

        /// <summary>
        /// 文件夹创建RTSMkdirURL
        /// </summary>
        public const string RTStoragePostURLMkdir = "filesvc/mkdir";
        /// <summary>
        /// 重命名RTSRenameURL
        /// </summary>
        public const string RTStoragePostURLRename = "filesvc/rename";

        /// <summary>
        /// 移动文件RTSMoveFileURL
        /// </summary>
        public const string RTStoragePostURLMoveFile = "trans/move";

        /// <summary>
        /// 复制文件RTSCopyFileURL
        /// </summary>
        public const string RTStoragePostURLCopyFile = "trans/copy";

        /// <summary>
        /// 移动文件|复制文件进度查询RTSTaskStatusURL
        /// </summary>
        public const string RTStoragePostURLTaskStatus = "trans/status";

        /// <summary>
        /// 删除文件RTSRMFileURL
        /// </summary>
        public const string RTStoragePostURLRMFile = "filesvc/remove";

        /// <summary>
        /// 添加到相册URL 
        /// </summary>
        public const string RTStoragePostURLAddToAlbum = "trans/acrosscopy";

        /// <summary>
        /// RTSDataProtectedURL
        /// </summary>
        public const string RTStoragePostURLDataProtected = "filesvc/redundancy";

        /// <summary>
        /// RTSSearchURL
        /// </summary>
        public const string RTStoragePostURLSearch = "filesvc/search";

        /// <summary>
        /// RTSFileAutoBackUpURL
        /// </summary>
        public const string RTStorageGetURLFileAutoBackUp = "filesvc/backupDir";
        /// <summary>
        /// RTSRecentURL
        /// </summary>
        public const string RTStorageGetURLRecent = "filesvc/recent";

        /// <summary>
        /// RTSTransCopyURL
        /// </summary>
        public const string RTStoragePostURLTransCopy = "trans/copy";
        /// <summary>
        /// RTSTransMoveURL
        /// </summary>
        public const string RTStoragePostURLTransMove= "trans/move";
            
        /// <summary>
        /// gallery/photos>GalleryDateInfo
        /// </summary>
        public const string RTStorageGetURLGalleryDateInfo = "storage/galleryDateInfo";

        /// <summary>
        /// gallery/photos>GetFileList
        /// </summary>
        public const string RTStorageGetURLGetFileList = "storage/getFileList";
        /// <summary>
        /// storage/updateFileInfo
        /// </summary>
        public const string RTStoragePostURLUpdateFileInfo = "storage/updateFileInfo";

        /// <summary>
        /// download
        /// </summary>
        public const string RTStorageGetURLDownload = "download";

        /// <summary>
        /// upload
        /// </summary>
        public const string RTStoragePostURLUpload = "upload";
        /// <summary>
        /// PrepareUpload
        /// </summary>
        public const string RTStoragePostURLPreUpload = "/prepareUpload";

        /// <summary>
        /// MultipartUpload post
        /// </summary>
        public const string RTStoragePostURLMultipartUpload = "multipart_upload";

        /// <summary>
        /// FileResume
        /// </summary>
        public const string RTStorageURLFileResume = "file_resume";
        /// <summary>
        /// 简单(单文件)上传下载
        /// </summary>
        public const string RTStorageGetURLSimpleUpload = "file_resume/";
        #endregion

        #region Gallery
        /// <summary>
        /// RTSGalleryPhotosURL
        /// </summary>
        public const string RTStorageURLGalleryPhotos =  "gallery/photos";

        /// <summary>
        /// RTSGalleryThumbsURL
        /// </summary>
        public const string RTStorageURLGalleryThumbs = "gallery/thumbs";

        /// <summary>
        /// gallery/photos>GalleryAddAlbum
        /// </summary>
        public const string RTStorageURLGalleryAddAlbum = "gallery/addAlbum";

        /// <summary>
        /// gallery/photos>GalleryDelAlbum
        /// </summary>
        public const string RTStorageURLGalleryDelAlbum =  "gallery/delAlbum";
        /// <summary>
        /// gallery/album/modify/name
        /// </summary>
        public const string RTSModifyAlbumNameURL =  "gallery/album/modify/name";

        /// <summary>
        /// gallery/album/merge
        /// </summary>
        public const string RTSMergeAlbumURL = "gallery/album/merge";

        /// <summary>
        /// gallery/photos>GalleryAlbumCfg
        /// </summary>
        public const string RTStorageURLGalleryAlbumCfg=  "gallery/albumCfg";

        /// <summary>
        /// gallery/photos>GalleryAlbumList
        /// </summary>
        public const string RTStorageURLGalleryAlbumList =  "gallery/getAlbumList";

        /// <summary>
        /// gallery/photos>GetAlbumInfo
        /// </summary>
        public const string RTStorageURLGalleryAlbumInfo = "gallery/getAlbumInfo";
        /// <summary>
        /// gallery/photos>GalleryAddAlbumMemb
        /// </summary>
        public const string RTStorageURLGalleryAddAlbumMemb =  "gallery/addAlbumMemb";

        /// <summary>
        /// gallery/photos>GalleryDelAlbumMemb
        /// </summary>
        public const string RTStorageURLGalleryDelAlbumMemb =  "gallery/delAlbumMemb";

        /// <summary>
        /// gallery/photos>GalleryDelFile
        /// </summary>
        public const string RTStorageURLGalleryDelFile =  "gallery/delFile";

        /// <summary>
        /// gallery/photos>GalleryRename
        /// </summary>
        public const string RTStorageURLGalleryRename =  "gallery/rename";

        /// <summary>
        /// gallery/photos>Search
        /// </summary>
        public const string RTStorageURLGallerySearch =  "gallery/search";

        /// <summary>
        /// gallery/picRecycle>查询删除
        /// </summary>
        public const string RTStorageURLGalleryQueryDeleteBin = "gallery/queryBin";

        /// <summary>
        /// gallery/picRecycle>清除回收站
        /// </summary>
        public const string RTStorageURLGalleryCleanBin = "gallery/cleanBin";

        /// <summary>
        ///图片恢复
        /// </summary>
        public const string RTStorageURLGalleryRecoverFile = "gallery/recoverFile";
        /// <summary>
        /// 获取图片的一些动态信息
        /// </summary>
        public const string RTStorageURLGalleryGetDynamicInfo = "gallery/getDynamicInfo";

        /// <summary>
        /// 批量获取图片信息
        /// </summary>
        public const string RTStorageURLGalleryGetBatchPicsInfo = "gallery/getBatchPicsInfo";

        /// <summary>
        /// app 云相册分享到个人
        /// </summary>
        public const string RTStorageURLGalleryShareToPerson = "gallery/shareToPerson";

        /// <summary>
        /// gallery/GalleryFullTable
        /// </summary>
        public const string RTStorageURLFullTable = "gallery/getFullPhotosInfoTable";

        /// <summary>
        /// gallery/GalleryIncTable
        /// </summary>
        public const string RTStorageURLIncTable =  "gallery/getIncPhotosInfoTable";

        /// <summary>
        /// gallery/GalleryPhotosInfo
        /// </summary>
        public const string RTStorageURLPhotosInfo = "gallery/getSelectedPhotosInfo";

        /// <summary>
        /// gallery/photos>GalleryPrepareUpload
        /// </summary>
        public const string RTStorageURLPrepareUpload =  "gallery/prepareUpload";

        /// <summary>
        /// gallery/photos>RTStprageURLModifyFileAttr
        /// </summary>
        public const string RTStprageURLModifyFileAttr = "gallery/modifyFileAttr";
        #endregion

        #region  我的>系统信息，WAN，空间
        /// <summary>
        /// 设备信息RTSMineSystemDeviceInfo
        /// </summary>
        public const string RTSMineSystemDeviceInfo = "cfg/system/device_info";
        /// <summary>
        /// 设备状态RTSMineSystemDeviceStatus
        /// </summary>
        public const string RTSMineSystemDeviceStatus = "cfg/system/device_status";

        /// <summary>
        /// 查询WAN信息URLRTSMineSystemDeviceWanInfo
        /// </summary>
        public const string RTSMineSystemDeviceWanInfo = "cfg/system/wan_info_tmp";

        /// <summary>
        /// 获取磁盘基本信息RTSMineDevmanageDiskBasicInfo
        /// </summary>
        public const string RTSMineDevmanageDiskBasicInfo = "devmanage/diskBasicInfo";

        /// <summary>
        /// 获取设备数据状态信息
        /// </summary>
        public const string RTSMineDevmanageDiskDeviceInfo = "account/userDataStatisInfo";   

        /// <summary>
        /// 获取磁盘SMART信息RTSMineDevmanageDiskSmartInfo
        /// </summary>
        public const string RTSMineDevmanageDiskSmartInfo = "devmanage/diskSmartInfo";
        /// <summary>
        /// 格式化RTSMineDevmanageDiskFormat
        /// </summary>
        public const string RTSMineDevmanageDiskFormat = "devmanage/diskFormat";

        /// <summary>
        ///格式化进度 RTSMineDevmanageDiskFormatProcess
        /// </summary>
        public const string RTSMineDevmanageDiskFormatProcess = "devmanage/diskFormatProcess";

        /// <summary>
        /// 磁盘休眠RTSMineDevmanageDiskSleep
        /// </summary>
        public const string RTSMineDevmanageDiskSleep = "devmanage/diskSleep";

        #endregion

        #region 用户协议
        /// <summary>
        /// 账户协议接口
        /// </summary>
        public const string RTStoragePostURLAgreement = "agreementservice/user";

        /// <summary>
        /// 查询协议版本
        /// </summary>
        public const string RTStoragePostURLQueryAgreementVersion = "agreementservice/common/user/getVersion";

        /// <summary>
        /// 查询协议
        /// </summary>
        public const string RTStoragePostURLQueryAgreeInfo = "agreementservice/common/user/getAgreementInformation";

        /// <summary>
        /// 账号协议URL
        /// </summary>
        public const string RTStoragePostURLHdcOpenAgreement= ""+"/html/copyright.html?usb=true";
        #endregion

    }
}
