namespace Recreation.EntitiesLibrary.Files
{
    /// <summary>
    /// 最近文件
    /// </summary>
    public class RecentDataEntity
    {
    }

    /// <summary>
    /// 文件搜索请求
    /// </summary>
    public class FileSearchRequestEntity
    {
    }

    /// <summary>
    /// 复制/移动任务
    /// </summary>
    public class FileTaskUploadEntity
    {
    }

    /// <summary>
    /// 复制/移动任务进度
    /// </summary>
    public class TaskStatusEntity
    {
    }

    /// <summary>
    /// 连接设备文件服务的应答
    /// </summary>
    public class ConntionHdcResponses
    {
        public string Sessionid { get; set; }
    }
}
