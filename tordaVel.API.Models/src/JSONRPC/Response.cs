using Newtonsoft.Json;

namespace tordaVel.API.Models.JSONRPC
{
	/// <summary>
	/// A JSON-RPC 2.0 response: its result, or the error that stopped the call.
	/// </summary>
	public class Response
	{
		[JsonProperty("jsonrpc")]
		public string Version { get; set; }

		/// <summary>
		/// This is object because a JSON-RPC id may be a number, a string or null.
		/// </summary>
		[JsonProperty("id")]
		public object ID { get; set; }

		[JsonProperty("error")]
		public Error Error { get; set; }
	}

	public class Response<T> : Response
	{
		/// <summary>
		/// In JSON-RPC 2.0 a result is present only when Error is absent.
		/// </summary>
		[JsonProperty("result")]
		public T Result { get; set; }

		public static Response<TResult> Deserialize<TResult>(string json, AppType appType, UserAgent userAgent) => Serialiser.Deserialise<Response<TResult>>(json, appType, userAgent);
	}
}
