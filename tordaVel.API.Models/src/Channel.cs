using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
	/// <summary>
	/// Represents a collection of <see cref="Playlist"/>s assigned to Stores upon which
	/// background music playback subscription fees are charged and eventually collected
	/// by #tordaVel License on behalf of a <see cref="Rights.Society"/> to distribute
	/// royalties to the <see cref="Song"/> rights holders.
	/// 
	/// A <see cref="Channel"/> may also be purchased by the Store on an individual basis.
	/// </summary>
	public class Channel : Model
	{
		/// <summary>
		/// Name, description and royalty type reach the public website; AdminName, subscription
		/// regions, sort order, availability and playlist are admin-only.
		/// </summary>
		[JsonProperty("id"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public int ID { get; set; }

		[JsonProperty("name"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string Name { get; set; }

		[JsonProperty("adminName"), VisibleTo(AppType.Admin)]
		public string AdminName { get; set; }

		[JsonProperty("description"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string Description { get; set; }

		[JsonProperty("royaltyType"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public RoyaltyType RoyaltyType { get; set; }

		[JsonProperty("subscriptionRegions"), VisibleTo(AppType.Admin)]
		public IEnumerable<SubscriptionRegion> SubscriptionRegions { get; set; }

		/// <summary>
		/// The order index of the channel (as a proxy for popularity).
		/// </summary>
		[JsonProperty("sortOrder"), VisibleTo(AppType.Admin)]
		public float SortOrder { get; set; }

		[JsonProperty("availableFrom"), VisibleTo(AppType.Admin)]
		public DateTimeOffset? AvailableFrom { get; set; }

		[JsonProperty("availableTo"), VisibleTo(AppType.Admin)]
		public DateTimeOffset? AvailableTo { get; set; }

		/// <summary>
		/// The default playlist of this channel.
		/// Must be marked on the /v2/channels endpoint.
		/// </summary>
		/// <remarks>
		/// This model has no ID to the playlist for legacy usage reasons.
		/// The playlist is related to this channel via the is_default column on the table; and related in 
		/// DataAccess.SelectRelatedPlaylist method override.
		/// </remarks>
		[JsonProperty("playlist"), VisibleTo(AppType.Admin)]
		public Playlist Playlist { get; set; }

        /// <summary>
        /// Playlist is the only relationship key. With no playlist ID on this model, the playlist
        /// is resolved through its default flag, as the remarks on Playlist describe.
        /// </summary>
        public static class Relationships
		{
			public const string Playlist = "playlist";
		}
	}
}
