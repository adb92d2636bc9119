/*
 * Sends a synchronous heartbeat GET to the access service, carrying the session as an ID cookie
 * and the token in a Token header, and returns true only when the server answers with JSON code 0.
 * Alongside the bool it reports expiry through the ref flag isAuthorizationExpired, judged from
 * HTTP status codes or from a caller-supplied list of exception messages.
 */
namespace Recreation.ServiceClientLibrary
{
    using Newtonsoft.Json.Linq;
    using Recreation.CommonLibrary;
    using Recreation.CommonLibrary.EnumFile;
    using Recreation.CommonLibrary.Infrastructure;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;

    public class HDCService
    {
        private const string HeartBeatUrl = "/access/heartBeat";

        /// <summary>
        /// Milliseconds, as HttpWebRequest.Timeout expects; a slower server ends the call in the
        /// catch.
        /// </summary>
        private const int HeartBeatTimeOut = 5000;

        public static bool HeartBeat(string token, string session, List<string> mesgs, ref bool isAuthorizationExpired)
        {
            HttpWebResponse rps = null;
            bool isSuccess = false;

            try
            {
                // Resolves the full address through HttpHelper.GetApiUrl, the same resolver the
                // file service uses.
                var req = (HttpWebRequest)WebRequest.Create(HttpHelper.GetApiUrl(HeartBeatUrl, RequestDataType.JSON));
                req.Method = "Get";
                req.Timeout = HeartBeatTimeOut;
                req.ContentType = "text/html;charset=UTF-8";
                req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                req.Headers.Add(System.Net.HttpRequestHeader.Cookie, "ID=" + session);
                req.Headers.Add("Token", token);

                rps = (HttpWebResponse)req.GetResponse();
                // Success needs both status 200 and a body whose "code" is 0; any other code
                // returns false.
                if (rps != null && rps.StatusCode == HttpStatusCode.OK)
                {
                    using (StreamReader sr = new StreamReader(rps.GetResponseStream()))
                    {
                        if ((int)JToken.Parse(sr.ReadToEnd())["code"] != 0)
                        {
                            isSuccess = false;
                        }
                        else
                        {
                            isSuccess = true;
                        }
                    }
                }

                // Status 401 or 502 marks the authorization as expired; on other paths without an
                // exception, the caller's flag is left as it was.
                if ((rps != null && rps.StatusCode == HttpStatusCode.Unauthorized) || (rps != null && rps.StatusCode == HttpStatusCode.BadGateway))
                {
                    isAuthorizationExpired = true;
                }

                if (rps != null)
                {
                    rps.Close();
                }
            }
            catch (Exception ex)
            {
                // Here expiry depends on the exception message matching one of the caller's mesgs,
                // or on a 502 response already read; every other exception clears the flag.
                if ((ex.Message != null && mesgs.Contains(ex.Message.ToString())) || (rps != null && rps.StatusCode == HttpStatusCode.BadGateway))
                {
                    isAuthorizationExpired = true;
                }
                else
                {
                    isAuthorizationExpired = false;
                }

                isSuccess = false;
                if (rps != null)
                {
                    rps.Close();
                }

                // Errors are logged as info rather than as errors, and the method returns false.
                SystemLogHelper.WriteLogInfo("send hdc connect info error>>" + ex.Message);
            }

            return isSuccess;
        }
    }
}
