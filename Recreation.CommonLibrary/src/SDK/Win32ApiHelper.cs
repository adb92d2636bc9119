/*
 * Finds the top-level window of a process by its pid and shows or hides windows through user32
 * calls. Each pid-to-handle result is cached in a static Hashtable. A cached handle is reused
 * while IsWindow accepts it, and otherwise EnumWindows runs again with the pid passed through
 * lParam.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;


namespace Recreation.CommonLibrary.SDK
{
    public class Win32ApiHelper
    {
        /// <summary>
        /// The lParam argument carries the target pid from GetCurrentWindowHandle into the
        /// callback.
        /// </summary>
        public delegate bool WNDENUMPROC(nint hwnd, uint lParam);
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool EnumWindows(WNDENUMPROC lpEnumFunc, uint lParam);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern nint GetParent(nint hWnd);

        [DllImport("user32.dll")]
        internal static extern uint GetWindowThreadProcessId(nint hWnd, ref uint lpdwProcessId);

        [DllImport("user32.dll")]
        internal static extern bool IsWindow(nint hWnd);

        [DllImport("kernel32.dll")]
        internal static extern void SetLastError(uint dwErrCode);

        [DllImport("user32.dll")]
        internal static extern bool ShowWindow(nint hWnd, uint cmdShow);

        [DllImport("user32.dll")]
        internal static extern bool SetForegroundWindow(nint hWnd);

        public const int SW_HIDE = 0;
        public const int SW_SHOWNORMAL = 1;
        public const int SW_SHOWMINIMIZED = 2;
        public const int SW_SHOWMAXIMIZED = 3;
        public const int SW_SHOWNOACTIVATE = 4;
        public const int SW_SHOW = 5;
        public const int SW_MINIMIZE = 6;
        public const int SW_SHOWMINNOACTIVE = 7;
        public const int SW_SHOWNA = 8;
        public const int SW_RESTORE = 9;
        public const int SW_SHOWDEFAULT = 10;
        public const int SW_FORCEMINIMIZE = 11;

        /// <summary>
        /// Maps a uint pid to an nint handle. Both the writer and the readers use uint keys, so
        /// lookups match.
        /// </summary>
        private static Hashtable processWnd = null;
        static Win32ApiHelper()
        {
            if (processWnd == null)
            {
                processWnd = new Hashtable();
            }
        }

        public static IntPtr GetCurrentWindowHandle(uint uiPid)
        {
            var wHandle = IntPtr.Zero;
            var hWnd = processWnd[uiPid];

            if (hWnd != null)
            {
                wHandle = (IntPtr)hWnd;

                // A stale handle, such as one whose window has closed, is dropped, and the windows
                // are enumerated again.
                if (wHandle != IntPtr.Zero && IsWindow(wHandle))
                {
                    return wHandle;
                }

                wHandle = IntPtr.Zero;
            }

            // EnumWindows returns false when the callback stops it, and the callback clears the
            // last error on a match. So false with error 0 means found, and true means no window
            // matched and the result stays zero.
            if (!EnumWindows(EnumWindowsProc, uiPid))
            {
                if (Marshal.GetLastWin32Error() == 0)
                {
                    hWnd = processWnd[uiPid];

                    if (hWnd != null)
                    {
                        wHandle = (IntPtr)hWnd;
                    }
                }
            }

            return wHandle;
        }

        private static bool EnumWindowsProc(nint hwnd, uint lParam)
        {
            // Only windows without a parent are considered.
            if (GetParent(hwnd) == IntPtr.Zero)
            {
                uint pid = 0;
                // Each top-level window adds 10 ms, so 200 windows cost about 2 s.
                Thread.Sleep(10);
                GetWindowThreadProcessId(hwnd, ref pid);
                if (pid == lParam)
                {
                    processWnd[pid] = hwnd;
                    SetLastError(0);
                    // Returning false stops the enumeration at the first match.
                    return false;
                }
            }

            return true;
        }

        public static void ShowAPP(nint hWnd, uint showType = SW_SHOW)
        {
            if (hWnd == IntPtr.Zero)
            {
                return;
            }

            // The window is shown first and then brought to the foreground.
            ShowWindow(hWnd, showType);
            SetForegroundWindow(hWnd);
        }

        public static void HideWindowFun(nint hWnd, uint showType = SW_HIDE)
        {
            if (hWnd == IntPtr.Zero)
            {
                return;
            }

            ShowWindow(hWnd, showType);
        }
    }
}
