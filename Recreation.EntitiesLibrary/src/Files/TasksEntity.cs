namespace Recreation.EntitiesLibrary.Files
{
    /// <summary>
    /// 文件操作返回的任务数据
    /// </summary>
    public class TasksEntity<T>
    {
        /// <summary>
        /// 回收站还原进度Id
        /// </summary>
        public string ProgressId { get; set; }
    }
}
