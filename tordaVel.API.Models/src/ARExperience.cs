using System;
using System.Linq;

using Newtonsoft.Json;

namespace tordaVel.API.Models
{
	/// <summary>
	/// Most members are exposed to the jukebox and admin apps only; Client is the exception.
	/// </summary>
	public class ARExperience : Model
	{
		[JsonProperty("id"), VisibleTo(AppType.Jukebox | AppType.Admin)]
		public int ID { get; set; }

		[JsonProperty("name"), VisibleTo(AppType.Jukebox | AppType.Admin)]
		public string Name { get; set; }

		[JsonProperty("clientID"), VisibleTo(AppType.Jukebox | AppType.Admin)]
		public int ClientID { get; set; }

		/// <summary>
		/// Marked AppType.Any, unlike ClientID beside it, so the nested client object reaches more
		/// app types than its ID does.
		/// </summary>
		[JsonProperty("client"), VisibleTo(AppType.Any)]
		public Client Client { get; set; }

		/// <summary>
		/// The ID of the target (as recognised by the tracking system)
		/// </summary>
		[JsonProperty("targetID"), VisibleTo(AppType.Jukebox | AppType.Admin)]
		public string TargetID { get; set; }

		/// <summary>
		/// The URL of the poster image (image on the physical location itself).
		/// </summary>
		[JsonProperty("posterImageURL"), VisibleTo(AppType.Jukebox | AppType.Admin)]
		public Uri PosterImageURL { get; set; }

		/// <summary>
		/// The URL of the video (located on the physical location).
		/// </summary>
		[JsonProperty("videoURL"), VisibleTo(AppType.Jukebox | AppType.Admin)]
		public Uri VideoURL { get; set; }

		/// <summary>
		/// Health is nested but is not a Model, and every member is admin-only; no ARExperience
		/// property holds one.
		/// </summary>
		public class Health
		{
			/// <summary>
			/// The current state of processing by VuforiaKit, possible values are: Waking, Adding, Processing, Finished
			/// </summary>
			[JsonProperty("arProcessingStatus"), VisibleTo(AppType.Admin)]
			public string ARProcessingStatus { get; set; }

			/// <summary>
			/// A rating from 0 -> 5 correlating to the feature rating of the target present on the experience.
			/// "Bad" = 1 => 0.5 out of 5 stars, "Good" = 2 => 2 stars, "VeryGood" = 3 => 5 stars.
			/// </summary>
			[JsonProperty("arTrackingRating"), VisibleTo(AppType.Admin)]
			public int ARTrackingRating { get; set; }

			/// <summary>
			/// True if the experience is active (has at least one location).
			/// </summary>
			[JsonProperty("arIsActive"), VisibleTo(AppType.Admin)]
			public bool ARIsActive { get; set; }

			/// <summary>
			/// True if videos are accessible from Azure and therefore able to be played.
			/// </summary>
			[JsonProperty("isVideoPlayable"), VisibleTo(AppType.Admin)]
			public bool IsVideoPlayable { get; set; }
		}

		/// <summary>
		/// Relationship keys; Client equals the JSON property name of the Client navigation
		/// property.
		/// </summary>
		public static class Relationships
		{
			public const string Client = "client";
		}
	}
}
