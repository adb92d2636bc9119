/*
 * Defines the shapes used when talking to a native HDC SDK: a sequential struct of fixed-width
 * device and product text fields, and five delegate types for callbacks from native code. The
 * calling conventions differ by callback. Login and upgrade use Cdecl, while the HDC info, event
 * and transfer-sync callbacks use StdCall. A handler must be declared with the delegate whose
 * convention the native side uses. Any delegate instance handed to native code must stay
 * referenced in managed code for as long as native code may call it, or the garbage collector can
 * free it.
 */
using System;
using System.Runtime.InteropServices;

namespace Recreation.CommonLibrary.SDK
{
    /// <summary>
    /// Each SizeConst counts the terminating null, so a field holds one character fewer than its
    /// size. For example, DeviceStatus and Role keep at most 9 characters, and longer text is cut
    /// when marshaled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct HdcDeviceInfoSDK
    {
        /// <summary>
        /// The field order must match the native layout exactly, because a sequential struct is
        /// read by position and not by name.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string ProductType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string Productid;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string ProductName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string DeviceSN;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string Deviceid;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string DeviceStatus;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string Role;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string MemberGroupStatus;
        /// <summary>
        /// GetHdcsInfoCallback receives the JSON as a raw IntPtr, which the handler must read
        /// itself, while the other callbacks get their text as marshaled strings.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string HomeType;
    }

    #region 回调委托
    /// <summary>
    /// 登陆回调委托
    /// </summary>
    /// <param name="type"></param>
    /// <param name="msg"></param>
    [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public delegate int LoginWithCallback(int type, string msg);
    /// <summary>
    /// 获取HDC信息回调委托
    /// </summary>
    /// <param name="jsonStr"></param>
    /// <returns></returns>
    [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    public delegate int GetHdcsInfoCallback(IntPtr jsonStr);

    /// <summary>
    /// HDC事件监听回调委托
    /// </summary>
    /// <param name="notifyType"></param>
    /// <param name="sid"></param>
    /// <param name="msgr"></param>
    /// <returns></returns>
    [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    public delegate int HdcEventCallback(string notifyType, string sid, string msgr);

    /// <summary>
    /// 升级状态回调委托
    /// </summary>
    /// <param name="result"></param>
    /// <param name="response"></param>
    /// <returns></returns>
    [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public delegate int GetUpgradeWithCallback(bool result, string response);

    /// <summary>
    /// 传输同步回调委托
    /// </summary>
    /// <param name="msgType"></param>
    /// <param name="command"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    public delegate string GetTranSyncCallback(int msgType, int command, string data);
    #endregion
}
