/*
 * Read-only wrapper over the player configuration from the API. It exposes feature flags and
 * limits directly and wraps nested compressor presets and the playback schedule in their Player
 * types. Wrappers are rebuilt on every property read.
 */
using System.Linq;
using tordaVel.API;
using Microsoft.Extensions.Logging;

namespace tordaVel.Player.Models
{
	public class PlayerConfiguration : APIBackedModel<PlayerConfiguration, API.Models.PlayerConfiguration>
	{
		public PlayerConfiguration(API.Models.PlayerConfiguration apiModel) : base(apiModel)
		{
		}

		public int MaximumUserCredentialsCacheDays => APIModel.MaximumUserCredentialsCacheDays;

		public bool CreatePlaylistsEnabled => APIModel.CreatePlaylistsEnabled;
		public bool ImportLibrarySongsEnabled => APIModel.ImportLibrarySongsEnabled;
		public bool ImportLibraryPlaylistsEnabled => APIModel.ImportLibraryPlaylistsEnabled;
		public bool SongFavouritingEnabled => APIModel.SongFavouritingEnabled;
		public bool SongBlockingEnabled => APIModel.SongBlockingEnabled;

		public bool EditAccountEnabled => APIModel.EditAccountEnabled;
		public bool SignOutEnabled => APIModel.SignOutEnabled;

		public bool PlaybackRepeatEnabled => APIModel.PlaybackRepeatEnabled;

		public bool CellularDownloadsEnabled => APIModel.CellularDownloadsEnabled;
		public bool VolumeLevellingEnabled => APIModel.VolumeLevellingEnabled;

		public bool LocationLockoutEnabled => APIModel.LocationLockoutEnabled;

		public int AdvertisementFrequency => APIModel.AdvertisementFrequency;
		/// <summary>
		/// A frequency of 0 or below means no advertisements.
		/// </summary>
		public bool HasAdvertisements => AdvertisementFrequency > 0;

		/// <summary>
		/// Builds a new array of new wrappers on every read and expects the API list to be
		/// non-null.
		/// </summary>
		public AudioCompressorSettings[] AudioCompressorSettings => APIModel.AudioCompressorSettings.Select(i => new AudioCompressorSettings(i)).ToArray();

		/// <summary>
		/// A missing schedule maps to null, not to ActiveSchedule.Always.
		/// </summary>
		public ActiveSchedule PlaybackActiveSchedule => APIModel.PlaybackActiveSchedule == null ? null : new ActiveSchedule(APIModel.PlaybackActiveSchedule);

		public bool HighQualityAudioEnabled => APIModel.HighQualityAudioEnabled;

		public int RecurrentPlaylistFrequency => APIModel.RecurrentPlaylistFrequency;
		/// <summary>
		/// A frequency of 0 or below means no recurrent playlist.
		/// </summary>
		public bool HasRecurrentPlaylist => RecurrentPlaylistFrequency > 0;
	}
}
