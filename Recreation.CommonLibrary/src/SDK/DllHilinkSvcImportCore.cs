/*
 * Imports of the link-service SDK: it starts and stops the service of the signed-in account, lists
 * the account's devices, fetches a device's connect information and delivers device events through
 * callbacks, and asks a device to upload its logs.
 */
using System.Runtime.InteropServices;

namespace Recreation.CommonLibrary.SDK
{
    public class DllHilinkSvcImportCore
    {
        private const string DllName = "PcHilinkSvc.dll";

        /// <summary>
        /// 启动连接服务，成功返回0
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int PcHilinkSvcStart();

        /// <summary>
        /// 停止连接服务
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int PcHilinkSvcStop();

        /// <summary>
        /// 获取当前帐号的设备列表，结果由回调返回
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetLoginAccountHdcsWithCallback(GetHdcsInfoCallback callback);

        /// <summary>
        /// 获取设备连接信息，结果由回调返回
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetHdcConnectInfoByCallback(string devId, HdcEventCallback callback);

        /// <summary>
        /// 注册设备事件回调
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RegisterHdcEvtCallback(string notifyType, string serviceId, HdcEventCallback callback);

        /// <summary>
        /// 触发设备上传日志
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TriggerHdcUploadLog(ref HdcUploadLogInfo info);
    }
}
