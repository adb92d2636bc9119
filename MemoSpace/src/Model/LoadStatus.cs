/*
 * Startup window states, numbered from zero beginning with Loading.
 */
namespace MemoSpace.Model
{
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
