/*
 * Payloads about the device's state and the sync program's progress.
 */
namespace MemoSpace.Events
{
    /// <summary>
    /// 异常提示类别
    /// </summary>
    public enum ExceptionCode
    {
        None = 0,
        LocalNetworkException,
        DeviceOffline,
        NotEnoughSpaceForHomeStorage,
        HeartBeatFailed,
    }

    /// <summary>
    /// 出现(IsRecover=false)或恢复(IsRecover=true)的异常
    /// </summary>
    public class ExceptionMessage
    {
        public ExceptionCode Code { get; set; }

        public bool IsRecover { get; set; }
    }

    /// <summary>
    /// 同步中与同步失败的任务数
    /// </summary>
    public class TransferCountModel
    {
        public int SyncingCount { get; set; }

        public int SyncFailedCount { get; set; }
    }

    /// <summary>
    /// 同步程序报告的传输量
    /// </summary>
    public class TransferSizeModel
    {
        public ulong TotalSize { get; set; }

        public ulong TotalTransSize { get; set; }

        public ulong IncrementUpSize { get; set; }

        public ulong IncrementDownSize { get; set; }
    }
}
