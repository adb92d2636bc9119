/*
 * Counts packets received and sent between timer ticks. Once StartTimer is called, it logs both
 * counts every ten seconds and resets them. Callers report traffic through IncreaseRecvCount and
 * IncreaseSendCount, while the Elapsed handler reads the same fields on a timer thread. A window
 * with at least one received packet publishes ResetHeartBeatRetryEvent, so a silent window
 * publishes nothing.
 */
using Prism.Events;
using System;
using System.Timers;

namespace MemoSpace.Helpers
{
    public class PacketStatisticsHelper
    {
        private static PacketStatisticsHelper instance = null;

        private const Double TIMER_INTERNAL = 10000; //10 seconds
        private static readonly object objLock = new object();
        private ulong recvCount = 0;
        private ulong sendCount = 0;
        private System.Timers.Timer statisticsPackageTimer = null;

        public static PacketStatisticsHelper Instance
        {
            // Double-checked lock. The unlocked read skips locking once the instance exists. The
            // second check inside the lock stops two threads that both saw null from creating two
            // instances.
            get
            {
                if (instance != null)
                    return instance;

                lock (objLock)
                {
                    if (instance == null)
                        instance = new PacketStatisticsHelper();
                }

                return instance;
            }
        }
        public PacketStatisticsHelper()
        {
            this.statisticsPackageTimer = new Timer();
            this.statisticsPackageTimer.Interval = TIMER_INTERNAL;
            this.statisticsPackageTimer.Elapsed += StatisticsPackageTimer_Elapsed;
        }

        private void StatisticsPackageTimer_Elapsed(object sender, ElapsedEventArgs args)
        {
            // Counts are copied first so the log shows the numbers that drove the decision. For
            // example, recv 3 and send 5 publishes the event and logs 3 and 5.
            var recvPacketCount = this.recvCount;
            var sendPacketCount = this.sendCount;

            if (recvPacketCount > 0)
            {
                this.recvCount = 0;
                MainContext.Current.EventAggregator.GetEvent<Events.ResetHeartBeatRetryEvent>().Publish();
            }

            this.sendCount = 0;
            Recreation.CommonLibrary.SystemLogHelper.WriteKcpInfo($"recv package from remote：{recvPacketCount}，send package from client：{sendPacketCount}");
        }

        public void IncreaseRecvCount()
        {
            this.recvCount++;
        }

        public void IncreaseSendCount()
        {
            this.sendCount++;
        }

        public void StartTimer()
        {
            if (!this.statisticsPackageTimer.Enabled)
                this.statisticsPackageTimer.Start();
        }

        public void StopTimer()
        {
            if (this.statisticsPackageTimer.Enabled)
                this.statisticsPackageTimer.Stop();
        }
    }
}
