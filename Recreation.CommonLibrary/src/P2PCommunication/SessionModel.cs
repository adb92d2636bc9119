using System;
using System.Runtime.InteropServices;

namespace Recreation.CommonLibrary.P2PCommunication
{
    /// <summary>
    /// 此结构体定义了P2P连接的相关信息
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RfcSession
    {
        /// <summary>
        /// 创建P2P连接时所用的APP ID,可以不填
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string appId; // MAX:40

        //P2P连接令牌
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string p2pToken;

        //连接对端的Remote ID
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string remoteTid;

        /// <summary>
        /// session 类型： 是WEB连接还是主机端连接或TA 连接
        /// </summary>
        public uint sessionType; // 0- SDK web 连接, 1- TCP 连接系统使用

        //session 状态: 正常还是 异常
        public uint status;
    };

    /// <summary>
    /// 定义session 属性 ，用于 回调函数判断是那类
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RfcSessionAttribute
    {
        public uint sessionType;
    };

    /// <summary>
    /// session打开回调
    /// 注: session状态为正常时回调本函数
    /// </summary>
    /// <param name="session">传输到Web</param>
    [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public delegate void SessionOpened(IntPtr session);

    /// <summary>
    /// 连接失效时，告知SDK连接将在 expireTime 秒后下线, 如果超时前再次连接失败 connSessionClosed 将被回调，程序可以使用connCollectMsg发送最后的请求
    /// </summary>
    /// <param name="session">传输到Web</param>
    /// <param name="expireTime">倒计时，单位秒</param>
    [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public delegate void SessionExpired(IntPtr session, uint expireTime);

    /// <summary>
    /// session关闭回调
    /// </summary>
    /// <param name="session">已关闭的session</param>
    [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public delegate void SessionClosed(IntPtr session);

    /// <summary>
    /// 收到对端数据帧的回调
    /// </summary>
    /// <param name="session">收到数据的session</param>
    /// <param name="data">数据帧</param>
    /// <param name="length">数据帧长度</param>
    [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public delegate void StreamAccepted(IntPtr session, IntPtr data, uint length);

    /// <summary>
    /// 建立通道的结果回调
    /// </summary>
    /// <param name="code">0为成功，否则为错误码(TunnelCreateErrorCode)</param>
    [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public delegate void TunnelCreateResult(int code);
}
