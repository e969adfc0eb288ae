/*
 * Links a client to a playlist and, optionally, a channel for a time window, with each link held
 * both as a foreign-key ID and as the related object. AvailableFrom, AvailableTo and ChannelID are
 * nullable, so any of them may be absent.
 */
using System;

using Newtonsoft.Json;

namespace tordaVel.API.Models
{
	/// <summary>
	/// Represents the assignment of a <see cref="Channel"/> to zero-
	/// or-many <see cref="Client"/>(s) owned by a <see cref="ChainCustomer"/>.
	/// </summary>
	public class ChainClientChannel : Model
	{
		[JsonProperty("clientID"), VisibleTo(AppType.Admin)]
		public int ClientID { get; set; }

		[JsonProperty("client"), VisibleTo(AppType.Admin)]
		public Client Client { get; set; }

		[JsonProperty("playlistID"), VisibleTo(AppType.Admin)]
		public int PlaylistID { get; set; }

		[JsonProperty("playlist"), VisibleTo(AppType.Admin)]
		public Playlist Playlist { get; set; }

		[JsonProperty("availableFrom"), VisibleTo(AppType.Admin)]
		public DateTimeOffset? AvailableFrom { get; set; }

		[JsonProperty("availableTo"), VisibleTo(AppType.Admin)]
		public DateTimeOffset? AvailableTo { get; set; }

		[JsonProperty("channel"), VisibleTo(AppType.Admin)]
		public Channel Channel { get; set; }

		[JsonProperty("channelID"), VisibleTo(AppType.Admin)]
		public int? ChannelID { get; set; }

		/// <summary>
		/// These constants match the JSON names of the Playlist and Client properties.
		/// </summary>
		public static class Relationships
		{
			public const string Playlist = "playlist";

			public const string Client = "client";
		}
	}
}
