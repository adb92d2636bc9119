/*
 * HTTP access to the device and to the cloud services. Device paths are relative to a base address
 * chosen by the request's data type: control requests (JSON, API, Http, Hdc, LocalConnectUrlAuth)
 * go to the device's http(s) address with the session cookie and token, data requests (JsonData,
 * File, ImagePath, StreamData, HdcUpload) to its data address with the data session and token.
 * Through the P2P tunnel (RemoteInternet) those bases are the local proxy's addresses. The cloud
 * base address is read from memosystem.ini ([server] cloudUrl) in DBAppSettingPath.
 */
using Newtonsoft.Json;
using Recreation.CommonLibrary.EnumFile;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Recreation.CommonLibrary.Infrastructure
{
    /// <summary>
    /// Static helpers for the device and cloud services. Every request here is built by
    /// CAHelper.CAHttpWebRequest, and the JSON calls share Send and ReadResponse, so a change there
    /// affects every JSON GET and POST.
    /// </summary>
    public class HttpHelper
    {
        /// <summary>
        /// Used when memosystem.ini is missing or has no cloudUrl value.
        /// </summary>
        private const string DefaultCloudUrl = "https://cloud.memospace.example/";

        /// <summary>
        /// In milliseconds, i.e. 30 seconds, set as Timeout on every request this class builds.
        /// </summary>
        private const int RequestTimeout = 30000;

        #region address

        public static string GetHttpAddress()
        {
            // In remote mode both http getters return the same local proxy address, so the
            // safe-mode choice in GetApiUrl makes no difference there. The same holds for the two
            // data getters.
            return IsRemote() ? CommonContext.Current.LocalHttpUrl : CommonContext.Current.HDCConnectInfo.HttpUrl;
        }

        public static string GetHttpsAddress()
        {
            return IsRemote() ? CommonContext.Current.LocalHttpUrl : CommonContext.Current.HDCConnectInfo.HttpsUrl;
        }

        public static string GetDataHttpAddress()
        {
            return IsRemote() ? CommonContext.Current.LocalDataUrl : CommonContext.Current.HDCConnectInfo.DataHttpUrl;
        }

        public static string GetDataHttpsAddress()
        {
            return IsRemote() ? CommonContext.Current.LocalDataUrl : CommonContext.Current.HDCConnectInfo.DataHttpsUrl;
        }

        /// <summary>
        /// 设备接口地址；已是完整地址时原样返回
        /// </summary>
        public static string GetApiUrl(string path, RequestDataType dataType = RequestDataType.JSON)
        {
            // A full URL is returned unchanged, so callers may pass absolute addresses;
            // CreateDeviceRequest still adds the session cookie and token to such a URL.
            if (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                return path;
            }

            // SafeMode picks https or http, and IsDataChannel picks the control or data base,
            // which gives four possible bases.
            bool safe = CommonContext.Current.HDCConnectInfo.SafeMode == (int)SafeMode.Safe;
            string baseUrl = IsDataChannel(dataType)
                ? (safe ? GetDataHttpsAddress() : GetDataHttpAddress())
                : (safe ? GetHttpsAddress() : GetHttpAddress());
            return (baseUrl ?? string.Empty).TrimEnd('/') + "/" + path.TrimStart('/');
        }

        public static string UrlEncode(string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }

        private static bool IsRemote()
        {
            return CommonContext.Current.CommunicationType == CommunicationType.RemoteInternet;
        }

        private static bool IsDataChannel(RequestDataType dataType)
        {
            return dataType == RequestDataType.JsonData || dataType == RequestDataType.File || dataType == RequestDataType.ImagePath
                || dataType == RequestDataType.StreamData || dataType == RequestDataType.HdcUpload;
        }

        #endregion

        #region cloud

        /// <summary>
        /// 云服务地址，以 / 结尾
        /// </summary>
        private static string CloudUrl()
        {
            // The file is read on every call, so a changed cloudUrl takes effect on the next
            // request without a restart.
            string ini = Path.Combine(CommonContext.CommonPathItem.DBAppSettingPath, "memosystem.ini");
            string url = File.Exists(ini) ? WindowsAPIHelper.ReadIniString("server", "cloudUrl", ini) : string.Empty;
            url = string.IsNullOrEmpty(url) ? DefaultCloudUrl : url;
            // A trailing slash is ensured, so the fixed suffixes appended by the Return methods
            // always start a new path segment instead of running into the last one.
            return url.EndsWith("/") ? url : url + "/";
        }

        public static string ReturnPrivacyUrl()
        {
            return CloudUrl();
        }

        public static string ReturnUpdateBaseUrl()
        {
            return CloudUrl() + "update/";
        }

        public static string ReturnUserAgreementUrl()
        {
            return CloudUrl() + "legal/user-agreement";
        }

        public static string ReturnPrivacyAgreementUrl()
        {
            return CloudUrl() + "legal/privacy-statement";
        }

        public static string ReturnPersonalListUrl()
        {
            return CloudUrl() + "legal/personal-information";
        }

        /// <summary>
        /// 隐私协议服务：action 以查询参数传递
        /// </summary>
        public static T HttpPrivacyPostRequestAsync<T>(string url, string action, string json)
        {
            // The action is escaped with Uri.EscapeDataString and sent as the only query
            // parameter, and the JSON goes in the body. Unlike device requests, no session cookie
            // or token is added.
            HttpWebRequest request = CAHelper.CAHttpWebRequest(url + "?action=" + UrlEncode(action));
            // Blocks the calling thread until the async send completes; an HTTP error status is
            // logged and gives default(T).
            return Send<T>(request, "POST", json).GetAwaiter().GetResult();
        }

        #endregion

        #region device

        public static Task<T> HttpGetRequestAsync<T>(string url, RequestDataType dataType = RequestDataType.JSON)
        {
            return HttpGetRequestAsync<T>(url, null, dataType);
        }

        public static Task<T> HttpGetRequestAsync<T>(string url, Dictionary<string, object> headers, RequestDataType dataType = RequestDataType.JSON)
        {
            // Caller headers are applied after the cookie and token, so a "Token" or "Cookie" key
            // in headers replaces them.
            HttpWebRequest request = CreateDeviceRequest(url, dataType);
            AddHeaders(request, headers);
            return Send<T>(request, "GET", null);
        }

        public static Task<T> HttpGetRecycleRequestAsync<T>(string url, RequestDataType dataType = RequestDataType.JSON)
        {
            return HttpGetRequestAsync<T>(url, null, dataType);
        }

        public static Task<T> HttpGet<T>(string url, RequestDataType dataType = RequestDataType.JSON)
        {
            return HttpGetRequestAsync<T>(url, null, dataType);
        }

        public static Task<T> HttpPostRequestAsync<T>(string url, string json, RequestDataType dataType = RequestDataType.JSON)
        {
            return Send<T>(CreateDeviceRequest(url, dataType), "POST", json);
        }

        public static Task<T> HttpPostRequestAsync<T>(string url, string json, Dictionary<string, string> headers, RequestDataType dataType = RequestDataType.JSON)
        {
            HttpWebRequest request = CreateDeviceRequest(url, dataType);
            // Assigned through the indexer, so a key matching Cookie or Token replaces the value
            // set by CreateDeviceRequest. headers is required here, because a null dictionary
            // throws when enumerated.
            foreach (KeyValuePair<string, string> header in headers)
            {
                request.Headers[header.Key] = header.Value;
            }

            return Send<T>(request, "POST", json);
        }

        /// <summary>
        /// 下载：返回响应本身，由调用方读取；非2xx时抛出 WebException
        /// </summary>
        public static T HttpDownGetRequest<T>(string url, Dictionary<string, object> headers, RequestDataType dataType, long range) where T : WebResponse
        {
            // The URL is built from the data type like the other calls, but no session cookie or
            // token is added; any authentication must come through headers.
            HttpWebRequest request = CAHelper.CAHttpWebRequest(GetApiUrl(url, dataType));
            request.Method = "GET";
            request.Timeout = RequestTimeout;
            AddHeaders(request, headers);
            // A positive range adds a Range header asking for bytes from that offset to the end,
            // so a download can be resumed. A range of 0 or less requests the whole resource.
            if (range > 0)
            {
                request.AddRange(range);
            }

            // The response is not disposed here; the caller owns it and must close it to release
            // the connection.
            return (T)request.GetResponse();
        }

        /// <summary>
        /// 上传一个分块
        /// </summary>
        public static T UploadPostAsync<T>(string url, byte[] buffer, Dictionary<string, object> headers, RequestDataType dataType)
        {
            HttpWebRequest request = CAHelper.CAHttpWebRequest(GetApiUrl(url, dataType));
            request.Method = "POST";
            request.Timeout = RequestTimeout;
            request.ContentType = "application/octet-stream";
            AddHeaders(request, headers);
            // The whole chunk is written synchronously. The chunk's Content-Range, if any, comes
            // from headers through AddHeaders.
            using (Stream body = request.GetRequestStream())
            {
                body.Write(buffer, 0, buffer.Length);
            }

            // Unlike Send, an error status is not caught, so GetResponse throws a WebException to
            // the caller.
            return ReadResponse<T>((HttpWebResponse)request.GetResponse());
        }

        /// <summary>
        /// 设备请求：控制通道带 session/token，数据通道带 data session/token
        /// </summary>
        private static HttpWebRequest CreateDeviceRequest(string url, RequestDataType dataType)
        {
            // The data type picks both the base address and which session/token pair is sent.
            HttpWebRequest request = CAHelper.CAHttpWebRequest(GetApiUrl(url, dataType));
            HDCConnectInfoModel info = CommonContext.Current.HDCConnectInfo;
            bool data = IsDataChannel(dataType);
            // The session is sent as a cookie named ID; for example, Session "abc" gives the
            // header "Cookie: ID=abc".
            request.Headers[HttpRequestHeader.Cookie] = "ID=" + (data ? info.DataSession : info.Session);
            request.Headers["Token"] = data ? info.DataToken : info.Token;
            return request;
        }

        #endregion

        /// <summary>
        /// A null dictionary adds nothing. Values go through Convert.ToString, so a null value
        /// becomes an empty string.
        /// </summary>
        private static void AddHeaders(HttpWebRequest request, Dictionary<string, object> headers)
        {
            if (headers == null)
            {
                return;
            }

            foreach (KeyValuePair<string, object> header in headers)
            {
                // Content-Range is added with Add. Every other key goes through the indexer, which
                // replaces any value already set for that key.
                if (string.Equals(header.Key, "Content-Range", StringComparison.OrdinalIgnoreCase))
                {
                    request.Headers.Add(header.Key, Convert.ToString(header.Value));
                }
                else
                {
                    request.Headers[header.Key] = Convert.ToString(header.Value);
                }
            }
        }

        /// <summary>
        /// Shared by all JSON GET and POST calls: it sets the method and timeout, writes a UTF-8
        /// JSON body when json is not null, then deserializes the reply.
        /// </summary>
        private static async Task<T> Send<T>(HttpWebRequest request, string method, string json)
        {
            request.Method = method;
            request.Timeout = RequestTimeout;
            // GET callers pass null, so no body or content type is sent. An empty string still
            // sets the JSON content type and sends a zero-length body.
            if (json != null)
            {
                byte[] body = Encoding.UTF8.GetBytes(json);
                request.ContentType = "application/json;charset=UTF-8";
                using (Stream stream = await request.GetRequestStreamAsync().ConfigureAwait(false))
                {
                    stream.Write(body, 0, body.Length);
                }
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)await request.GetResponseAsync().ConfigureAwait(false);
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse)
            {
                // Only failures that carry an HTTP response, i.e. error statuses, are caught here.
                // Timeouts and connection failures have no response and still throw to the caller.
                SystemLogHelper.WriteLogInfo(string.Format("http {0} {1} returned {2}", method, request.RequestUri.AbsolutePath, (int)((HttpWebResponse)ex.Response).StatusCode));
                // The error response is closed so its connection is released; the caller gets
                // default(T), e.g. null for a reference type.
                ex.Response.Close();
                return default(T);
            }

            return ReadResponse<T>(response);
        }

        /// <summary>
        /// Disposes the response after reading its whole body as UTF-8 text and deserializing it
        /// with Newtonsoft.Json.
        /// </summary>
        private static T ReadResponse<T>(HttpWebResponse response)
        {
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
        }
    }
}
