using System.Runtime.InteropServices;

namespace Recreation.CommonLibrary.SDK
{
    public class DllMemoSpaceSecUtilsImportCore
    { 

        /// <summary>
        /// 验证文件
        /// </summary>
        /// <param name="fullName">文件完全路径</param>
        /// <param name="signIss">文件颁发者，如果为空，将不进行匹配</param>
        /// <param name="thumb">文件证书指纹，如果为空，将不进行匹配</param>
        /// <returns>如果验证成功返回true，否则返回false</returns>
        /// <example>bool result = ValidDigitalSignFile(fullName);</example>
        [DllImport("SecUtils.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern bool ValidDigitalSignFile(string fullName, string signIss, string thumb);

    }

}
