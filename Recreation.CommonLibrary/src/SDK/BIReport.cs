/*
 * Sends analytics events through native reporting calls. Instance() creates the object on first
 * use and returns it afterwards. The constructor fills a ReportConfig with app identity, log and
 * database locations and key file paths, then passes it to native init and keeps the outcome in
 * isInited. ReportData and ReportUpload return false without calling native code when init failed.
 * Otherwise they turn a native zero result into false and any other result into true.
 */
namespace Recreation.CommonLibrary.SDK
{
    public class BIReport
    {
        /// <summary>
        /// EVENT 端端打通
        /// </summary>
        public const string EVENT_P2P = "device_remote_connect";

        /// <summary>
        /// EVENT 心跳探活失败
        /// </summary>
        public const string EVENT_HEAD_BEAT_FAIL = "storage_heartbeat_fail_reconnect";

        private static BIReport biReport;
        private static object objLock = new object();
        /// <summary>
        /// Set only by InitConfig during construction and read before every later native call.
        /// </summary>
        private bool isInited = false;   //是否初始化成功

        public static BIReport Instance()
        {
            if (biReport != null)
                return biReport;
            lock (objLock)
            {
                biReport = new BIReport();
            }
            return biReport;
        }

        private BIReport()
        {
            InitConfig();
        }

        /// <summary>
        /// 配置文件初始化
        /// </summary>
        private void InitConfig()
        {
            // appPath is joined to the config file names with no separator added, so AppRootPath
            // must end with a backslash for the key paths to resolve.
            string appPath = CommonContext.CommonPathItem.AppRootPath;
            ReportConfig config = new ReportConfig();
            config.AppId = "MemoSpace";
            config.AppVersion = "11.1.9.303";
            config.DeviceType = "Dev-PC00";
            config.Tag = "MemoSpace";
            config.Domain = "https://metrics.telemetry.example:6447";
            config.LogDir = CommonContext.CommonPathItem.LogAppPath+@"\";    
            config.LogFileName = "bi_report.log";
            config.LogLevel = 4;
            config.LogMaxSize = 1024;
            config.DBPath = CommonContext.CommonPathItem.LogAppPath + "ha.db"; //使用的默认本地db 文件，用户获取不到权限
            config.PubkeyPath = appPath + @"config\ha_pubkey.pem";
            config.CACertPath = appPath + @"config\ha_cacert.pem";

            // Native init reports failure as zero, so any nonzero return counts as success.
            isInited = (DllHiviewReportImportCore.ReportInit(ref config) == 0 ? false : true);
            SystemLogHelper.WriteLogInfo("BIReport init " + isInited.ToString());
        }

        /// <summary>
        /// 上报数据
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="jsonData"></param>
        /// <returns></returns>
        public bool ReportData(string eventName, string jsonData)
        {
            if (!isInited)
            {
                return false;
            }

            ReportData data = new ReportData();
            data.EventName = eventName;
            data.JsonData = jsonData;
            return (DllHiviewReportImportCore.ReportOnEvent(ref data) == 0 ? false : true);
        }



        /// <summary>
        ///  启动异步发送。该接口异步触发数据的发送。进程退出时，自动进行数据压缩及发送操作
        /// </summary>
        /// <returns></returns>
        public bool ReportUpload()
        {
            if (!isInited)
                return false;
            return (DllHiviewReportImportCore.ReportOnSubmit() == 0 ? false : true);
        }
    }
}
