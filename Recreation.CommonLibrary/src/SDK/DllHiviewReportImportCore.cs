/*
 * Imports of the report SDK: initialisation with the report configuration, queuing and submitting
 * events, and the AES-GCM block cipher the log uploader encrypts log parts with.
 */
using System.Runtime.InteropServices;

namespace Recreation.CommonLibrary.SDK
{
    public class DllHiviewReportImportCore
    {
        private const string DllName = "HiviewReport.dll";

        /// <summary>
        /// 初始化，非0为成功
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ReportInit(ref ReportConfig config);

        /// <summary>
        /// 上报事件，非0为成功
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ReportOnEvent(ref ReportData data);

        /// <summary>
        /// 提交已缓存的事件，非0为成功
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ReportOnSubmit();

        /// <summary>
        /// AES-GCM加解密(task 1 加密)，填充 output、outLen 和 tag
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AesGcm(ref AesCipher cipher);
    }
}
