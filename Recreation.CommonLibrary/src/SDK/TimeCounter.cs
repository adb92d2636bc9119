/*
 * Times named events with one shared instance. StartCount stores the current time under a name in
 * a thread-safe map. StopCount returns the whole milliseconds since then and removes the entry.
 * Names are shared by all callers, so starting a name again restarts its clock.
 */
using System;
using System.Collections.Concurrent;

namespace Recreation.CommonLibrary.SDK
{
    /// <summary>
    /// 时间计数
    /// </summary>
    public class TimeCounter
    {

        private static TimeCounter timeCounter = new TimeCounter();

        /// <summary>
        /// 事件耗时map
        /// </summary>
        private ConcurrentDictionary<string, DateTime> eventMap = new ConcurrentDictionary<string, DateTime>();

        public static TimeCounter Instance()
        {
            return timeCounter;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        private TimeCounter()
        {
            // Constructing the single instance starts BIDataCounter's endless report loop.
            BIDataCounter.StartReportThread();
        }

        /// <summary>
        /// 开始计数
        /// </summary>
        /// <param name="eventName"></param>
        public void StartCount(string eventName)
        {
            if (String.IsNullOrEmpty(eventName))
            {
                return;
            }
            try
            {
                // Overwrites any earlier start time for the same name.
                eventMap[eventName] = DateTime.Now;
            }
            catch (Exception)
            {
            }
            return;
        }

        /// <summary>
        /// 停止计数
        /// </summary>
        /// <param name="eventName"></param>
        /// <returns></returns>
        public long StopCount(string eventName)
        {
            try
            {
                // Any exception here, such as from a null name, turns into a result of 0.
                return Count(eventName, true);
            }
            catch (Exception)
            {
            }
            return 0;
        }

        public long Count(string eventName, bool stop)
        {
            // A name with no start gives 0, so a stop without a start records zero.
            if (!eventMap.ContainsKey(eventName))
            {
                return 0;
            }
            DateTime currTime = DateTime.Now;
            DateTime startTime;
            // If another thread removed the entry after the check above, the start is taken as now
            // and the result is 0.
            if (eventMap.TryGetValue(eventName, out startTime) == false)
            {
                startTime = currTime;
            }
            if (stop)
            {
                // With stop false the entry stays, so the elapsed time can be read again later.
                eventMap.TryRemove(eventName, out startTime);
            }
            //获取时间差
            TimeSpan ts = currTime - startTime;
            // The cast truncates, so 1234.7 ms becomes 1234.
            return (long)ts.TotalMilliseconds;
        }
    }
}
