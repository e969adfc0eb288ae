using System;

namespace tordaVel.Player.Models
{
	/// <summary>
	/// An item of audio the player can play: a song or an advertisement.
	/// </summary>
	public interface IAudioMedia
	{
		/// <summary>
		/// Identifies the media; for downloaded media, the name of its file.
		/// </summary>
		string ID { get; }

		/// <summary>
		/// Where the media's audio is: its file once downloaded, else where it downloads from.
		/// </summary>
		Uri URL { get; }

		string Title { get; }

		/// <summary>
		/// Its position in the playlist it came from, from 1.
		/// </summary>
		int PlaylistTrack { get; }

		/// <summary>
		/// Loudness correction in decibels.
		/// </summary>
		float VolumeOffset { get; }

		/// <summary>
		/// The playback volume (0 to 1) that levels out its <see cref="VolumeOffset"/>.
		/// </summary>
		float AdjustedVolume { get; }

		TimeSpan Duration { get; }

		/// <summary>
		/// Whether its audio is there to be played.
		/// </summary>
		bool IsPlayable { get; }

		/// <summary>
		/// A NowPlayingPlaylist always leaves advertisements out of its items.
		/// </summary>
		bool IsAdvertisement { get; }
	}
}
