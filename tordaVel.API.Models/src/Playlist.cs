/*
 * Describes a playlist that belongs to a channel or to a client, with an availability window,
 * intended duration, approval flag and two computed values. ID and Name are tagged for Player,
 * PublicWebsite, Admin and Task; most other properties are tagged for Admin only.
 */
using System;

namespace tordaVel.API.Models
{
	public class Playlist : Model
	{
		[Newtonsoft.Json.JsonProperty("id")]
		[VisibleTo(AppType.Player | AppType.PublicWebsite | AppType.Admin | AppType.Task)]
		public int ID { get; set; }

		[Newtonsoft.Json.JsonProperty("channelID")]
		[VisibleTo(AppType.Admin)]
		public int? ChannelID { get; set; }

		[Newtonsoft.Json.JsonProperty("channel")]
		[VisibleTo(AppType.Admin)]
		public Channel Channel { get; set; }

		[Newtonsoft.Json.JsonProperty("name")]
		[VisibleTo(AppType.Player | AppType.PublicWebsite | AppType.Admin | AppType.Task)]
		public string Name { get; set; }

		/// <summary>
		/// A client playlist uses its bare name. Otherwise the channel name is put in front: "Rock"
		/// and "Hits" give "Rock Hits", or "[No Channel] Hits" when no Channel is loaded. A null
		/// ClientID does not count as greater than 0.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("categorisedName")]
		[VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string CategorisedName => this.ClientID > 0 ? this.Name : (this.Channel?.Name ?? "[No Channel]") + " " + this.Name;

		[Newtonsoft.Json.JsonProperty("clientID")]
		[VisibleTo(AppType.Admin)]
		public int? ClientID { get; set; }

		[Newtonsoft.Json.JsonProperty("availableFrom")]
		[VisibleTo(AppType.Admin)]
		public DateTimeOffset? AvailableFrom { get; set; }

		[Newtonsoft.Json.JsonProperty("availableTo")]
		[VisibleTo(AppType.Admin)]
		public DateTimeOffset? AvailableTo { get; set; }

		[Newtonsoft.Json.JsonProperty("intendedDuration")]
		[VisibleTo(AppType.Admin)]
		public int? IntendedDuration { get; set; }

		[Newtonsoft.Json.JsonProperty("amendmentMessage")]
		[VisibleTo(AppType.Admin)]
		public string AmendmentMessage { get; set; }

		/// <summary>
		/// True only when AvailableFrom is set and ChannelID or ClientID is positive. A null ID
		/// counts as false, so a playlist with neither ID reports false.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("hasBeenProcessed")]
		[VisibleTo(AppType.Admin)]
		public bool HasBeenProcessed => this.AvailableFrom.HasValue && (this.ChannelID > 0 || this.ClientID > 0);

		[Newtonsoft.Json.JsonProperty("isApproved")]
		[VisibleTo(AppType.Admin)]
		public bool IsApproved { get; set; }

		[Newtonsoft.Json.JsonProperty("isChannel")]
		[VisibleTo(AppType.Admin)]
		public bool IsChannel { get; set; }

		public static class Relationships
		{
			public const string Channel = "channel";
		}
	}
}
