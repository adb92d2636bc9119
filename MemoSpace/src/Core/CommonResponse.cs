/*
 * Reply fields shared by the log service responses; ResponseCode starts at -1, so a reply without
 * resCode never reads as success (0).
 */
using Newtonsoft.Json;

namespace MemoSpace.Core
{
	public class CommonResponse
	{
		[JsonProperty("resCode")]
		public int ResponseCode { get; set; }

		[JsonProperty("reason")]
		public string Reason { get; set; }

		public CommonResponse()
		{
			this.ResponseCode = -1;
		}
	}
}
