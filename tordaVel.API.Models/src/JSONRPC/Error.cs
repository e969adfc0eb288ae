/*
 * Maps a JSON-RPC error's "code" and "message" fields to these properties.
 */
using Newtonsoft.Json;

namespace tordaVel.API.Models.JSONRPC
{
	public class Error
	{
		[JsonProperty("code")]
		public ErrorCode Code { get; set; }

		[JsonProperty("message")]
		public string Message { get; set; }
	}
}
