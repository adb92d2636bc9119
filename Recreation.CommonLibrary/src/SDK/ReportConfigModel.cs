/*
 * Defines the blocks passed to a native reporting component. ReportConfig carries setup values in
 * fixed-width inline strings: app identity, domain, paths for logs, cache, key and certificate,
 * plus log level and size. ReportData carries one event name with its JSON payload.
 */
using System.Runtime.InteropServices;

namespace Recreation.CommonLibrary.SDK
{
    /// <summary>
    /// 上报配置信息结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ReportConfig
    {
        // 设置appId
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string AppId;
        // 设置应用程序版本
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string AppVersion;
        // 设置设备类型
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string DeviceType;
        // 日志tag
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string Tag;
        // 设置云领域名
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string Domain;
        // 自定义日志文件保存路径
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string LogDir;
        // 设置日志文件名称
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string LogFileName;
        // 设置上报数据缓存路径
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string DBPath;
        // 自定义公钥路径
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string PubkeyPath;
        // 自定义CA证书路径
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string CACertPath;
        // 日志级别
        public int LogLevel;
        // 单个日志文件大小
        public int LogMaxSize;
    }

    /// <summary>
    /// 上报数据结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ReportData
    {
        /// <summary>
        /// EventName fits at most 63 characters, because the 64 includes the terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string EventName;
        /// <summary>
        /// JsonData is capped at 2047 characters when marshaled, so a longer JSON payload is cut
        /// off and may no longer parse.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2048)]
        public string JsonData;
    }

    /// <summary>
    /// 上报类型
    /// </summary>
    enum ReportType
    {
        /// <summary>
        /// The values 0 and 1 are set explicitly, so the numbers stay fixed even if the members are
        /// reordered.
        /// </summary>
        P2P = 0, // 上报P2P信息
        HEART_BEAT = 1, // 上报HEART_BEAT
    }
}
