/*
 * Builds download requests for the device and returns the raw stream response wrapped with a
 * status code, so callers read the body themselves. HDCDownLoad takes the path, query values,
 * session cookie, token and range from its request object. HDCDownLoadAgreement instead reads the
 * cookie and token from the shared CommonContext connection info and passes 0 as the range. Both
 * turn a WebException into a code rather than throwing it.
 */
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.EntitiesLibrary.App;
using Recreation.EntitiesLibrary.Transmit.Down;
using System.Collections.Generic;
using System.Net;

namespace Recreation.ServiceClientLibrary
{
    public class DownHDCService
    {
        private static DownHDCService _instance;
        public static DownHDCService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DownHDCService();
                }
                return _instance;

            }
        }

        /// <summary>
        /// HDC下载集合
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public HDCResponseMessageEntity<WebResponse> HDCDownLoad(DownRequest data)
        {
            HDCResponseMessageEntity<WebResponse> result = new HDCResponseMessageEntity<WebResponse>();
            try
            {

                // FilePath is appended directly after "download", so it must supply its own
                // leading slash: for example "/a/b.mp4" gives "download/a/b.mp4".
                string url = "download" + data.FilePath;
                // A path that already has a query string gets the extra parameters joined with "&"
                // instead of a second "?": "/x?id=1" becomes "download/x?id=1&fileVer=...".
                if (data.FilePath.Contains("?"))
                {
                    url += string.Format("&fileVer={0}&service={1}&type={2}&category={3}&usb={4}", data.FileVer, data.Service, data.Type, data.Category, data.Usb);
                }
                else
                {
                    url += string.Format("?fileVer={0}&service={1}&type={2}&category={3}&usb={4}", data.FileVer, data.Service, data.Type, data.Category, data.Usb);
                }

                Dictionary<string, object> dict = new Dictionary<string, object>();
                // Each header is added only when its value is non-empty, and the cookie is sent as
                // an ID=<session> pair.
                if (!string.IsNullOrEmpty(data.Cookie))
                {
                    dict.Add("Cookie", "ID=" + data.Cookie);
                }
                if (!string.IsNullOrEmpty(data.Token))
                {
                    dict.Add("Token", data.Token);
                }
                // data.Range goes to HttpHelper together with the headers, and the stream data
                // type asks for the response itself rather than parsed JSON.
                result.Data = HttpHelper.HttpDownGetRequest<WebResponse>(url, dict, RequestDataType.StreamData, data.Range);
                // Code 0 marks success, and Des stays unset in that case.
                result.Code = 0;
                return result;
            }
            catch (WebException ex)
            {
                WebResponse webRespone = ex.Response;
                // The as-cast filters out non-HTTP responses, because only an HttpWebResponse
                // carries a status code and description.
                if (webRespone != null && (webRespone as HttpWebResponse) != null)
                {
                    HttpWebResponse errorResponse = webRespone as HttpWebResponse;
                    result.Code = (long) errorResponse.StatusCode;
                    result.Des = errorResponse.StatusDescription;
                }
                else
                {
                    // When no HTTP response arrived, for example on a timeout or refused
                    // connection, the failure is reported as 504 with the exception text.
                    // Exceptions other than WebException still reach the caller.
                    result.Code = (long)HttpStatusCode.GatewayTimeout;
                    result.Des = ex.Message;
                }
                return result;
            }

        }




        /// <summary>
        /// HDC下载版权协议
        /// </summary>
        /// <returns></returns>
        public HDCResponseMessageEntity<WebResponse> HDCDownLoadAgreement()
        {
            HDCResponseMessageEntity<WebResponse> result = new HDCResponseMessageEntity<WebResponse>();
            try
            {
                // The page path is fixed and gets no "download" prefix.
                string url = "/html/copyright.html?usb=true";
                Dictionary<string, object> dict = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(CommonContext.Current.HDCConnectInfo.DataSession))
                {
                    dict.Add("Cookie", "ID=" +CommonContext.Current.HDCConnectInfo.DataSession);
                }
                if (!string.IsNullOrEmpty(CommonContext.Current.HDCConnectInfo.DataToken))
                {
                    dict.Add("Token", CommonContext.Current.HDCConnectInfo.DataToken);
                }
                result.Data = HttpHelper.HttpDownGetRequest<WebResponse>(url, dict, RequestDataType.StreamData, 0);
                result.Code = 0;
                return result;
            }
            catch (WebException ex)
            {
                WebResponse webRespone = ex.Response;
                if (webRespone != null && (webRespone as HttpWebResponse) != null)
                {
                    HttpWebResponse errorResponse = webRespone as HttpWebResponse;
                    result.Code = (long)errorResponse.StatusCode;
                    result.Des = errorResponse.StatusDescription;
                }
                else
                {
                    result.Code = (long)HttpStatusCode.GatewayTimeout;
                    result.Des = ex.Message;
                }
                return result;
            }

        }
    }
}
