/*
 * The choices of the app's message box: which buttons it shows, which answer it gives back, which
 * icon stands beside the text and whether a tip text follows the message. Names the callers use
 * for the same thing are aliases of one value.
 */
namespace Recreation.CustomControlLibrary.Control
{
    /// <summary>
    /// 消息框按钮类型
    /// </summary>
    public enum WpfMessageBoxButtonType
    {
        /// <summary>
        /// OK only
        /// </summary>
        OK,
        Ok = OK,
        /// <summary>
        /// OK, then Cancel
        /// </summary>
        OKCancel,
        OKAndCancel = OKCancel,
        /// <summary>
        /// Cancel, then OK
        /// </summary>
        CancelAndOk,
        /// <summary>
        /// Yes (answers OK), then No (answers No)
        /// </summary>
        YesNo
    }

    /// <summary>
    /// 消息框结果
    /// </summary>
    public enum WpfMessageBoxResult
    {
        OK,
        Ok = OK,
        Cancel,
        /// <summary>
        /// The negative answer of a YesNo box
        /// </summary>
        No
    }

    /// <summary>
    /// 消息框图标
    /// </summary>
    public enum WpfMessageBoxIconType
    {
        None,
        Error,
        ErrorIcon = Error,
        ErrReminding,
        Information,
        Warning
    }

    /// <summary>
    /// 消息框内容类型
    /// </summary>
    public enum WpfMessageBoxContentType
    {
        /// <summary>
        /// The message only
        /// </summary>
        None,
        /// <summary>
        /// The message followed by the MessageTip text
        /// </summary>
        Text
    }
}
