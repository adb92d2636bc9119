/*
 * Binds StartIpcServer from MemoSeverReceive.dll, which takes a pipe name and a
 * GetTranSyncCallback and returns a bool.
 */
using System.Runtime.InteropServices;

namespace Recreation.CommonLibrary.SDK
{
    public class DllSyncAccountImportCore
    {
        [DllImport("MemoSeverReceive.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool StartIpcServer(string serverPipeName, GetTranSyncCallback strData);

    }


}
