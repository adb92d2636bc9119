/*
 * Sync task categories and the sort orders for task lists.
 */
namespace Recreation.EntitiesLibrary.Transmit
{
    /// <summary>
    /// 同步程序的任务类别
    /// </summary>
    public enum SyncTaskType
    {
        None = 0,
        未完成 = 1,
        已失败 = 2,
        /// <summary>
        /// An alias with value 2, equal to 已失败, so one switch cannot have case labels for both.
        /// </summary>
        SyncFailedTask = 已失败,
        Download = 3,
    }

    /// <summary>
    /// 同步任务排序方式
    /// </summary>
    public enum SyncTaskSortType
    {
        TaskIdDesc = 0,
        维度则 = 1,
    }
}
