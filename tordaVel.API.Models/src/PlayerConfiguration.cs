/*
 * Per-client settings for the player app: boolean feature switches, a credential cache limit in
 * days, advertisement and recurrent playlist frequencies, audio compressor settings and a playback
 * schedule. Every property except ClientID is tagged for both Player and Admin. On a new instance
 * every switch is false, the integers are 0, and the array and schedule are null until assigned.
 */
namespace tordaVel.API.Models
{
	public class PlayerConfiguration : Model
	{
		/// <summary>
		/// Tagged for Admin alone, unlike every other property in this class.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("clientID")]
		[VisibleTo(AppType.Admin)]
		public int ClientID { get; set; }

		/// <summary>
		/// An integer count of days, 0 on a new instance.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("maximumUserCredentialsCacheDays")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public int MaximumUserCredentialsCacheDays { get; set; }

		[Newtonsoft.Json.JsonProperty("createPlaylistsEnabled")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public bool CreatePlaylistsEnabled { get; set; }

		[Newtonsoft.Json.JsonProperty("importLibrarySongsEnabled")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public bool ImportLibrarySongsEnabled { get; set; }

		[Newtonsoft.Json.JsonProperty("importLibraryPlaylistsEnabled")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public bool ImportLibraryPlaylistsEnabled { get; set; }

		[Newtonsoft.Json.JsonProperty("songFavouritingEnabled")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public bool SongFavouritingEnabled { get; set; }

		[Newtonsoft.Json.JsonProperty("songBlockingEnabled")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public bool SongBlockingEnabled { get; set; }

		[Newtonsoft.Json.JsonProperty("editAccountEnabled")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public bool EditAccountEnabled { get; set; }

		[Newtonsoft.Json.JsonProperty("signOutEnabled")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public bool SignOutEnabled { get; set; }

		[Newtonsoft.Json.JsonProperty("playbackRepeatEnabled")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public bool PlaybackRepeatEnabled { get; set; }

		[Newtonsoft.Json.JsonProperty("cellularDownloadsEnabled")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public bool CellularDownloadsEnabled { get; set; }

		[Newtonsoft.Json.JsonProperty("volumeLevellingEnabled")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public bool VolumeLevellingEnabled { get; set; }

		[Newtonsoft.Json.JsonProperty("locationLockoutEnabled")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public bool LocationLockoutEnabled { get; set; }

		[Newtonsoft.Json.JsonProperty("highQualityAudioEnabled")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public bool HighQualityAudioEnabled { get; set; }

		/// <summary>
		/// Plain integers with no range checks in this class, so any int value, including 0 or a
		/// negative one, is kept as given.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("advertisementFrequency")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public int AdvertisementFrequency { get; set; }

		/// <summary>
		/// An array, so several compressor settings can be sent together. It is null until
		/// assigned.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("audioCompressorSettings")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public AudioCompressorSettings[] AudioCompressorSettings { get; set; }

		/// <summary>
		/// A single ActiveSchedule object, null until assigned.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("playbackActiveSchedule")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public ActiveSchedule PlaybackActiveSchedule { get; set; }

		[Newtonsoft.Json.JsonProperty("recurrentPlaylistFrequency")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public int RecurrentPlaylistFrequency { get; set; }
	}
}
