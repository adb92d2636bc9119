/*
 * Imports of the P2P SDK: initialisation, the P2P token and the session descriptor (sd) it belongs
 * to, the listener that receives opened sessions and their data frames, local tunnel ids, tunnels
 * to a device, and sending frames on a session. Codes: 0 = success, otherwise an error code
 * (TunnelCreateErrorCode).
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Recreation.CommonLibrary.P2PCommunication
{
    public class P2PSDK
    {
        private const string DllName = "P2PSDK.dll";

        /// <summary>
        /// 初始化SDK(工作目录，根证书路径)
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int P2PInit(string workPath, string certPath);

        /// <summary>
        /// 释放SDK的全部资源
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void P2PFree();

        /// <summary>
        /// 获取P2P令牌及其会话描述(sd)
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int P2PGetToken(int refetch, StringBuilder token, int tokenSize, StringBuilder sd, int sdSize);

        /// <summary>
        /// 注册session监听
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int RfcRegisterSessionListener(string sd, SessionOpened opened, SessionExpired expired, SessionClosed closed, StreamAccepted accepted);

        /// <summary>
        /// 移除session监听
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int RfcRemoveSessionListener(string sd);

        /// <summary>
        /// 分配本地通道号
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int P2PAllocLocalTunnelId(string sd, StringBuilder localTid, int size);

        /// <summary>
        /// 建立到设备的通道，结果由回调返回，成功后session由监听打开
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int P2PTunnelCreate(string localTid, string devId, string ip, int port, TunnelCreateResult result);

        /// <summary>
        /// 删除通道，释放本地通道号
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int P2PTunnelDelete(string localTid, string devId, string ip, int port);

        /// <summary>
        /// 用新令牌刷新session
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int RfcRefreshSession(string sd, IntPtr session, string token);

        /// <summary>
        /// 关闭session并释放其内存
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int RfcSessionClose(IntPtr session);

        /// <summary>
        /// 在session上发送数据帧
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RfcSessionSendStream(IntPtr session, byte[] data, uint len);
    }
}
