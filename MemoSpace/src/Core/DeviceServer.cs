/*
 * Polls the connected device for disk usage and publishes the result to
 * MainContext.Current.DeviceInfo. A lazily created shared instance owns a 30-second timer. Start
 * enables the timer and, if the heartbeat reports a connection, fetches once at once on a
 * background task; Stop disables the timer. Both fetch paths set UsedSize to the sum of the three
 * usage figures before publishing.
 */
using System;
using System.Threading.Tasks;
using Prism.Mvvm;
using Recreation.CommonLibrary;
using Recreation.EntitiesLibrary.Device;
using Recreation.ServiceClientLibrary;
namespace MemoSpace.Core
{
    public class DeviceServer : BindableBase
    {

        /// <summary>
        /// 守护进程
        /// </summary>
        private static DeviceServer server;
        private static object lockObj = new object();
        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once an instance exists, and
        /// the inner test stops two threads that both saw null from each creating one.
        /// </summary>
        public static DeviceServer Instance
        {
            get
            {
                if (server is null)
                {
                    lock (lockObj)
                    {
                        if (server is null)
                        {
                            server = new DeviceServer();
                        }
                    }
                }
                return server;
            }

        }

        private long totalSize;
        public long TotalSize
        {
            get { return totalSize; }
            set { totalSize = value; RaisePropertyChanged(); }
        }
        private long usedSize;
        public long UsedSize
        {
            get { return usedSize; }
            set { usedSize = value; RaisePropertyChanged(); }
        }
        private long singleUsage;
        public long SingleUsage
        {
            get { return singleUsage; }
            set { singleUsage = value; RaisePropertyChanged(); }
        }
        private long membersUsage;
        public long MembersUsage
        {
            get { return membersUsage; }
            set { membersUsage = value; RaisePropertyChanged(); }
        }
        private long publicUsage;
        public long PublicUsage
        {
            get { return publicUsage; }
            set { publicUsage = value; RaisePropertyChanged(); }
        }
        /// <summary>
        /// Timer intervals are in milliseconds, so this gives a 30-second polling period.
        /// </summary>
        private const double DeviceInterval = 30 * 1000;
        private System.Timers.Timer deviceTimer;

        /// <summary>
        /// Only wires the handler; nothing fires until Start enables the timer.
        /// </summary>
        public DeviceServer()
        {
            deviceTimer = new System.Timers.Timer(DeviceInterval);
            deviceTimer.Elapsed += DeviceTimer_Elapsed;
        }

        private bool isRunning;

        public void Start()
        {
            // Repeated Start calls return early without restarting anything.
            if (isRunning) { return; }
            isRunning = true;
            StartTimer();
         
            // The timer's first tick comes only after 30 seconds, so this fetch fills DeviceInfo
            // right away when a device is already connected.
            if (HeartBeatServer.Instance.IsDeviceConnected)
            {
                Task.Factory.StartNew(async () =>
                { 
                    var info = await DeviceHDCService.Instance.DiskBasicDeviceInfo();
                    if (info is not null)
                    {
                        // For example, user 10, members 5 and public 3 give UsedSize 18.
                        info.UsedSize = info.UserUsage + info.MembersUsage + info.PublicUsage;
                        MainContext.Current.DeviceInfo = info;
                    }
                });               
            }

        }

        /// <summary>
        /// While disconnected each tick returns early but the timer keeps running, so polling
        /// resumes once the connection returns.
        /// </summary>
        private async void DeviceTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs args)
        {
            if (!HeartBeatServer.Instance.IsDeviceConnected)
            {
                return;
            }
            try
            {
                var info = await DeviceHDCService.Instance.DiskBasicDeviceInfo();
                if (info is not null)
                {
                    info.UsedSize = info.UserUsage + info.MembersUsage + info.PublicUsage;
                    MainContext.Current.DeviceInfo = info;
                }

            }
            catch (Exception ex)
            {
                // Errors are logged here so they do not escape this async void handler.
                SystemLogHelper.WriteErrorInfo("query device disk info exception", ex);
            }
        }

        public void Stop()
        {

            // Stop mirrors Start, so calling it when not running does nothing.
            if (!isRunning) { return; }
            isRunning = false;
            StopTimer();
        }

        private void StartTimer()
        {
            if (!deviceTimer.Enabled)
            {
                deviceTimer.Start();
            }
        }
        private void StopTimer()
        {
            if (deviceTimer.Enabled)
            {
                deviceTimer.Stop();
            }
        }

       
    }
}
