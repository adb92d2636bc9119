/*
 * Uploads a log file to a remote log service, with StartUploadAsync running the steps in order.
 * First it asks the fixed host for a server domain and access token. Next it splits the file into
 * encrypted patch files and requests upload targets for them. Then it sends each patch to the URL,
 * method and headers the server returned, and finally it reports success. The single instance
 * holds one LogUploadInfo whose fields carry state from step to step. The first request is signed
 * with initKey and the later ones with the returned access token.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CommonLibrary.SDK;
using Recreation.EntitiesLibrary.App;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace MemoSpace.Core
{
	public class LogUploader
	{
		/// <summary>
		/// Returns the cached instance if set; otherwise builds one under objLock and caches it.
		/// </summary>
		public static LogUploader Instance()
		{
			LogUploader result;
			if (LogUploader.logUploader != null)
			{
				result = LogUploader.logUploader;
			}
			else
			{
				lock (LogUploader.objLock)
				{
					LogUploader.logUploader = new LogUploader();
				}
				result = LogUploader.logUploader;
			}
			return result;
		}

		private LogUploader()
		{
			// The upload info is filled in before the key is loaded, so it exists even when key
			// loading throws.
			this.CreateLogUploadInfo();
			try
			{
				KeyStore.InitReadFileFromAsset(RootKeyFourthConstants.GetFourthRootKey(), RootKeyFourthConstants.GetFourthNewRootKey());
				// If anything here throws, initKey stays null and every later StartUploadAsync
				// call returns false at once.
				this.initKey = KeyStore.getHiViewSecret();
				// The refresh runs in the background after initKey has been read, so it does not
				// change the key this instance already holds.
				Task.Run(delegate()
				{
					KeyStore.RefreshKey();
				});
			}
			catch (Exception)
			{
				SystemLogHelper.WriteErrorInfo("get hiview key failed.");
			}
		}

		private void CreateLogUploadInfo()
		{
			this.logUploadInfo = new LogUploadInfo();
			this.logUploadInfo.AppID = APP_ID;
			this.logUploadInfo.EMUIVersion = "EMUI6.0";
			this.logUploadInfo.OSVersion = "Win10";
			this.logUploadInfo.CountryCode = CHINA_CODE;
			this.logUploadInfo.RomVersion = "v100f252";
			this.logUploadInfo.Model = "MHA-AL00";
			// Uses the connected device's serial when connect info exists, and "MemoPC" when it
			// does not.
			this.logUploadInfo.SN = ((CommonContext.Current.HDCConnectInfo == null) ? "MemoPC" : CommonContext.Current.HDCConnectInfo.DeviceSN);
			// Placeholder only; StartUploadAsync replaces it with the domain returned by
			// GetServerDomain before any later request.
			this.logUploadInfo.ServerDomain = "https://logs.upload.example";
			this.logUploadInfo.LogType = 0;
		}

		/// <summary>
		/// Returns false without network work when the path is null, no key was loaded, or the file
		/// does not exist. After the domain lookup, every branch calls CleanFiles, which deletes
		/// the source log file as well as its patches, even when the upload succeeds.
		/// </summary>
		public async Task<bool> StartUploadAsync(string filePath)
		{
			bool result;
			if (filePath == null || this.initKey == null || !File.Exists(filePath))
			{
				result = false;
			}
			else
			{
				this.logUploadInfo.LogFile = new FileInfo(filePath);
				ServerDomainResponse serverDomainResp = await this.GetServerDomain(this.logUploadInfo);
				if (serverDomainResp != null && serverDomainResp.ResponseCode == CODE_SUCCESS)
				{
					this.logUploadInfo.ServerDomain = PROTOCOL + serverDomainResp.ServerDomain;
					this.logUploadInfo.AccessToken = serverDomainResp.AccessToken;
					PatchUploadInfoResponse uploadInfoResp = await this.GetUploadInfo(this.logUploadInfo);
					// Patches are matched to upload targets by index, so the server must return
					// exactly one entry per local patch; any other count aborts the upload.
					if (uploadInfoResp == null || uploadInfoResp.UploadInfoList == null || uploadInfoResp.UploadInfoList.Count != this.logUploadInfo.FileHashList.Count)
					{
						SystemLogHelper.WriteLogInfo("getup load info failed with resean :" + ((uploadInfoResp != null) ? uploadInfoResp.Reason : null));
						this.CleanFiles(this.logUploadInfo);
						result = false;
					}
					else
					{
						result = await this.UploadAndNotify(this.logUploadInfo, uploadInfoResp);
						this.CleanFiles(this.logUploadInfo);
					}
				}
				else
				{
					SystemLogHelper.WriteLogInfo("get  server domain failed : " + ((serverDomainResp != null) ? serverDomainResp.Reason : null));
					this.CleanFiles(this.logUploadInfo);
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// The only request signed with initKey, since no access token exists yet; its body is just
		/// the common device fields.
		/// </summary>
		private async Task<ServerDomainResponse> GetServerDomain(LogUploadInfo logUploadInfo)
		{
			logUploadInfo.RequestUrl = string.Format("{0}{1}?appID={2}", PROTOCOL + SERVERE_DOMAIN, REQ_DOMAIN_URL, logUploadInfo.AppID);
			string queryString = this.JsonToUrlString(logUploadInfo.GetCommonParam());
			string authorication = SecretHelper.GetAuthorication(logUploadInfo.AppID, REQ_DOMAIN_URL, queryString, this.initKey);
			return await this.Request<ServerDomainResponse>(logUploadInfo.RequestUrl, queryString, authorication);
		}

		/// <summary>
		/// Creates a fresh random key and IV, splits and encrypts the file, and then asks the
		/// server where to put each patch. The request sends the original file size, the per-patch
		/// encrypted hashes and sizes, and the key material the server needs to decrypt.
		/// </summary>
		private async Task<PatchUploadInfoResponse> GetUploadInfo(LogUploadInfo logUploadInfo)
		{
			logUploadInfo.RequestUrl = string.Format("{0}{1}?appID={2}", logUploadInfo.ServerDomain, REQ_UPLOAD_URL, logUploadInfo.AppID);
			// Each value is the first 16 characters of a random string, used as text, so the key
			// and IV are the UTF-8 bytes of 16 characters.
			AesCipher aesCipher = new AesCipher
			{
				key = SecretHelper.RandomKey().Substring(0, 16),
				iv = SecretHelper.RandomBase64String().Substring(0, 16)
			};
			// Must run before the reads below, because it sets Policy and FileHashList for this
			// file.
			this.SplitLogFile(logUploadInfo, aesCipher);
			JObject uploadParam = logUploadInfo.GetCommonParam();
			uploadParam["logType"] = logUploadInfo.LogType;
			// JsonToUrlString does not encode values, so fields that may hold reserved characters
			// are URL-encoded here first.
			uploadParam["fileName"] = HttpUtility.UrlEncode(logUploadInfo.LogFile.Name);
			uploadParam["fileSize"] = logUploadInfo.LogFile.Length;
			JArray patchArray = new JArray();
			foreach (PatchUploadInfo patchUploadInfo in logUploadInfo.FileHashList)
			{
				JObject patch = new JObject();
				patch["fileMd5"] = patchUploadInfo.FileMd5;
				patch["fileSha256"] = patchUploadInfo.FileSha256;
				patch["fileSize"] = patchUploadInfo.FileSize;
				patchArray.Add(patch);
			}
			uploadParam["policy"] = "uploadperiod=2";
			uploadParam["fileHashList"] = StringHelper.ToJSON(patchArray);
			JObject encryptKey = new JObject();
			// The key, IV and algorithm name are each sent as Base64 of their UTF-8 text, wrapped
			// in JSON that is then URL-encoded.
			encryptKey["algorithm"] = Convert.ToBase64String(Encoding.UTF8.GetBytes("AES/GCM/NoPadding"));
			encryptKey["key"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(aesCipher.key));
			encryptKey["iv"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(aesCipher.iv));
			uploadParam["encryptKey"] = HttpUtility.UrlEncode(StringHelper.ToJSON(encryptKey));
			uploadParam["patchSize"] = logUploadInfo.Policy.PatchSize;
			uploadParam["patchNum"] = logUploadInfo.Policy.PatchNum;
			uploadParam["patchVer"] = logUploadInfo.Policy.PatchVer;
			string body;
			// The same string is both signed and sent, so the signature covers exactly the bytes
			// in the body.
			string queryString = body = this.JsonToUrlString(uploadParam);
			string authorication = SecretHelper.GetAuthorication(logUploadInfo.AppID, REQ_UPLOAD_URL, body, logUploadInfo.AccessToken);
			return await this.Request<PatchUploadInfoResponse>(logUploadInfo.RequestUrl, queryString, authorication);
		}

		/// <summary>
		/// Copies each local patch path into the server's upload entry with the same index before
		/// uploading. It then reports success only when every patch is uploaded and the notify call
		/// returns code 0.
		/// </summary>
		private async Task<bool> UploadAndNotify(LogUploadInfo logUploadInfo, PatchUploadInfoResponse patchUploadInfo)
		{
			int i = 0;
			while (i < logUploadInfo.FileHashList.Count)
			{
				patchUploadInfo.UploadInfoList[i].FilePath = logUploadInfo.FileHashList[i].FilePath;
				i++;
			}
			bool result;
			if (await this.UploadFiles(patchUploadInfo.UploadInfoList))
			{
				CommonResponse response = await this.NotifyUploadSuccess(logUploadInfo, patchUploadInfo);
				if (response == null || response.ResponseCode != CODE_SUCCESS)
				{
					SystemLogHelper.WriteLogInfo("notify upload success async failed with resean :" + ((response != null) ? response.Reason : null));
					// CleanFiles runs again in StartUploadAsync; the existence checks there make
					// the second call harmless.
					this.CleanFiles(logUploadInfo);
					return false;
				}
				SystemLogHelper.WriteLogInfo("log upload success");
				result = true;
			}
			else
			{
				SystemLogHelper.WriteLogInfo("patch upload failed.");
				this.CleanFiles(logUploadInfo);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Uploads patches one at a time and stops at the first exception, returning false; an
		/// empty or null list also returns false.
		/// </summary>
		private async Task<bool> UploadFiles(List<PatchUploadInfo> uploadFiles)
		{
			bool result;
			if (uploadFiles == null || uploadFiles.Count == 0)
			{
				result = false;
			}
			else
			{
				bool isAllUpload = true;
				foreach (PatchUploadInfo uploadInfo in uploadFiles)
				{
					try
					{
						HttpWebRequest request = this.CreateUploadRequest(uploadInfo);
						if (request == null)
						{
							return false;
						}
						// The whole patch file is written as the body, and ContentLength comes
						// from the server's headers, so that length must match the file on disk.
						Stream requestStream = request.GetRequestStream();
						byte[] bytesArray = File.ReadAllBytes(uploadInfo.FilePath);
						requestStream.Write(bytesArray, 0, bytesArray.Length);
						requestStream.Close();
						using (StreamReader readerFromStream = new StreamReader((await request.GetResponseAsync() as HttpWebResponse).GetResponseStream(), Encoding.UTF8))
						{
							string responseFromServer = readerFromStream.ReadToEnd();
							SystemLogHelper.WriteLogInfo("upload " + uploadInfo.ObjectId + ":" + responseFromServer);
						}
					}
					catch (Exception ex)
					{
						SystemLogHelper.WriteErrorInfo("upload files exception: " + ex.ToString());
						isAllUpload = false;
						break;
					}
				}
				result = isAllUpload;
			}
			return result;
		}

		/// <summary>
		/// Builds one patch request from the server-supplied URL, method and headers, and copies
		/// those values across unchanged. Returns null only for a null entry.
		/// </summary>
		private HttpWebRequest CreateUploadRequest(PatchUploadInfo uploadInfo)
		{
			HttpWebRequest uploadRequest = null;
			HttpWebRequest result;
			if (uploadInfo == null)
			{
				result = uploadRequest;
			}
			else
			{
				uploadRequest = (WebRequest.Create(uploadInfo.UploadUrl) as HttpWebRequest);
				uploadRequest.ProtocolVersion = HttpVersion.Version11;
				// Redirects are not followed, so a redirect response is handled like any other
				// non-success response.
				uploadRequest.AllowAutoRedirect = false;
				string certPath = AppDomain.CurrentDomain.BaseDirectory + CERT_PATH;
				// When the PEM file exists under the app base directory, it is attached as a
				// client certificate and the custom server check below is installed.
				// ServicePointManager settings apply process-wide, not just to this request.
				if (File.Exists(certPath))
				{
					uploadRequest.ClientCertificates.Add(new X509Certificate(certPath));
					ServicePointManager.ServerCertificateValidationCallback = ((object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) => LogUploader.ValidateServerCertificate(certificate, sslPolicyErrors, certPath));
					ServicePointManager.Expect100Continue = true;
				}
				uploadRequest.Method = uploadInfo.UploadMethod;
				uploadRequest.Timeout = TIME_OUT;
				uploadRequest.ReadWriteTimeout = TIME_OUT;
				// Values such as the content hash and date are used exactly as the server gave
				// them.
				uploadRequest.ContentLength = uploadInfo.UploadHeaders.ContentLength;
				uploadRequest.ContentType = uploadInfo.UploadHeaders.ContentType;
				uploadRequest.Host = uploadInfo.UploadHeaders.Host;
				uploadRequest.UserAgent = uploadInfo.UploadHeaders.UserAgent;
				uploadRequest.Headers.Add("Authorization", uploadInfo.UploadHeaders.Authorization);
				uploadRequest.Headers.Add("x-amz-content-sha256", uploadInfo.UploadHeaders.ContentSha256);
				uploadRequest.Headers.Add("x-amz-date", uploadInfo.UploadHeaders.Date);
				uploadRequest.Headers.Add("Content-MD5", uploadInfo.UploadHeaders.ContentMD5);
				result = uploadRequest;
			}
			return result;
		}

		/// <summary>
		/// Accepts a server certificate with no errors. Otherwise it accepts one only if the sole
		/// error is a chain error and a chain built with the configured PEM as an extra store ends
		/// at that PEM. For example, a server certificate whose root is missing from the machine
		/// store passes only if that root is the bundled PEM.
		/// </summary>
		private static bool ValidateServerCertificate(X509Certificate certificate, SslPolicyErrors sslPolicyErrors, string certPath)
		{
			if (sslPolicyErrors == SslPolicyErrors.None)
			{
				return true;
			}
			// Masks out RemoteCertificateChainErrors; any other error left over, such as a name
			// mismatch, rejects the certificate outright.
			if (certificate == null || (sslPolicyErrors & ~SslPolicyErrors.RemoteCertificateChainErrors) != SslPolicyErrors.None)
			{
				return false;
			}
			try
			{
				X509Certificate2 caCert = new X509Certificate2(certPath);
				X509Chain customChain = new X509Chain();
				// Revocation is not checked and an unknown root is allowed, so the thumbprint
				// comparison below is the real anchor test.
				customChain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
				customChain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
				customChain.ChainPolicy.ExtraStore.Add(caCert);
				if (!customChain.Build(new X509Certificate2(certificate)))
				{
					return false;
				}
				// The last chain element is the root; it must be the very certificate loaded from
				// certPath.
				X509ChainElement root = customChain.ChainElements[customChain.ChainElements.Count - 1];
				return root.Certificate.Thumbprint == caCert.Thumbprint;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Final step: reports the server's file flag and time back to the notify endpoint, signed
		/// with the access token.
		/// </summary>
		private async Task<CommonResponse> NotifyUploadSuccess(LogUploadInfo logUploadInfo, PatchUploadInfoResponse patchUploadInfo)
		{
			JObject uploadParam = logUploadInfo.GetCommonParam();
			uploadParam["fileUniqueFlag"] = patchUploadInfo.FileUniqueFlag;
			uploadParam["uploadTime"] = patchUploadInfo.CurrentTime;
			logUploadInfo.RequestUrl = string.Format("{0}{1}?appID={2}", logUploadInfo.ServerDomain, REQ_NOTIFY_URL, logUploadInfo.AppID);
			string queryString = this.JsonToUrlString(uploadParam);
			string authorication = SecretHelper.GetAuthorication(logUploadInfo.AppID, REQ_NOTIFY_URL, queryString, logUploadInfo.AccessToken);
			return await this.Request<CommonResponse>(logUploadInfo.RequestUrl, queryString, authorication);
		}

		/// <summary>
		/// Cuts the log file into PatchNum slices of up to PatchSize bytes, encrypts each one and
		/// writes it beside the source file as "&lt;name&gt;_&lt;i&gt;&lt;ext&gt;", for example
		/// "a.log" to "a.log_0.log". Each slice's hashes and encrypted size are recorded in
		/// FileHashList in slice order. Exceptions are logged, not rethrown.
		/// </summary>
		private void SplitLogFile(LogUploadInfo logUploadInfo, AesCipher aesCipher)
		{
			if (logUploadInfo.LogFile.Exists)
			{
				try
				{
					FileInfo sourceFile = logUploadInfo.LogFile;
					PatchPolicy patchPolicy = PatchPolicy.Default();
					// Sizes the slices from the file length; see PatchPolicy.SetByFileSize for
					// worked numbers.
					patchPolicy.SetByFileSize(sourceFile.Length);
					logUploadInfo.Policy = patchPolicy;
					byte[] totalInputBytes = File.ReadAllBytes(logUploadInfo.LogFile.FullName);
					logUploadInfo.FileHashList = new List<PatchUploadInfo>((int)patchPolicy.PatchNum);
					int i = 0;
					while (i < patchPolicy.PatchNum)
					{
						long patchOffset = i * patchPolicy.PatchSize;
						// Every slice is PatchSize bytes except the last, which takes whatever
						// remains.
						long patchLength = (sourceFile.Length - patchOffset > patchPolicy.PatchSize) ? patchPolicy.PatchSize : (sourceFile.Length - patchOffset);
						byte[] input = new byte[patchLength];
						Array.Copy(totalInputBytes, i * patchPolicy.PatchSize, input, 0L, patchLength);
						byte[] encryptBytes = this.EncryptBytes(aesCipher, input);
						string fileName = string.Format("{0}\\{1}_{2}{3}", new object[]
						{
							sourceFile.Directory.FullName,
							sourceFile.Name,
							i,
							sourceFile.Extension
						});
						File.WriteAllBytes(fileName, encryptBytes);
						PatchUploadInfo patchUploadInfo = new PatchUploadInfo();
						// Hashes and size describe the encrypted bytes that are actually uploaded,
						// not the plain slice.
						patchUploadInfo.FileMd5 = SecretHelper.ByteToHexString(System.Security.Cryptography.MD5.Create().ComputeHash(encryptBytes));
						patchUploadInfo.FileSha256 = SecretHelper.ByteToHexString(System.Security.Cryptography.SHA256.Create().ComputeHash(encryptBytes));
						patchUploadInfo.FileSize = encryptBytes.Length;
						patchUploadInfo.FilePath = fileName;
						logUploadInfo.FileHashList.Add(patchUploadInfo);
						i++;
					}
				}
				catch (Exception ex)
				{
					SystemLogHelper.WriteErrorInfo("split log file exception: " + ex.ToString());
				}
			}
		}

		/// <summary>
		/// Deletes the source log file and any patch files that still exist; missing files are
		/// skipped, so repeated calls do no harm.
		/// </summary>
		private void CleanFiles(LogUploadInfo logUploadInfo)
		{
			if (logUploadInfo.LogFile != null && logUploadInfo.LogFile.Exists)
			{
				logUploadInfo.LogFile.Delete();
			}
			if (logUploadInfo.FileHashList != null && logUploadInfo.FileHashList.Count > 0)
			{
				foreach (PatchUploadInfo patchUploadInfo in logUploadInfo.FileHashList)
				{
					if (File.Exists(patchUploadInfo.FilePath))
					{
						File.Delete(patchUploadInfo.FilePath);
					}
				}
			}
		}

		/// <summary>
		/// Joins "key=value" pairs with "&amp;" in the JObject's insertion order and leaves values
		/// unencoded, e.g. {"model":"X","osVersion":"Win10"} becomes "model=X&amp;osVersion=Win10".
		/// </summary>
		private string JsonToUrlString(JObject json)
		{
			List<string> parms = new List<string>();
			foreach (KeyValuePair<string, JToken> keyValue in json)
			{
				parms.Add(keyValue.Key + "=" + keyValue.Value);
			}
			return string.Join("&", parms);
		}

		/// <summary>
		/// POSTs the body as form data and deserializes the JSON reply into T. Any exception,
		/// including network, TLS or parse failures, is logged and yields default(T), which is null
		/// for the response classes; callers test for null before reading ResponseCode.
		/// </summary>
		private async Task<T> Request<T>(string url, string body, string authorization)
		{
			T result;
			try
			{
				HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
				request.Method = "POST";
				request.Timeout = TIME_OUT;
				request.ReadWriteTimeout = TIME_OUT;
				request.ContentType = "application/x-www-form-urlencoded";
				request.Headers.Add("Charset", "UTF-8");
				request.Headers.Add("Authorization", authorization);
				string certPath = AppDomain.CurrentDomain.BaseDirectory + CERT_PATH;
				if (File.Exists(certPath))
				{
					request.ClientCertificates.Add(new X509Certificate(certPath));
					ServicePointManager.ServerCertificateValidationCallback = ((object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) => LogUploader.ValidateServerCertificate(certificate, sslPolicyErrors, certPath));
					ServicePointManager.Expect100Continue = true;
				}
				Stream requestStream = request.GetRequestStream();
				byte[] bodyBytes = Encoding.UTF8.GetBytes(body);
				requestStream.Write(bodyBytes, 0, bodyBytes.Length);
				requestStream.Close();
				using (StreamReader readerFromStream = new StreamReader((await request.GetResponseAsync() as HttpWebResponse).GetResponseStream(), Encoding.UTF8))
				{
					string responseFromServer = readerFromStream.ReadToEnd();
					result = JObject.Parse(responseFromServer).ToObject<T>();
				}
			}
			catch (Exception ex)
			{
				SystemLogHelper.WriteErrorInfo("log requst exception: " + ex.ToString());
				result = default(T);
			}
			return result;
		}

		/// <summary>
		/// Encrypts the input in chunks of up to 1024 bytes through the native AesGcm call, and
		/// writes each chunk's output followed by its 16-byte tag. A 2500-byte slice gives chunks
		/// of 1024, 1024 and 452 bytes and output of 1040 + 1040 + 468 = 2548 bytes. A chunk whose
		/// call throws is logged and left out.
		/// </summary>
		private byte[] EncryptBytes(AesCipher aesCipher, byte[] input)
		{
			aesCipher.task = TASK_ENCRYPT;
			MemoryStream ms = new MemoryStream();
			int dataLength = input.Length;
			int dataSize = AES_DATA_SIZE;
			for (int len = 0; len < dataLength; len += dataSize)
			{
				// Only the last chunk can be short, so dataSize is reduced once and the loop then
				// ends.
				if (dataLength - len < dataSize)
				{
					dataSize = dataLength - len;
				}
				try
				{
					// The native input buffer is always 1024 bytes; dataLen tells the call how
					// many of them are real data.
					aesCipher.input = new byte[AES_DATA_SIZE];
					Array.Copy(input, len, aesCipher.input, 0, dataSize);
					aesCipher.dataLen = dataSize;
					DllHiviewReportImportCore.AesGcm(ref aesCipher);
					byte[] retBytes = new byte[dataSize + AES_TAG_SIZE];
					Array.Copy(aesCipher.output, 0, retBytes, 0, aesCipher.outLen);
					Array.Copy(aesCipher.tag, 0, retBytes, aesCipher.outLen, AES_TAG_SIZE);
					ms.Write(retBytes, 0, retBytes.Length);
				}
				catch (Exception ex)
				{
					SystemLogHelper.WriteErrorInfo("encrypt or decrypt bytes exception:" + ex.ToString());
				}
			}
			byte[] ret = ms.ToArray();
			ms.Close();
			return ret;
		}

		private const string REQ_DOMAIN_URL = "/v2/getServerDomain";

		private const string REQ_UPLOAD_URL = "/v2/getUploadInfo";

		private const string REQ_UPLOAD_NEW_URL = "/v2/getNewUploadInfo";

		private const string REQ_NOTIFY_URL = "/v2/notifyUploadSucc";

		private const int CODE_SUCCESS = 0;

		private const int TASK_ENCRYPT = 1;

		private const int TASK_DECRYPT = 0;

		private const string APP_ID = "YOUR_APP_ID";

		private const string CHINA_CODE = "460";

		private const string CERT_PATH = "/config/cacert_log.pem";

		private const string PROTOCOL = "https://";

		/// <summary>
		/// Milliseconds (20 s), used for both the connect and the read/write timeouts.
		/// </summary>
		private const int TIME_OUT = 20000;

		private const string SERVERE_DOMAIN = "logs.upload.example";

		private const long PATCH_SIZE = 102400L;

		/// <summary>
		/// Plaintext chunk length for each native AES-GCM call.
		/// </summary>
		private const int AES_DATA_SIZE = 1024;

		/// <summary>
		/// Tag bytes appended after each encrypted chunk.
		/// </summary>
		private const int AES_TAG_SIZE = 16;

		private static LogUploader logUploader;

		/// <summary>
		/// One shared upload state, overwritten by each StartUploadAsync call.
		/// </summary>
		private LogUploadInfo logUploadInfo;

		/// <summary>
		/// Signing key for the domain request; null when key loading failed, which blocks every
		/// upload.
		/// </summary>
		private string initKey;

		private static object objLock = new object();
	}
}
