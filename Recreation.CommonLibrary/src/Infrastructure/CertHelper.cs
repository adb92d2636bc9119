/*
 * Checks a certificate chain presented by the device (PEM blocks, leaf first) against the CA
 * certificates in a PEM file under the program folder: the chain must build and end in one of
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace Recreation.CommonLibrary.Infrastructure
{
    public class CertHelper
    {
        /// <summary>
        /// Singleline lets the dot span line breaks, and the lazy .*? stops at the first END
        /// marker, so each certificate becomes its own match.
        /// </summary>
        private static readonly Regex PemBlock = new Regex("-----BEGIN CERTIFICATE-----(.*?)-----END CERTIFICATE-----", RegexOptions.Singleline);

        /// <summary>
        /// 校验证书链
        /// </summary>
        /// <param name="chainPem">证书链，叶子证书在前</param>
        /// <param name="caFile">程序目录下的CA证书文件</param>
        public static bool VerifyCertChains(string chainPem, string caFile)
        {
            try
            {
                List<X509Certificate2> chainCerts = ReadPem(chainPem);
                // Leading slashes are trimmed because Path.Combine treats a rooted second part as
                // the whole path and would drop the program folder.
                string caPath = Path.Combine(CommonContext.CommonPathItem.AppRootPath, caFile.TrimStart('\\', '/'));
                List<X509Certificate2> roots = ReadPem(File.ReadAllText(caPath));
                if (chainCerts.Count == 0 || roots.Count == 0)
                {
                    return false;
                }

                using (X509Chain chain = new X509Chain())
                {
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                    // Unknown root authorities are tolerated, so trust rests on the thumbprint
                    // comparison below rather than on the machine store.
                    chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
                    // The certificates after the leaf, plus every CA certificate, are offered as
                    // candidates while the chain is built.
                    chain.ChainPolicy.ExtraStore.AddRange(chainCerts.Skip(1).Concat(roots).ToArray());
                    if (!chain.Build(chainCerts[0]))
                    {
                        return false;
                    }

                    // The last chain element is the root the build ended at; the chain passes only
                    // when that root's thumbprint matches a certificate from the CA file.
                    X509Certificate2 root = chain.ChainElements[chain.ChainElements.Count - 1].Certificate;
                    return roots.Any(ca => string.Equals(ca.Thumbprint, root.Thumbprint, StringComparison.OrdinalIgnoreCase));
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("verify cert chains exception:", ex);
                return false;
            }
        }

        private static List<X509Certificate2> ReadPem(string pem)
        {
            // Whitespace and line breaks inside each block are removed before Base64 decoding, and
            // a null string yields an empty list.
            return PemBlock.Matches(pem ?? string.Empty).Cast<Match>()
                .Select(match => new X509Certificate2(Convert.FromBase64String(Regex.Replace(match.Groups[1].Value, @"\s", string.Empty))))
                .ToList();
        }
    }
}
