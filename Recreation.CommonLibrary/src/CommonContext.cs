/*
 * Process-wide context shared by the app and its libraries: the signed-in user, the connect
 * information of the current device, how it is reached, the local proxy addresses of the P2P
 * tunnel, and the folders the program keeps its databases, logs and helper programs in.
 */
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.SDK;
using System;
using System.IO;

namespace Recreation.CommonLibrary
{
    /// <summary>
    /// 全局上下文
    /// </summary>
    public class CommonContext
    {
        /// <summary>
        /// 当前实例
        /// </summary>
        public static CommonContext Current { get; } = new CommonContext();

        /// <summary>
        /// 当前设备的连接信息
        /// </summary>
        public HDCConnectInfoModel HDCConnectInfo { get; set; } = new HDCConnectInfoModel();

        /// <summary>
        /// 登录用户信息
        /// </summary>
        public UserInfoModel UserInfo { get; set; } = new UserInfoModel();

        /// <summary>
        /// 与设备的通讯方式
        /// </summary>
        public CommunicationType CommunicationType { get; set; }

        /// <summary>
        /// 是否为用户主动退出
        /// </summary>
        public bool IsUserLogOut { get; set; }

        /// <summary>
        /// P2P代理控制通道地址
        /// </summary>
        public string LocalHttpUrl { get; set; }

        /// <summary>
        /// P2P代理数据通道地址
        /// </summary>
        public string LocalDataUrl { get; set; }

        /// <summary>
        /// 同步程序数据库密钥
        /// </summary>
        public string SyncKey { get; set; }

        /// <summary>
        /// 是否首次启动
        /// </summary>
        public bool FirstStartup { get; set; }

        /// <summary>
        /// 程序使用的路径
        /// </summary>
        public static class CommonPathItem
        {
            /// <summary>
            /// 程序目录，以分隔符结尾
            /// </summary>
            public static string AppRootPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

            /// <summary>
            /// 程序数据目录
            /// </summary>
            public static string ProgramDataPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MemoSpace");

            /// <summary>
            /// 当前用户的本地数据目录
            /// </summary>
            public static string LocalUserPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MemoSpace");

            public static string DBAppSettingPath => Path.Combine(ProgramDataPath, "AppSetting");

            public static string DBServicePath => Path.Combine(ProgramDataPath, "Service");

            public static string DBSyncServicePath => Path.Combine(ProgramDataPath, "SyncService");

            public static string LogRootPath => Path.Combine(ProgramDataPath, "Log");

            /// <summary>
            /// 程序日志目录，以分隔符结尾
            /// </summary>
            public static string LogAppPath => Path.Combine(LogRootPath, "App") + Path.DirectorySeparatorChar;

            public static string LogSyncServicePath => Path.Combine(LogRootPath, "Sync");

            public static string SyncRootPath => Path.Combine(AppRootPath, "MemoSpaceSync");

            public static string MemoSpaceExePath => Path.Combine(AppRootPath, "MemoSpace.exe");

            public static string MemoSpaceSyncExePath => Path.Combine(SyncRootPath, "MemoSpaceSync.exe");
        }
    }

    /// <summary>
    /// 设备连接信息
    /// </summary>
    public class HDCConnectInfoModel
    {
        public string HDCDevId { get; set; }

        public string DevId { get; set; }

        public string DeviceSN { get; set; }

        public string Token { get; set; }

        public string User { get; set; }

        public string Session { get; set; }

        public int Status { get; set; }

        public string TunlId { get; set; }

        public string CertInfo { get; set; }

        public string CertChallenge { get; set; }

        public string CertIssuer { get; set; }

        public string HttpUrl { get; set; }

        public string HttpsUrl { get; set; }

        public string DataHttpUrl { get; set; }

        public string DataHttpsUrl { get; set; }

        public string DataSession { get; set; }

        public string DataToken { get; set; }

        /// <summary>
        /// 1 = https
        /// </summary>
        public int SafeMode { get; set; }

        public RoleType Role { get; set; }
    }

    /// <summary>
    /// 登录用户信息
    /// </summary>
    public class UserInfoModel
    {
        public string Token { get; set; }

        /// <summary>
        /// 用户Id的SHA-256
        /// </summary>
        public string Account { get; set; }

        public string UserName { get; set; }

        public string UserImage { get; set; }

        public long CreateTime { get; set; }
    }
}
