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

    public class ExceptionMessage
    {
    }

    public class TransferCountModel
    {
    }

    public class TransferSizeModel
    {
    }
}
