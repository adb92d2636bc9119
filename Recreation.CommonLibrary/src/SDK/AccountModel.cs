/*
 * Holds the same user account in two shapes: a managed struct of four plain strings, and a
 * sequential-layout struct whose fixed inline buffers let it be copied to or from native memory.
 * The native form keeps DisplayName as 96 raw bytes, so it must be decoded into text.
 */
using System.Runtime.InteropServices;

namespace Recreation.CommonLibrary.SDK
{
    /// <summary>
    /// 用户帐号数据
    /// </summary>
    public struct UserAccountInfo
    {
        /// <summary>
        /// These strings have no length limit, but UserAccount has room for at most 255 characters
        /// of Token and 20 of UserId, so longer values are cut when they are copied across.
        /// </summary>
        public string Token;
        public string UserId;
        public string DisplayName;
        public string UserHeadPic;
    }

    /// <summary>
    /// 用户帐号结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct UserAccount
    {
        /// <summary>
        /// 认证token
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string Token;
        /// <summary>
        /// 用户Id
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string UserId;
        /// <summary>
        /// 昵称
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 96)]
        public byte[] DisplayName;
        /// <summary>
        /// 头像地址
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string UserHeadPic;
    }
}
