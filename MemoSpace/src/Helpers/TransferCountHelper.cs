/*
 * Once StartTimer is called, asks the local sync service every second how many download tasks
 * exist and publishes that number as DownloadCountChangedEvent. The singleton Instance is created
 * lazily under a lock. Ticks arrive on timer threads, so a flag keeps them from overlapping.
 */
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.EntitiesLibrary.Transmit;
using System.Threading;
using System.Timers;

namespace MemoSpace.Helpers
{
    public class TransferCountHelper
    {
        private static TransferCountHelper instance = null;
        private const double TIMER_INTERVAL = 1000;  //1second
        private int busy = 0;
        private System.Timers.Timer timer = null;
        private readonly static object objLock = new object();

        public static TransferCountHelper Instance
        {
            get
            {
                if (instance != null)
                    return instance;

                lock (objLock)
                {
                    if (instance == null)
                        instance = new TransferCountHelper();
                }

                return instance;
            }
        }

        public TransferCountHelper()
        {
            this.timer = new System.Timers.Timer(TIMER_INTERVAL);
            this.timer.Elapsed += Timer_Elapsed;
        }
        public void StartTimer()
        {
            if (!this.timer.Enabled)
            {
                this.timer.Start();
            }
        }

        public void StopTimer()
        {
            if (this.timer.Enabled)
            {
                this.timer.Stop();
            }
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs args)
        {
            // Interlocked.Exchange sets the busy flag and returns its old value. A tick that finds 1
            // returns at once, so a slow pipe call never runs twice in parallel. The flag is
            // cleared after publishing.
            if (Interlocked.Exchange(ref this.busy, 1) != 0)
                return;

            // Published every tick, even when unchanged; a failed query publishes 0.
            int count = this.GetTaskCount(SyncTaskType.Download);
            MainContext.Current.EventAggregator.GetEvent<Events.DownloadCountChangedEvent>().Publish(count);
            Interlocked.Exchange(ref this.busy, 0);
        }
        /// <summary>
        /// 获取上传或者下载的总数量
        /// </summary>
        /// <param name="taskType">1：上传 0：下载</param>
        /// <returns></returns>
        private int GetTaskCount(SyncTaskType taskType)
        {
            int count = 0;
            try
            {
               // Sends the pipe arguments 1 and 16 with the task type's numeric value as text. A
               // missing or non-integer "count" gives 0, and pipe or parse exceptions are logged
               // and also give 0.
               string strJson= IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", (uint)PipeRole.UI, 16u, ((uint)taskType).ToString());
                if (!string.IsNullOrEmpty(strJson))
                {
                    var reply = Newtonsoft.Json.Linq.JToken.Parse(strJson);
                    if (reply.SelectToken("count") == null || !int.TryParse(reply.SelectToken("count").ToString(), out count))
                    {
                        count = 0;
                    }
                }
            }
            catch(System.Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"get syncing count exception:", ex);
            }
            return count;
        }
    }
}
