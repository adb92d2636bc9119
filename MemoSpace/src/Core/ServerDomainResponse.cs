/*
 * Domain lookup reply: the host for later requests and their signing token.
 */
using Newtonsoft.Json;

namespace MemoSpace.Core
{
	public class ServerDomainResponse : CommonResponse
	{
		[JsonProperty("serverDomain")]
		public string ServerDomain { get; set; }

		[JsonProperty("accessToken")]
		public string AccessToken { get; set; }
	}
}
