/*
 * Carries the state of one log upload: device description fields, the source file, the server
 * domain and token, the patch list and the patch policy. LogUploader fills it step by step and
 * reads it back in later steps. GetCommonParam supplies the device fields that start every request
 * body.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;

namespace MemoSpace.Core
{
	public class LogUploadInfo
	{
		public FileInfo LogFile { get; set; }

		public string CountryCode { get; set; }

		public string EMUIVersion { get; set; }

		public string Model { get; set; }

		public string OSVersion { get; set; }

		public string RomVersion { get; set; }

		public string SN { get; set; }

		public int LogType { get; set; }

		public string AppID { get; set; }

		public string InitKey { get; set; }

		public string ServerDomain { get; set; }

		public string AccessToken { get; set; }

		public string RequestUrl { get; set; }

		public List<PatchUploadInfo> FileHashList { get; set; }

		public PatchPolicy Policy { get; set; }

		/// <summary>
		/// The raw SN never appears here; it is sent as the lowercase hex SHA-256 of its UTF-8
		/// bytes under "shaSN".
		/// </summary>
		public JObject GetCommonParam()
		{
			return new JObject
			{
				{
					"shaSN",
					SecretHelper.SHA256Encrypt(this.SN)
				},
				{
					"model",
					this.Model
				},
				{
					"romVersion",
					this.RomVersion
				},
				{
					"emuiVersion",
					this.EMUIVersion
				},
				{
					"osVersion",
					this.OSVersion
				},
				{
					"countryCode",
					this.CountryCode
				}
			};
		}
	}
}
