/*
 * Builds JSON-RPC 2.0 requests whose IDs come from one static counter shared by the whole process.
 * Serialise passes the request, the app type and the user agent to the serialiser.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json;

namespace tordaVel.API.Models.JSONRPC
{
	/// <summary>
	/// A JSON-RPC 2.0 request, with its parameters by name.
	/// </summary>
	public class Request
	{
		static int lastID;

		public Request(string method)
		{
			Method = method;
			// Interlocked makes concurrent constructions get distinct IDs; the first is 1, since
			// the counter starts at zero.
			ID = Interlocked.Increment(ref lastID);
		}

		[JsonProperty("jsonrpc")]
		public string Version => "2.0";

		[JsonProperty("id")]
		public int ID { get; }

		[JsonProperty("method")]
		public string Method { get; }

		[JsonProperty("params")]
		public Dictionary<string, object> Params { get; set; }

		public Stream Serialise(AppType appType, UserAgent userAgent) => Serialiser.SerialiseToStream(this, appType, userAgent);
	}
}
