/*
 * Upload-info reply: one upload target per patch, plus the flag and time echoed back on notify.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MemoSpace.Core
{
	public class PatchUploadInfoResponse : CommonResponse
	{
		[JsonProperty("fileUniqueFlag")]
		public string FileUniqueFlag { get; set; }

		[JsonProperty("currentTime")]
		public string CurrentTime { get; set; }

		[JsonProperty("uploadInfoList")]
		public List<PatchUploadInfo> UploadInfoList { get; set; }
	}
}
