/*
 * Enumerations of the P2P tunnel: the frame types carried in byte 1 of each frame header, the
 * values the KCP context caches, who asked for a channel and the channel's state.
 */
namespace Recreation.CommonLibrary.P2PCommunication
{
    /// <summary>
    /// 帧类型(帧头第二个字节)
    /// </summary>
    public enum P2PChannelType : byte
    {
        CtrlChannel = 1,            // 控制通道数据
        Ctrl = CtrlChannel,
        DataChannel = 2,            // 数据通道数据
        Data = DataChannel,
        KC_REQ_OPEN = 3,            // 对端新连接的首包应答
        KC_REQ_DATA = 4,            // 对端连接的应答数据
        TC_REQ_CLOSE_SOCKET = 5,    // 关闭连接
        KC_DETECT = 6,              // 探测包，对端原样返回
    }

    /// <summary>
    /// KCP上下文缓存的值
    /// </summary>
    public enum KcpDataType
    {
        Session = 0,                // session指针
        LOCAL_PTR_KCP = Session,
        LOCAL_TUNNEL_ID,
        REMOTE_TUNNEL_ID,
        SD,
    }

    /// <summary>
    /// 通道请求方式：BY_HDC 建立通道并通知结果，BY_KCP 只准备令牌
    /// </summary>
    public enum ReqMode
    {
        NONE = 0,
        BY_HDC = 1,
        Connect = BY_HDC,
        Heartbeat = BY_HDC,
        BY_KCP = 2,
        Generate = BY_KCP,
    }

    /// <summary>
    /// 请求状态
    /// </summary>
    public enum ReqState
    {
        SUCCESSED = 1,
    }
}

namespace Recreation.CommonLibrary
{
    /// <summary>
    /// 通道状态
    /// </summary>
    public enum KcpStatus
    {
        Init = 0,
        Connecting,
        Connected,
    }

    /// <summary>
    /// 通道错误
    /// </summary>
    public enum KcpErrCode
    {
        FAIL = -1,
        PORT_ERR = -2,
    }
}
