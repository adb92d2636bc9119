namespace MemoSpace.Model
{
    public class SynFolder
    {
    }

    public class RecycleBinModel
    {
    }

    public class SinglePhotoInfo
    {
    }

    public class PersonPhotoAlbum
    {
    }

    public class SyncRoot
    {
    }

    public class PathsItem
    {
    }

    public class QuestionModel
    {
    }

    public class FileLinkedListNode
    {
    }

    public class SharedPhotoAlbum
    {
    }

    public class FileModel
    {
    }

    public class FileInformation
    {
    }

    public class MessageBoxModel
    {
    }

    public class RecentlyModel
    {
    }

    public class SyncNetInfo
    {
    }

    public class SyncDiskConfig
    {
    }

    public class ClientInfo
    {
    }

    public class NetConnection
    {
    }

    public class FileInfoRoot
    {
    }

    public class CoverInfo
    {
    }

    public class Device
    {
    }

    /// <summary>
    /// 启动窗口的状态
    /// </summary>
    public enum LoadStatus
    {
        Loading = 0,
        Failed,
        FailedRetry,
        DeviceList,
    }
}
