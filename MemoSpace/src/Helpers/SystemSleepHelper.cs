/*
 * Keeps the system awake while files are being synced, and lets it sleep again afterwards.
 */
using System.Runtime.InteropServices;

namespace MemoSpace.Helpers
{
    public class SystemSleepHelper
    {
        private const uint ES_CONTINUOUS = 0x80000000;
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private const uint ES_DISPLAY_REQUIRED = 0x00000002;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint flags);

        /// <summary>
        /// 阻止系统休眠，keepDisplayOn 时也保持屏幕常亮
        /// </summary>
        public static void PreventSystemSleep(bool keepDisplayOn)
        {
            SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED | (keepDisplayOn ? ES_DISPLAY_REQUIRED : 0));
        }

        /// <summary>
        /// 恢复系统休眠
        /// </summary>
        public static void RestoreSystemSleep()
        {
            SetThreadExecutionState(ES_CONTINUOUS);
        }
    }
}
