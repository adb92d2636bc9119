namespace Recreation.EntitiesLibrary.Transmit
{
    /// <summary>
    /// 同步任务状态
    /// </summary>
    public enum SyncStatus
    {
        同步中 = 1,
    }

    /// <summary>
    /// 同步操作类型
    /// </summary>
    public enum SyncOpType
    {
    }

    /// <summary>
    /// 目录项类型
    /// </summary>
    public enum DentryType
    {
        UNKNOWN = 0,
    }
}
