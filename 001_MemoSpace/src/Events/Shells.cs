namespace MemoSpace.Events
{
    public enum ExceptionCode
    {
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
