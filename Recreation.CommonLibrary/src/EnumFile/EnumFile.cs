/*
 * Enumerations shared by the app, the services and the device clients. Where a name goes on the
 * wire it is sent lowercased (DiskSpaceType as the category, RecycleActionType as the action).
 */
namespace Recreation.CommonLibrary.EnumFile
{
    /// <summary>
    /// 空间类型
    /// </summary>
    public enum DiskSpaceType
    {
        Undefined = -1,
        Personal = 0,   // 个人空间
        Public = 1,     // 共享空间
        PrimaryPublic = 2,
        Private = 3,
        Stocked = 4,
        SPACE_0_TYPE = 5,
    }

    /// <summary>
    /// 请求数据类型：决定请求发往控制通道还是数据通道
    /// </summary>
    public enum RequestDataType
    {
        JSON = 0,
        Http,
        API,
        Hdc,
        LocalConnectUrlAuth,
        JsonData,
        File,
        ImagePath,
        StreamData,
        HdcUpload,
    }

    /// <summary>
    /// 文件属性
    /// </summary>
    public enum FileAttrType
    {
        SafeBoxSingleCopyMask = 1,
    }

    /// <summary>
    /// 回收站操作
    /// </summary>
    public enum RecycleActionType
    {
        CLEAR_ACTION = 0,
        DELETE_ACTION,
        ClearAllRecycleBin,
        DelRecycleBinFile,
        Restore,
    }

    /// <summary>
    /// 文件任务类型
    /// </summary>
    public enum TaskOperationType
    {
        Copy = 0,
        Move = 1,
    }

    /// <summary>
    /// 菜单类型，负值为t_menu中的菜单
    /// </summary>
    public enum MenuType
    {
        NoSelectedMenu = 0,
        LanviRia = 1001,
        TransmissionHomepage = 1002,
        UCMenuBottomHelp = 1003,
        ModuleSet = 1004,
        Setting = ModuleSet,
        NORMAL = -1,
        DOWNLOAD = -2,
        SHARED = -4,
        NormalAlbum = -101,
        ORDINARY_ALBUM = -102,
        ORDINARY_ALBUM_ALIAS = -103,
        UploadedPictures = -104,
        SharedWithMeAlbum = -109,
        MyShareAlbums = -110,
        SHARED_ALBUM = -111,
        SHARED_ALIAS_ALBUM = -112,
        TransferList = -301,
    }

    /// <summary>
    /// 上传状态
    /// </summary>
    public enum UploadStatusType
    {
        Success = 0,
        Fail,
        Error,
    }

    /// <summary>
    /// 上传结果
    /// </summary>
    public enum UploadOutStatus
    {
    }

    /// <summary>
    /// 请求结果
    /// </summary>
    public enum RequestCode
    {
        Unknown = -1,
        Success = 0,
        NetWorkError = 1,
        LocalNetworkError = 2,
        PacakageNoValid = 9,
        SVC_CALL_DEV_API_ERR = 80117,
    }

    /// <summary>
    /// 登录回调类型
    /// </summary>
    public enum LoginType
    {
        ON_SIGN_OUT = 0,
        ON_SIGN_IN = 1,
    }

    /// <summary>
    /// 与设备的通讯方式
    /// </summary>
    public enum CommunicationType
    {
        LocalNetwork = 0,
        Near = LocalNetwork,
        RemoteInternet = 1,
    }

    /// <summary>
    /// 心跳所在网络
    /// </summary>
    public enum NetworkType
    {
        Unknown = 0,
        Near,
        Far,
    }

    /// <summary>
    /// 安全模式：1 = https
    /// </summary>
    public enum SafeMode
    {
        Safe = 1,
    }

    /// <summary>
    /// 全量同步状态(同步程序上报的 MetaSyncStatus)
    /// </summary>
    public enum FullSynchronizationStatus
    {
        Unknown = -1,
        Idle = 0,
        Done = 1,
        Failed = 2,
    }

    /// <summary>
    /// 文件类别
    /// </summary>
    public enum CategoryType
    {
        All = 0,
        Folder = 1,
        Media = 2,
        MusicBackup = 3,
        DocBackup = 4,
        Other = 5,
    }

    /// <summary>
    /// 筛选类型
    /// </summary>
    public enum FilterType
    {
        All = 0,
    }

    /// <summary>
    /// 文件排序方式
    /// </summary>
    public enum FileSortType
    {
    }

    /// <summary>
    /// 下载状态
    /// </summary>
    public enum DownState
    {
    }

    /// <summary>
    /// 上传状态
    /// </summary>
    public enum UploadState
    {
    }

    /// <summary>
    /// 分页数据是否取完；缺省为已取完
    /// </summary>
    public enum Finish
    {
        Success = 0,
        Unfinished = 1,
    }

    /// <summary>
    /// 增量照片的变更类型
    /// </summary>
    public enum Operation
    {
        Added = 1,
        Modified = 2,
        Deleted = 3,
    }

    /// <summary>
    /// 相册列表的查询类型
    /// </summary>
    public static class Albumtypes
    {
        public const int MyAlbum = 1;

        public const int SharedAlbum = 2;
    }

    /// <summary>
    /// 相册列表的显示类别
    /// </summary>
    public enum AlbumDisplayType
    {
        NORMAL = Albumtypes.MyAlbum,
        SHARED = Albumtypes.SharedAlbum,
    }

    /// <summary>
    /// 下载请求类型，小写后作为 type 参数
    /// </summary>
    public enum DownType
    {
        Download = 0,
    }
}
