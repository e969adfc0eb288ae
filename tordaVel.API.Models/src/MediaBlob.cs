/*
 * Carries an uploaded media item's kind, MIME content type and raw bytes, with every field tagged
 * for the Admin app type only.
 */
using System;

namespace tordaVel.API.Models
{
	public class MediaBlob : Model
	{
		[Newtonsoft.Json.JsonProperty("type")]
		[VisibleTo(AppType.Admin)]
		public MediaBlobType Type { get; set; }

		[Newtonsoft.Json.JsonProperty("contentType")]
		[VisibleTo(AppType.Admin)]
		public string ContentType { get; set; }

		[Newtonsoft.Json.JsonProperty("data")]
		[VisibleTo(AppType.Admin)]
		public byte[] Data { get; set; }
	}
}
