/*
 * Collects connection timings and link details for analytics, and sends them from a background
 * loop. Start/stop calls time named events through TimeCounter and store the elapsed milliseconds
 * in a shared dictionary. ReportP2P and ReportHeartBeat fill two shared models. Each of these
 * paths sets a flag. The loop started by StartReportThread checks the flags every second and,
 * while EnableReport is true, serializes the matching model and hands it to BIReport, asking for
 * an upload after every run of REPORT_MAX_COUNT reports. TimeCounter's constructor starts that
 * loop, so it begins the first time TimeCounter is initialized.
 */
using MemoSpace.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Recreation.CommonLibrary.EnumFile;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Recreation.CommonLibrary.SDK
{
    /// <summary>
    /// 主要用于数据埋点统计
    /// </summary>
    public class BIDataCounter
    {
        /// <summary>
        /// wifi网络下
        /// p2p data connection time cost
        /// 建链打洞耗时，对应p2p服务端task_token_req時間段
        /// </summary>
        public const string FIELD_DEVICE_CONNECT_DURATION = "device_connect_duration";

        /// <summary>
        /// wifi网络下
        /// the time cost to detect local
        /// 发现设备耗时,对应通知获取DevicesInfo前本机发现阶段
        /// </summary>
        public const string FIELD_LOCAL_DETECT_DURATION = "local_detect_duration";

        /// <summary>
        /// the time cost to get p2p app token
        /// 获取sdk的p2p_token耗时
        /// </summary>
        public const string FIELD_P2P_TOKEN_REQ_DURATION = "p2p_token_req_duration";

        /// <summary>
        /// the time cost to request p2p local tunnel
        /// wifi网络下
        /// 本地打洞,对应p2p的本地打洞
        /// </summary>
        public const string FIELD_LOCAL_TUNNELLD_REQ_DURATION = "local_tunnelld_req_duration";

        /// <summary>
        /// 云数据管道建链耗时,包括getProperty中建链（OC发起）+非NEAR打洞（p2p发起）
        /// wifi/网络获取getProperty("OsLangeage")端侧直接报上来
        /// </summary>
        public const string FIELD_TUNNEL_CREATE_REQ_DURATION = "tunnel_create_req_duration";

        /// <summary>
        /// 上传到服务器之前暂存的上报次数
        /// </summary>
        private const int REPORT_MAX_COUNT = 10;

        /// <summary>
        /// Starts with placeholder values until ReportP2P overwrites the link fields;
        /// ReportHeartBeat copies its version fields from here.
        /// </summary>
        public static BIP2PModel p2pModel = new BIP2PModel()
        {
            IsSuccess = "true",
            NetworkType = "None",
            ConnectType = "none",
            ConnectMode = "LOCAL",
            P2PSdkVersion = 0,
            KeyAppVer = "0.0.0.0",
            KeyPluginVer = "0.0.0.0",
            IsLocalLink = "true"
        };

        /// <summary>
        /// Filled only by ReportHeartBeat and serialized as a whole, with none of the timing
        /// dictionary.
        /// </summary>
        private static BIHeartBeatModel heartBeatModel = new BIHeartBeatModel();

        /// <summary>
        /// Seeded with zeros so that TotalCount's "+=" finds these keys and every P2P report
        /// carries all five fields before they are measured; TotalCount on any key not seeded here
        /// or written earlier throws KeyNotFoundException.
        /// </summary>
        private static ConcurrentDictionary<string, long> data = new ConcurrentDictionary<string, long>(new Dictionary<string, long>()
        {
            {FIELD_DEVICE_CONNECT_DURATION, 0},
            {FIELD_LOCAL_DETECT_DURATION, 0},
            {FIELD_P2P_TOKEN_REQ_DURATION, 0},
            {FIELD_LOCAL_TUNNELLD_REQ_DURATION, 0},
            {FIELD_TUNNEL_CREATE_REQ_DURATION, 0}
        });

        /// <summary>
        /// Pending StartService timing keys in first-in, first-out order, so a stop always pairs
        /// with the oldest outstanding start.
        /// </summary>
        private static ConcurrentQueue<string> startServiceQueue = new ConcurrentQueue<string>();

        /// <summary>
        /// 是否启用上报
        /// </summary>
        public static bool EnableReport { get; set; } = false;


        private static object lockobj = new object();

        /// <summary>
        /// Reports handed to BIReport since the last upload request, counting both report types.
        /// </summary>
        private static int reportCount = 0;

        /// <summary>
        /// Marks P2P data as changed; set by stops and ReportP2P, cleared by the report loop.
        /// </summary>
        private static bool refresh = false;

        /// <summary>
        /// 心跳上报刷新标志位
        /// </summary>
        private static bool heartBeatRefresh = false;

        /// <summary>
        /// 开启/停止StartService接口耗时
        /// </summary>
        /// <param name="startOrStop">true: start false: stop</param>
        /// <param name="success"></param>
        public static void StartServiceCount(bool startOrStop, bool success = true)
        {
            string key = string.Empty;
            if (startOrStop)
            {
                // A timestamp plus a random number keeps overlapping StartService timings from
                // sharing one TimeCounter entry.
                key = string.Concat(StringHelper.TimeStamp(DateTime.Now), "_", new Random().Next());
                startServiceQueue.Enqueue(key);
                TimeCounter.Instance().StartCount(key);
            }
            else
            {
                // A stop with no pending start records nothing and does not set refresh.
                if (startServiceQueue.TryDequeue(out key))
                {
                    // This key is not seeded, so it appears in P2P reports only after the first
                    // completed start/stop pair; later pairs overwrite it.
                    data["start_service_req_duration"] = TimeCounter.Instance().StopCount(key);
                    p2pModel.IsSuccess = success ? "true" : "false";
                    refresh = true;
                }
            }
        }

        /// <summary>
        /// 单次耗时统计
        /// </summary>
        /// <param name="startOrStop"></param>
        /// <param name="field"></param>
        public static void SingleCount(bool startOrStop, string field)
        {
            if (startOrStop)
            {
                TimeCounter.Instance().StartCount(field);
            }
            else
            {
                // Overwrites the field without setting refresh, so the value is sent only when
                // some other call triggers a P2P report; a stop with no matching start stores 0.
                data[field] = TimeCounter.Instance().StopCount(field);
            }
        }

        /// <summary>
        /// 多次耗时统计字段
        /// </summary>
        /// <param name="startOrStop"></param>
        /// <param name="field"></param>
        public static void TotalCount(bool startOrStop, string field)
        {
            if (startOrStop)
            {
                TimeCounter.Instance().StartCount(field);
            }
            else
            {
                // Adds each interval to the running total, for example 300 + 450 = 750 ms after
                // two intervals.
                data[field] += TimeCounter.Instance().StopCount(field);
                refresh = true;
            }
        }

        /// <summary>
        /// 上报P2P数据
        /// </summary>
        /// <param name="success"></param>
        public static void ReportP2P(bool success)
        {
            // Only a Near link counts as local; any other type is reported as KCP.
            bool isLocal = CommonContext.Current.CommunicationType == CommunicationType.Near;
            long duration = data.ContainsKey(FIELD_DEVICE_CONNECT_DURATION) ? data[FIELD_DEVICE_CONNECT_DURATION] : 0;
            p2pModel.IsSuccess = success ? "true" : "false";
            p2pModel.ConnectMode = isLocal ? "LOCAL" : "KCP";
            p2pModel.IsLocalLink = isLocal ? "true" : "false";
            p2pModel.DeviceConnectDuration = duration;
            // Uses the same stored connect duration as the line above, so the level always matches
            // DeviceConnectDuration.
            p2pModel.DurationLevel = GetDurationLevel();
            p2pModel.KeyPhoneOsVer = SystemHelper.GetOSVersion();
            p2pModel.KeyHdcDevUniqueId = CommonContext.Current.HDCConnectInfo.DeviceSN;
            refresh = true;
        }


        /// <summary>
        /// 上报P2P重连数据
        /// </summary>
        /// <param name="success"></param>
        public static void ReportHeartBeat(bool success)
        {
            bool isLocal = CommonContext.Current.CommunicationType == CommunicationType.Near;
            heartBeatModel.IsSuccess = success ? "true" : "false";
            heartBeatModel.NetworkType = isLocal ? "LOCAL" : "KCP";
            heartBeatModel.ConnectType = isLocal ? "LOCAL" : "KCP";
            // For example, a success with a stored connect duration of 8 gives "KCP_3"; a failure
            // gives "KCP_FAIL" whatever the duration.
            heartBeatModel.ConnectMode = success ? "KCP_" + GetDurationLevel() : "KCP_FAIL";
            heartBeatModel.P2PSdkVersion = 0;
            heartBeatModel.KeyAppVer = p2pModel.KeyAppVer;
            heartBeatModel.KeyPluginVer = p2pModel.KeyPluginVer;
            heartBeatModel.IsLocalLink = isLocal ? "true" : "false";
            heartBeatRefresh = true;
        }

        /// <summary>
        /// 开启数据上报线程
        /// </summary>
        public static void StartReportThread()
        {
            // Reporting starts disabled; nothing is sent until a caller sets EnableReport to true.
            EnableReport = false;
            // The loop has no exit and runs for the life of the process.
            Task.Run(() =>
            {
                while (true)
                {
                    if (refresh && EnableReport)
                    {
                        // Clearing the flag before reporting means a change made during the send
                        // triggers another report on the next pass.
                        refresh = false;
                        Report(ReportType.P2P);
                    }
                    if (heartBeatRefresh && EnableReport)
                    {
                        heartBeatRefresh = false;
                        Report(ReportType.HEART_BEAT);
                    }
                    // Any number of flag sets within one second produce a single report.
                    Thread.Sleep(1000);
                }
            });
        }

        /// <summary>
        /// 信令上报
        /// </summary>
        private static void Report(ReportType reportType)
        {
            try
            {
                string json = "{}";
                if (reportType == ReportType.P2P)
                {
                    // Model properties come first; each dictionary entry is then added as a
                    // top-level field, replacing any field with the same name.
                    JObject jo = JObject.FromObject(p2pModel);
                    foreach (var item in data)
                    {
                        jo[item.Key] = item.Value;
                    }
                    json = StringHelper.ToJSON(jo);
                    BIReport.Instance().ReportData("device_remote_connect", json);
                } else if (reportType == ReportType.HEART_BEAT) 
                {
                    json = JsonConvert.SerializeObject(heartBeatModel);
                    BIReport.Instance().ReportData("storage_heartbeat_fail_reconnect", json);
                }

                // The count goes from 0 to 10 over ten reports, so the eleventh report triggers
                // the upload and resets the count to 0. If EnableReport was turned off in the
                // meantime, the count keeps rising instead.
                if (reportCount >= REPORT_MAX_COUNT && EnableReport)
                {
                    reportCount = 0;
                    if (!BIReport.Instance().ReportUpload())
                    {
                        SystemLogHelper.WriteLogInfo("bireport upload failed");
                    }
                }
                else
                {
                    reportCount++;
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged so the loop keeps running; the flag is already cleared,
                // so the failed data waits for the next change.
                SystemLogHelper.WriteLogInfo("bireport report catch except : " + ex.Message);
                return;
            }
        }

        /// <summary>
        /// Stored durations are milliseconds from TimeCounter, so with these bands 2 gives "1", 8
        /// gives "3", 20 gives "4" and 1500 gives "5".
        /// </summary>
        private static String GetDurationLevel()
        {
            long duration = data.ContainsKey(FIELD_DEVICE_CONNECT_DURATION) ? data[FIELD_DEVICE_CONNECT_DURATION] : 0;
            if (duration <= 2) return "1";
            if (duration <= 5) return "2";
            if (duration <= 10) return "3";
            if (duration <= 20) return "4";
            return "5";
        }
    }
}
