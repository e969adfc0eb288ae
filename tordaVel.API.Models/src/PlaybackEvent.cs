/*
 * Logs one play of a media item on a device, identified by UDID, with its time and media ID.
 */
using System;

namespace tordaVel.API.Models
{
	public class PlaybackEvent : Model
	{
		/// <summary>
		/// The long ID and the related Media object are tagged for Admin only; the other fields are
		/// tagged for Player as well.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("id")]
		[VisibleTo(AppType.Admin)]
		public long ID { get; set; }

		[Newtonsoft.Json.JsonProperty("udid")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public string UDID { get; set; }

		[Newtonsoft.Json.JsonProperty("timestamp")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public DateTimeOffset Timestamp { get; set; }

		[Newtonsoft.Json.JsonProperty("mediaID")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public string MediaID { get; set; }

		[Newtonsoft.Json.JsonProperty("media")]
		[VisibleTo(AppType.Admin)]
		public AudioMedia Media { get; set; }

		/// <summary>
		/// The relationship name here is "audioMedia", while the Media property's JSON name is
		/// "media".
		/// </summary>
		public static class Relationships
		{
			public const string AudioMedia = "audioMedia";
		}
	}
}
