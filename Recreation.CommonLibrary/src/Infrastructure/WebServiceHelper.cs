/*
 * Client of the update web service: each operation (GetAppUpdateVersion, GetHDCUpdateVersion) is
 * asked with the caller's current version and answers JSON text.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Recreation.CommonLibrary.Infrastructure
{
    public class WebServiceHelper
    {
        /// <summary>
        /// 调用升级服务，返回应答文本
        /// </summary>
        public static async Task<string> UpdateWebServiceAsync(string method, string version)
        {
            HttpWebRequest request = CAHelper.CAHttpWebRequest(HttpHelper.ReturnUpdateBaseUrl() + method + "?version=" + HttpHelper.UrlEncode(version));
            request.Method = "GET";
            using (WebResponse response = await request.GetResponseAsync())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return await reader.ReadToEndAsync();
            }
        }
    }
}
