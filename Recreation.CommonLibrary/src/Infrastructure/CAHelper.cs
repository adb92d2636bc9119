/*
 * Builds HTTP/1.1 web requests and supplies the TLS certificate check used for HTTPS ones. For an
 * https URL, CAHttpWebRequest installs CheckValidationResult as the ServicePointManager callback,
 * so the check covers later connections in the whole application domain, not just this request.
 * The check first screens the certificate by issuer and host against the connection info held in
 * CommonContext. It then rebuilds the presented chain as PEM text and passes it, with a config
 * path, to CertHelper.VerifyCertChains.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Recreation.CommonLibrary.SDK;

namespace Recreation.CommonLibrary.Infrastructure
{
    public static class CAHelper
    {
        private const string BEGIN_CERTIFICATE = "-----BEGIN CERTIFICATE-----";
        private const string END_CERTIFICATE = "-----END CERTIFICATE-----";

        /// <summary>
        /// Returns null for a null or empty URL. Otherwise it returns a request whose only
        /// per-request setting is the protocol version.
        /// </summary>
        public static HttpWebRequest CAHttpWebRequest(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.ProtocolVersion = HttpVersion.Version11;
            if (url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                // These three settings are static on ServicePointManager, so they stay in force
                // after this call and also reach other requests. TLS 1.2 becomes the only enabled
                // protocol.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            }
            return request;
        }

        public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            //the device's certificate (known by its issuer) is taken at the LAN or the P2P proxy address; any other must name its host
            if (certificate == null || !CompareCertificateIssuer(certificate.Issuer))
            {
                // A sender that is not an HttpWebRequest gives a null host, which CompareAddress
                // treats as a match, so that connection is refused here. A certificate from
                // another issuer at any other host goes on only if there is no name mismatch.
                if (CompareAddress((sender as HttpWebRequest)?.Address.Host) || (errors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
                {
                    return false;
                }
            }
            // The errors flags are read only in the branch above. From here the result is whatever
            // VerifyCertChains returns, and a missing or empty chain is refused.
            if (chain != null && chain.ChainElements != null && chain.ChainElements.Count > 0)
            {
                int len = chain.ChainElements.Count;
                string chainString = string.Empty;
                for (int i = 0; i < len; i++)
                {
                    // Each element becomes one PEM block with its base64 DER on a single line.
                    // Blocks follow chain order, starting from the end certificate, and are joined
                    // by one newline with none trailing, so two elements give six lines.
                    string cert = Convert.ToBase64String(chain.ChainElements[i].Certificate.GetRawCertData());
                    chainString += string.Format("{0}\n{1}\n{2}", BEGIN_CERTIFICATE, cert, END_CERTIFICATE);
                    if (i < len - 1)
                    {
                        chainString += "\n";
                    }
                }

                return CertHelper.VerifyCertChains(chainString, "\\config\\cacert.pem");
            }
            return false;
        }

        /// <summary>
        /// Example: issuer "CN=Dev CA, O=Org" splits to the first part "CN=Dev CA" and the value
        /// "Dev CA". That value must equal CertIssuer exactly, case included. Only the first comma
        /// part is read, and its key name is not checked.
        /// </summary>
        private static bool CompareCertificateIssuer(string issuer)
        {
            if (string.IsNullOrEmpty(issuer))
            {
                return false;
            }
            //读取从登录websever 获取的  证书 认证的内容
            string certIssuer = CommonContext.Current.HDCConnectInfo.CertIssuer;
            string[] issueStrs = issuer.Split(',');
            if (issueStrs == null || issueStrs.Length == 0)
            {
                return false;
            }
            if (issueStrs[0].IndexOf("=") > -1)
            {
                string[] items = issueStrs[0].Split('=');
                if (items.Length > 1 && string.Equals(items[1], certIssuer))
                {
                    return true;
                }
            }
            return false;
        }

       private static bool CompareAddress(string requestIp)
        {
            if (string.IsNullOrEmpty(requestIp) || string.IsNullOrEmpty(CommonContext.Current.HDCConnectInfo.HttpsUrl))
            {
                return true;
            }

            return CommonContext.Current.HDCConnectInfo.HttpsUrl.ToLower().StartsWith("https://" + requestIp);
        }

    }
}
