/*
 * Runs audio playback through one shared engine. A NowPlayingPlaylist becomes a list of
 * PlaybackItem in playlist order plus a shuffled list, and each track gets its own IAudioPlayer
 * from the service provider. Player callbacks (completion, failure, a position that stops
 * advancing) move playback on to the next track. FindNextItem picks that track as an advertisement
 * first, then a recurrent-playlist song, then a jukebox request, then the next playlist item. With
 * crossfading on, a second player is preloaded for the next item and promoted on completion.
 * Caller threads, Task.Run bodies, a 250 ms timer and player events all share the fields, and
 * PlayItem serialises track setup behind one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Nito.AsyncEx;
using tordaVel.API.Models;
using tordaVel.Player.Audio;
using tordaVel.Player.Models;
using tordaVel.Player.Services;

namespace tordaVel.Player
{
	public class PlaybackEngine
	{
		/// <summary>
		/// Reads go to the current player only, while writes reach both the current and the queued
		/// player, so a preloaded crossfade track starts with the same compressor state.
		/// </summary>
		public class CompressorManager
		{
			public bool Active
			{
				// Reports false when no player exists, whatever was last assigned.
				get => Instance.currentPlayer?.CompressorEnabled ?? false;
				set
				{
					if (Instance.currentPlayer != null) Instance.currentPlayer.CompressorEnabled = value;
					if (Instance.queuedPlayer != null) Instance.queuedPlayer.CompressorEnabled = value;
				}
			}

			public float GetNativeDefaultValue(CompressorSetting setting)
			{
				// Falls back to 0 when there is no current player, so callers can't tell "no
				// player" from a real default of 0.
				return Instance.currentPlayer?.GetCompressorSettingDefaultValue(setting) ?? 0f;
			}

			public (float Minimum, float Maximum) GetNativeValueRange(CompressorSetting setting)
			{
				// With no player the range is (0, 0), which callers should treat as unknown rather
				// than as a real range.
				if (Instance.currentPlayer == null) return (0f, 0f);
				var value = Instance.currentPlayer.GetCompressorSettingValueRange(setting);
				return (value.Item1, value.Item2);
			}

			public float GetNativeValue(CompressorSetting setting)
			{
				return Instance.currentPlayer?.GetCompressorSettingValue(setting) ?? 0f;
			}

			/// <summary>
			/// Converts the player's native reading into the app scale via the native range, the
			/// inverse of ApplyValue. Returns 0 without a player.
			/// </summary>
			public float GetValue(CompressorSetting setting)
			{
				var player = Instance.currentPlayer;
				if (player == null)
					return 0f;

				var nativeValue = player.GetCompressorSettingValue(setting);
				var nativeRange = player.GetCompressorSettingValueRange(setting);
				return CompressorSettingConverter.NativeToApp(nativeValue, nativeRange);
			}

			/// <summary>
			/// Does nothing without a current player, even if a queued one exists. The range comes
			/// from the current player only, and the single converted native value is written to
			/// both players.
			/// </summary>
			public void ApplyValue(CompressorSetting setting, float value)
			{
				var player = Instance.currentPlayer;
				if (player == null)
					return;

				// Input outside the app scale is clamped first, e.g. 1.3 becomes 1 and -0.2
				// becomes 0.
				float appValue = value.Clamp(0f, 1f);
				var nativeRange = player.GetCompressorSettingValueRange(setting);
				float nativeValue = CompressorSettingConverter.AppToNative(appValue, nativeRange);
				player.ApplyCompressorSettingValue(setting, nativeValue);
				Instance.queuedPlayer?.ApplyCompressorSettingValue(setting, nativeValue);
			}
		}

		/// <summary>
		/// A snapshot taken when the event is raised; the properties keep those values even after
		/// the engine moves on.
		/// </summary>
		public class PlaybackStateChangedEventArgs : EventArgs
		{
			public PlaybackStateChangedEventArgs(IPlaylist playlist, IAudioMedia media, bool viaRecurrentPlaylist, bool viaJukeboxRequest)
			{
				Playlist = playlist;
				Media = media;
				ViaRecurrentPlaylist = viaRecurrentPlaylist;
				ViaJukeboxRequest = viaJukeboxRequest;
			}

			public IPlaylist Playlist { get; private set; }
			public IAudioMedia Media { get; private set; }
			public bool ViaRecurrentPlaylist { get; private set; }
			public bool ViaJukeboxRequest { get; private set; }
		}

		public class PositionChangedEventArgs : PlaybackStateChangedEventArgs
		{
			/// <summary>
			/// Position events always report both origin flags as false, whatever the current
			/// item's origin.
			/// </summary>
			public PositionChangedEventArgs(IPlaylist playlist, IAudioMedia media, TimeSpan position) : base(playlist, media, viaRecurrentPlaylist: false, viaJukeboxRequest: false)
			{
				Position = position;
			}

			public TimeSpan Position { get; private set; }
		}

		/// <summary>
		/// Items are compared by reference throughout (FindNextItem, FindPreviousItem,
		/// PlaybackItemIndex), so two items wrapping the same media are different positions in a
		/// list.
		/// </summary>
		private class PlaybackItem
		{
			public PlaybackItem(IAudioMedia media) : this(media, false, null) { }

			public PlaybackItem(IAudioMedia media, bool viaRecurrentPlaylist, int? jukeboxRequestID)
			{
				Media = media;
				ViaRecurrentPlaylist = viaRecurrentPlaylist;
				JukeboxRequestID = jukeboxRequestID;
			}

			public IAudioMedia Media { get; }
			public bool ViaRecurrentPlaylist { get; }
			public int? JukeboxRequestID { get; }
			/// <summary>
			/// An item counts as a jukebox request exactly when it carries a request ID.
			/// </summary>
			public bool ViaJukeboxRequest => JukeboxRequestID.HasValue;

			public override string ToString()
			{
				return $"<{Media.ID}> '{Media.Title}'";
			}
		}

		/// <summary>
		/// Once invalidMediaCount reaches this, PlayItem and QueueNextItem stop skipping forward
		/// and call InvalidMediaAbort instead.
		/// </summary>
		const int MaxInvalidMediaBeforeAbort = 10;

		/// <summary>
		/// The static initializer runs the private constructor, which resolves services from
		/// App.ServiceProvider, so the provider must be built before Instance is first read.
		/// </summary>
		private static readonly PlaybackEngine instance = new PlaybackEngine();
		private System.Timers.Timer playbackTimer;
		private NowPlayingPlaylist currentPlaylist;
		/// <summary>
		/// Parallel lists rebuilt by BuildPlayableItems whenever CurrentPlaylist is set;
		/// ActiveItems chooses between them by shuffle mode. Both are null until a non-empty
		/// playlist has been assigned.
		/// </summary>
		private List<PlaybackItem> unshuffledItems, shuffledItems;
		/// <summary>
		/// Recurrent-playlist songs are removed from the item lists and injected by FindNextItem at
		/// the configured frequency instead.
		/// </summary>
		private List<ISong> recurrentPlaylistSongs = new List<ISong>();
		/// <summary>
		/// Pending jukebox requests keyed by song ID. Insertion order is request order,
		/// FindNextItem takes the first value, and PlayItem removes an entry when it starts playing
		/// it.
		/// </summary>
		private readonly OrderedDictionary<string, PlaybackItem> requestedSongs = new OrderedDictionary<string, PlaybackItem>();
		private readonly CompressorManager compressor = new CompressorManager();
		/// <summary>
		/// lastPlaybackSongBeforeSpecial is the last ordinary playlist item played, the anchor
		/// FindNextItem and FindUpcomingSongs resume from after an advertisement, recurrent song or
		/// jukebox request.
		/// </summary>
		private PlaybackItem currentPlaybackItem, queuedPlaybackItem, lastPlaybackSongBeforeSpecial;
		/// <summary>
		/// currentPlayer is the audible one. queuedPlayer is filled only when crossfading, holding
		/// the next item already loaded.
		/// </summary>
		private IAudioPlayer currentPlayer, queuedPlayer;
		private readonly Lock playItemLock = new Lock();
		/// <summary>
		/// isNativePlayerPlaying is the IsPlaying value last seen by the timer, used to detect
		/// changes the player didn't report.
		/// </summary>
		private bool isFirstPlayback = true, isNativePlayerPlaying;

		/// <summary>
		/// IDs of media that failed to play; FindNextItem skips them. Nothing in this class removes
		/// entries.
		/// </summary>
		private readonly HashSet<string> invalidMedia = new HashSet<string>();
		private NowPlayingPlaylist playlistAfterCurrent;
		private DateTimeOffset lastUserInteractionTimestamp = DateTimeOffset.MinValue;
		/// <summary>
		/// invalidMediaCount counts consecutive load failures and is reset when CreatePlayer
		/// succeeds. invalidDecodeCount counts position callbacks in which playback didn't advance.
		/// </summary>
		private int invalidMediaCount = 0, invalidDecodeCount = 0;
		private int songsPlayedSinceAdvertisement, songsPlayedSinceRecurrent;
		private int nextAdvertisementIndexToPlay, nextRecurrentIndexToPlay;
		/// <summary>
		/// Keeps the near-end jukebox sync in OnPositionChanged to one run per track;
		/// HandleTrackChange resets it.
		/// </summary>
		private bool trackEndingPublishExecuted = false;

		public static PlaybackEngine Instance
		{
			get => instance;
		}

		/// <summary>
		/// True once any player exists; CurrentState uses the same test to tell Stopped from
		/// Playing or Paused.
		/// </summary>
		public bool IsReady => currentPlayer != null;

		public bool IsPlaying => currentPlayer?.IsPlaying ?? false;

		public bool IsPlayingAdvertisement => CurrentMedia?.IsAdvertisement ?? false;

		public DateTimeOffset LastUserInteractionTimestamp
		{
			get => lastUserInteractionTimestamp;
			private set
			{
				lastUserInteractionTimestamp = value;
				Log.Info($"Playback user interaction (play/pause) at {value.ToLocalTime()}.");
			}
		}

		public NowPlayingPlaylist CurrentPlaylist
		{
			get => currentPlaylist;
			// Null or empty playlists are ignored, leaving the previous playlist and item lists in
			// place. The item lists are built before the field is stored, so ActiveItems already
			// matches the new playlist when CurrentPlaylist changes.
			private set
			{
				if (value != null && value.HasItems)
				{
					(unshuffledItems, shuffledItems) = BuildPlayableItems(value);
					currentPlaylist = value;
				}
			}
		}

		public IAudioMedia CurrentMedia => currentPlaybackItem?.Media;
		public bool CurrentMediaIsViaRecurrentPlaylist => currentPlaybackItem?.ViaRecurrentPlaylist ?? false;
		public bool CurrentMediaIsJukeboxRequest => currentPlaybackItem?.ViaJukeboxRequest ?? false;
		/// <summary>
		/// Finds the current item by reference in ActiveItems. If it isn't there, for example
		/// during an advertisement, the loop runs out and Count - 1 is returned, so -1 appears only
		/// for an empty list.
		/// </summary>
		public int PlaybackItemIndex { get {
			var playbackItemIndex = -1;
			foreach (var activeItem in this.ActiveItems) {
				++playbackItemIndex;
				if (activeItem == this.currentPlaybackItem) {
					return playbackItemIndex;
				}
			}

			return playbackItemIndex;
		} }
		public int PlaybackItemCount => ActiveItems.Count;
		public TimeSpan CurrentPosition { get; private set; }
		public CompressorManager Compressor => compressor;
		public bool IsTemporaryRepeatModeActive { get; set; }
		public bool IsTemporaryShuffleModeActive { get; set; }
		/// <summary>
		/// The effective mode is the playlist's temporary flag OR the persisted setting, so either
		/// one alone turns it on.
		/// </summary>
		public bool IsRepeatModeActive => IsTemporaryRepeatModeActive || Settings.RepeatEnabled;
		public bool IsShuffleModeActive => IsTemporaryShuffleModeActive || Settings.ShuffleEnabled;
		/// <summary>
		/// Setting a value writes both the persisted setting and the temporary flag, so setting
		/// false really turns the mode off; setting only the setting could leave the temporary flag
		/// on.
		/// </summary>
		public bool IsRepeatEnabled { get => IsRepeatModeActive; set => IsTemporaryRepeatModeActive = Settings.RepeatEnabled = value; }
		public bool IsShuffleEnabled { get => IsShuffleModeActive; set => IsTemporaryShuffleModeActive = Settings.ShuffleEnabled = value; }

		/// <summary>
		/// The timeblock of the playback schedule that is playing, if one is.
		/// </summary>
		public tordaVel.API.Models.ActiveSchedule.TimeblockItem ActiveTimeblock { get; private set; }

		public PlaybackState CurrentState => currentPlayer == null ? PlaybackState.Stopped : IsPlaying ? PlaybackState.Playing : PlaybackState.Paused;

		public enum PlaybackState
		{
			Stopped,
			Playing,
			Paused
		}

		public event EventHandler<PlaybackStateChangedEventArgs> PlaybackStarted;
		public event EventHandler<PlaybackStateChangedEventArgs> PlaybackPaused;
		public event EventHandler<PlaybackStateChangedEventArgs> PlaybackFinished;
		public event EventHandler<PlaybackStateChangedEventArgs> MediaChanged;
		public event EventHandler<PositionChangedEventArgs> PositionChanged;
		public event EventHandler<ErrorEventArgs> PlaybackError;
		public event EventHandler<PlaybackStateChangedEventArgs> StateChanged;
		public event EventHandler ScheduledTimeblockStarted;
		public event EventHandler ScheduledTimeblockEnded;

		/// <summary>
		/// Plays the playlist, from the given media or its first item; or, not to start playing now, plays it once the
		/// current list has run out (or has it ready to play).
		/// </summary>
		public void SetPlaylist(NowPlayingPlaylist playlist, IAudioMedia fromMedia = null, bool startPlaying = true, bool playAfterListFinishes = false)
		{
			// Any running timeblock ends first, whichever branch follows, so a manual playlist
			// change always raises ScheduledTimeblockEnded if a block was active.
			EndTimeblock();

			// Cleared on every path, so only the last caller asking for playAfterListFinishes gets
			// queued.
			playlistAfterCurrent = null;
			// Passes fromUserInteraction as true, so an empty or null playlist raises
			// PlaybackError here.
			if (startPlaying)
				PlayPlaylist(playlist, true, fromMedia);
			else if (playAfterListFinishes)
				playlistAfterCurrent = playlist;
			else
				CurrentPlaylist = playlist;
		}

		/// <summary>
		/// Plays the timeblock's songs from the library, as the schedule's active timeblock.
		/// </summary>
		public void SetPlaylistFromTimeblock(tordaVel.API.Models.ActiveSchedule.TimeblockItem timeblock)
		{
			// Blocks the caller until the database returns the downloaded songs. ToDictionary
			// throws on a duplicate song ID.
			var songs = AsyncContext.Run(() => App.ServiceProvider.GetService<IDatabaseService>().GetAllDownloadedSongsAsync())
				.ToDictionary(song => song.ID);
			// Keeps the timeblock's song order, drops IDs not downloaded, and treats a null song
			// list as empty.
			var items = (timeblock.Songs ?? Enumerable.Empty<string>())
				.Where(songs.ContainsKey)
				.Select(songID => (IAudioMedia)songs[songID])
				.ToList();
			LogInfo($"Playing timeblock {timeblock}: {items.Count} of its songs are in the library.");

			playlistAfterCurrent = null;
			var playlist = new NowPlayingPlaylist(timeblock.ToString(), items);
			// Passed as not from user interaction, so an empty timeblock only logs and raises no
			// PlaybackError.
			PlayPlaylist(playlist, false);
			// PlayPlaylist assigns CurrentPlaylist synchronously before track setup moves to a
			// background task. If the playlist had no items or the library wasn't ready, the old
			// playlist stays and the timeblock isn't marked active.
			if (CurrentPlaylist != playlist)
				return;

			ActiveTimeblock = timeblock;
			ScheduledTimeblockStarted?.Invoke(this, EventArgs.Empty);
		}

		public void SetLastUserInteraction() => SetFromUserInteraction(true);

		/// <summary>
		/// Raises the event only while a timeblock is set and clears it first, so repeated calls
		/// raise it at most once.
		/// </summary>
		private void EndTimeblock()
		{
			if (ActiveTimeblock != null)
			{
				LogInfo($"Timeblock {ActiveTimeblock} has ended.");
				ActiveTimeblock = null;
				ScheduledTimeblockEnded?.Invoke(this, EventArgs.Empty);
			}
		}

		#region External management

		/// <summary>
		/// Checks the library and the playlist, copies the playlist's repeat and shuffle flags,
		/// rebuilds the item lists, picks a start item and hands it to PlayItem. The call returns
		/// before the track has actually loaded.
		/// </summary>
		public void PlayPlaylist(NowPlayingPlaylist playlist, bool fromUserInteraction, IAudioMedia fromMedia = null)
		{
			if (!MediaLibrary.IsReady)
			{
				LogError($"{nameof(PlayPlaylist)}() called, media library isn't ready yet. Aborting playback.");
				return;
			}

			if (playlist == null || !playlist.HasItems)
			{
				if (playlist == null)
					LogError("Playlist is null. Aborting playback & alerting user.");
				else
					LogError($"Playlist '{playlist.Name}' has no playable items. Aborting playback & alerting user.");

				// Only user-driven calls alert the user; automatic fallbacks such as PlayLibrary
				// just log.
				if (fromUserInteraction)
					OnPlaybackError(Strings.PlaybackErrorAlertMessageInvalidPlaylist);
				return;
			}

			if (isFirstPlayback)
			{
				LogInfo("This is the first playback since app launch.");
				isFirstPlayback = false;
			}

			// The playlist's own flags replace the temporary modes on every call, while the
			// persisted settings still apply through the OR in IsRepeatModeActive.
			IsTemporaryRepeatModeActive = playlist.IsInRepeatMode;
			LogInfo($"Repeat mode(s): " +
				$"Settings.RepeatEnabled: {Settings.RepeatEnabled}, " +
				$"{nameof(PlaybackEngine)}.{nameof(IsTemporaryRepeatModeActive)}: {IsTemporaryRepeatModeActive}");

			IsTemporaryShuffleModeActive = playlist.IsInShuffleMode;
			LogInfo($"Shuffle mode(s): " +
				$"Settings.ShuffleEnabled: {Settings.ShuffleEnabled}, " +
				$"{nameof(PlaybackEngine)}.{nameof(IsTemporaryShuffleModeActive)}: {IsTemporaryShuffleModeActive}");

			// Must come before the lookups below, which read unshuffledItems and ActiveItems; the
			// shuffled order is also drawn anew here.
			CurrentPlaylist = playlist;

			PlaybackItem playbackItem = null;
			if (fromMedia != null)
			{
				LogInfo($"{nameof(fromMedia)} = {fromMedia} was supplied, so finding first instance of that item in the playlist...");
				// Matches IDs ignoring case and takes the first occurrence in playlist order, even
				// when shuffle is on.
				foreach (var i in unshuffledItems)
				{
					if (i.Media.ID.Equals(fromMedia.ID, StringComparison.OrdinalIgnoreCase))
					{
						playbackItem = i;
						break;
					}
				}

				if (playbackItem == null)
					LogWarning($"{nameof(fromMedia)} = {fromMedia} couldn't be found in the playlist. Why not?");
			}

			if (playbackItem == null)
			{
				LogInfo("Grabbing first item in playlist for playback.");
				// In shuffle mode this is the first shuffled item, so playback starts at a random
				// position.
				playbackItem = ActiveItems.FirstOrDefault();
			}

			if (playbackItem != null)
			{
				LogInfo($"Starting playback from {nameof(playbackItem)} = {playbackItem}.");
				// The returned Task isn't awaited; setup and any skipping over bad media happen on
				// a background thread.
				PlayItem(playbackItem);
			}
			else
			{
				LogWarning("Couldn't find any playbackItem - playing library instead.");
				// PlayLibrary re-enters PlayPlaylist with the play-all list, and an empty library
				// stops there with only a log entry.
				PlayLibrary();
			}
		}

		public void Play(bool fromUserInteraction)
		{
			if (!MediaLibrary.IsReady)
			{
				LogError($"{nameof(Play)}() called, media library isn't ready yet. Aborting playback.");
				return;
			}

			SetFromUserInteraction(fromUserInteraction);
			PlayImpl();
		}

		public void Pause(bool fromUserInteraction)
		{
			if (!MediaLibrary.IsReady)
			{
				LogError($"{nameof(Pause)}() called, media library isn't ready yet. Aborting playback.");
				return;
			}

			SetFromUserInteraction(fromUserInteraction);
			PauseImpl();
		}

		/// <summary>
		/// With no player, Play reaches PlayImpl, which starts the whole library.
		/// </summary>
		public void TogglePlayPause(bool fromUserInteraction = false)
		{
			if (currentPlayer == null || !currentPlayer.IsPlaying)
				Play(fromUserInteraction);
			else
				Pause(fromUserInteraction);
		}

		/// <summary>
		/// Pauses first so listeners get PlaybackPaused while the player still exists. The players
		/// are then released through DestroyPlayer, which also unbinds their events. The playlist
		/// field is cleared directly because the CurrentPlaylist setter ignores null.
		/// </summary>
		public void Stop(bool fromUserInteraction)
		{
			Pause(fromUserInteraction);
			DestroyPlayer(currentPlayer);
			DestroyPlayer(queuedPlayer);
			currentPlayer = null;
			queuedPlayer = null;
			currentPlaybackItem = null;
			currentPlaylist = null;
		}

		public void Previous(bool fromUserInteraction = false)
		{
			if (!MediaLibrary.IsReady)
			{
				LogError($"{nameof(Previous)}() called, media library isn't ready yet. Aborting playback.");
				return;
			}

			SetFromUserInteraction(fromUserInteraction);
			PreviousImpl();
		}

		public void Next(bool fromUserInteraction = false)
		{
			if (!MediaLibrary.IsReady) {
				LogError($"{nameof(Next)}() called, media library isn't ready yet. Aborting playback.");
				return;
			}

			SetFromUserInteraction(fromUserInteraction);
			NextImpl();
		}

		/// <summary>
		/// Rebuilds the player for the current item at the same position and paused state;
		/// OnAudioOutputDeviceChanged uses it to move playback to a new output.
		/// </summary>
		public void Restart()
		{
			if (!MediaLibrary.IsReady) {
				LogError($"{nameof(Restart)}() called, media library isn't ready yet. Aborting playback.");
				return;
			}

			if (currentPlayer != null)
			{
				var wasPaused = !currentPlayer.IsPlaying;
				LogInfo("Current player status: " + (wasPaused ? "paused" : "playing") + ". Destroying current/queued players in preparation for restart.");
				DestroyPlayer(currentPlayer);
				DestroyPlayer(queuedPlayer);

				var playbackItem = currentPlaybackItem;
				if (playbackItem != null)
				{
					LogInfo("Restarting playback of current item.");
					// Waits for PlayItem so the seek and re-pause below act on the new player.
					// PlayItem also runs HandleTrackChange, so the restart bumps the advertisement
					// and recurrent counters and reports the playback again.
					PlayItem(playbackItem).Wait();
					var player = currentPlayer;
					if (player != null)
					{
						LogInfo("Trying to seek back to where current item left off before restart.");
						// CurrentPosition holds the last position OnPositionChanged saw while
						// playing.
						player.Position = CurrentPosition;
					}
					if (wasPaused)
					{
						LogInfo("Before restart the player was paused, so re-pause.");
						// PlayItem always ends by playing, so a player paused before the restart
						// must be paused again.
						PauseImpl();
					}
				}
				else
				{
					LogInfo("No current item, so playing the library.");
					PlayLibrary();
				}
			}
			else
				LogInfo("Restart called, but no current player. Nothing to do.");
		}

		/// <summary>
		/// Takes a fraction of the track. For a 200 s track, 0.5 seeks to 100 s, and 1.5 is clamped
		/// to 1 and seeks to 200 s.
		/// </summary>
		public void Seek(float position)
		{
			var player = currentPlayer;
			if (player != null)
			{
				position = position.Clamp(0f, 1f);
				Seek(TimeSpan.FromSeconds(player.Duration.TotalSeconds * position));
			}
		}

		private void Seek(TimeSpan time)
		{
			var player = currentPlayer;
			if (player != null)
			{
				// Clamped against the player's own duration, not the media's.
				var position = time.Clamp(TimeSpan.Zero, player.Duration);
				player.Position = position;
			}
		}

		/// <summary>
		/// Unlike Pause(), there's no resuming from here without calling PlayPlaylist() first.
		/// </summary>
		public void Stop()
		{
			// Disposes the players directly rather than through DestroyPlayer, and keeps
			// currentPlaybackItem and the playlist, so CurrentMedia still names the last item
			// afterwards.
			EndTimeblock();
			currentPlayer?.Pause();
			queuedPlayer?.Pause();
			currentPlayer?.Dispose();
			queuedPlayer?.Dispose();
			currentPlayer = null;
			queuedPlayer = null;
			// With both players null, listeners see CurrentState as Stopped.
			OnStateChanged();
		}

		#endregion

		#region Essentials

		/// <summary>
		/// Resolves all services first, then starts the timer, whose callback tolerates having no
		/// player yet.
		/// </summary>
		private PlaybackEngine()
		{
			Log = App.ServiceProvider.GetService<ILogger<PlaybackEngine>>();
			Settings = App.ServiceProvider.GetService<ISettingsService>();
			API = App.ServiceProvider.GetService<IAPIClient>();
			Account = App.ServiceProvider.GetService<IAccountService>();
			AudioIO = App.ServiceProvider.GetService<IAudioIOService>();
			// Any output device change restarts playback through OnAudioOutputDeviceChanged.
			AudioIO.OutputDeviceChanged += OnAudioOutputDeviceChanged;
			MediaLibrary = App.ServiceProvider.GetService<IMediaLibraryService>();
			Analytics = App.ServiceProvider.GetService<IAnalyticsService>();
			PlaybackPublishingService = App.ServiceProvider.GetService<IPlaybackPublishingService>();

			// AutoReset makes it fire every 250 ms until the process ends; the callback runs on a
			// thread-pool thread.
			playbackTimer = new System.Timers.Timer(250) { AutoReset = true };
			playbackTimer.Elapsed += OnPlaybackTimerFired;
			playbackTimer.Start();
		}

		private ILogger Log { get; }
		private ISettingsService Settings { get; }
		private IAPIClient API { get; }
		private IAccountService Account { get; }
		private IAudioIOService AudioIO { get; }
		private IMediaLibraryService MediaLibrary { get; }
		private IAnalyticsService Analytics { get; }
		private IPlaybackPublishingService PlaybackPublishingService { get; }

		/// <summary>
		/// Read on every access, so toggling shuffle switches lists immediately, and the current
		/// item is found again by reference in the other list.
		/// </summary>
		private List<PlaybackItem> ActiveItems => IsShuffleModeActive ? shuffledItems : unshuffledItems;

		/// <summary>
		/// Read on every call, so changing the setting or account configuration mid-track changes
		/// how OnTrackCompleted and QueueNextItem behave.
		/// </summary>
		private bool CrossFadingEnabled =>
			// Don't use crossfading while advertisements are enabled.
			!(Account.Configuration?.HasAdvertisements ?? false) &&
			Settings.CrossFadingEnabled;

		#region Logging

		/// <summary>
		/// Each wrapper tags entries with one fixed category so the engine's log lines can be
		/// filtered together.
		/// </summary>
		private void LogDebug(object message, Exception exception = null)
			=> Log.Debug(message, exception, "Playback Manager");

		private void LogInfo(object message, Exception exception = null)
			=> Log.Info(message, exception, "Playback Manager");

		private void LogWarning(object message, Exception exception = null)
			=> Log.Warning(message, exception, "Playback Manager");

		private void LogError(object message, Exception exception = null)
			=> Log.Error(message, exception, "Playback Manager");

		#endregion

		#region Playback Items

		/// <summary>
		/// Builds both orders, reloads the recurrent songs and strips them from both lists. When
		/// the playlist includes favourites, a second copy of each favourite is added to the
		/// shuffled list only.
		/// </summary>
		private (List<PlaybackItem>, List<PlaybackItem>) BuildPlayableItems(NowPlayingPlaylist playlist)
		{
			var unshuffled = playlist.Items
				.Select(media => new PlaybackItem(media))
				.ToList();
			var shuffled = unshuffled.Shuffled().ToList();

			recurrentPlaylistSongs.Clear();
			// Blocks until the library returns the recurrent playlist; the list was cleared first,
			// so a null result leaves it empty.
			var recurrentPlaylist = AsyncContext.Run(() => MediaLibrary.GetRecurrentPlaylistAsync());
			if (recurrentPlaylist != null)
				recurrentPlaylistSongs.AddRange(recurrentPlaylist.Items.OfType<ISong>());

			var recurrentPlaylistSongIDS = recurrentPlaylistSongs.Select(i => i.ID).ToList();
			unshuffled.RemoveAll(i => recurrentPlaylistSongIDS.Contains(i.Media.ID));
			shuffled.RemoveAll(i => recurrentPlaylistSongIDS.Contains(i.Media.ID));

			if (playlist.IncludeFavourites && FavouritesPlaylist.Instance.Items.Count > 0)
			{
				var favouriteItems = new List<PlaybackItem>();
				var insertionIndexes = new List<int>();
				for (int i = 0; i < shuffled.Count; i++)
				{
					var item = shuffled[i];
					if (FavouritesPlaylist.Instance.ContainsItem(item.Media))
					{
						// A new PlaybackItem is made rather than reusing the original, so the
						// reference comparisons treat the copy as a separate position.
						favouriteItems.Add(new PlaybackItem(item.Media));
						// The copy goes about half a list later, wrapping past the end. With 10
						// items, a favourite at index 7 gives 7 + 5 = 12, wrapped to 2. With 9
						// items, Math.Round(4.5) rounds to even, giving an offset of 4.
						var insertionIndex = i + (int)Math.Round(shuffled.Count / 2f);
						if (insertionIndex >= shuffled.Count)
							insertionIndex -= shuffled.Count;
						insertionIndexes.Add(insertionIndex);
					}
				}
				for (int i = 0; i < favouriteItems.Count; i++)
				{
					// The indexes were worked out against the list before any insertion, so each
					// insert shifts the positions of those after it.
					shuffled.Insert(insertionIndexes[i], favouriteItems[i]);
				}
			}

			return (unshuffled, shuffled);
		}

		/// <summary>
		/// Returns a loaded player or null. The caller decides whether null means skip or abort.
		/// </summary>
		private IAudioPlayer CreatePlayer(IAudioMedia media)
		{
			IAudioPlayer player = null;
			try
			{
				LogInfo("Creating new audio player.");
				player = App.ServiceProvider.GetRequiredService<IAudioPlayer>();

				// Local files are passed as a file system path and anything else as the absolute
				// URI.
				var mediaUrl = media.URL.IsFile
					? media.URL.LocalPath
					: media.URL.AbsoluteUri;
				LogInfo($"Loading audio at URL <{mediaUrl}>.");
				player.LoadAudio(mediaUrl);
				// Success resets the failure count, which makes the limit apply to consecutive
				// failures only.
				invalidMediaCount = 0;
				return player;
			}
			catch (Exception ex)
			{
				LogError("Failed to create new audio player.", ex);
				// A player that was created but failed to load is disposed before returning null.
				player?.Dispose();
				return null;
			}
		}

		/// <summary>
		/// Thread-safe (blocking).
		/// Should only be called from a background thread.
		/// Make sure to call this before recreating player.
		/// </summary>
		private void DestroyPlayer(IAudioPlayer player)
		{
			// Unbinds exactly the three handlers HandleTrackChange binds, so events from the
			// disposed player no longer reach the engine. It doesn't null the fields; callers
			// reassign them.
			if (player != null)
			{
				LogInfo("Unbinding audio player events.");
				player.PositionChanged -= OnPositionChanged;
				player.TrackCompleted -= OnTrackCompleted;
				player.PlaybackFailed -= OnPlaybackFailed;
				LogInfo("Disposing audio player.");
				player.Dispose();
				LogInfo("Disposed audio player.");
			}
		}

		/// <summary>
		/// Consumes the follow-up playlist so it is played at most once.
		/// </summary>
		private NowPlayingPlaylist TakePlaylistAfterCurrent()
		{
			var playlist = playlistAfterCurrent;
			playlistAfterCurrent = null;
			return playlist;
		}

		private void SetFromUserInteraction(bool fromUserInteraction)
		{
			if (fromUserInteraction)
				LastUserInteractionTimestamp = DateTimeOffset.Now;
		}

		/// <summary>
		/// Returns the background task. Only Restart waits on it, while every other caller fires
		/// and forgets.
		/// </summary>
		private Task PlayItem(PlaybackItem item)
		{
			return Task.Run(() =>
			{
				// One item is set up at a time, so a second skip waits for the first rather than making a second player.
				using var playItemScope = playItemLock.EnterScope();
				LogInfo($"Setting up playback of new {nameof(item)} {item}.");

				// Destroy current and any queued player
				LogInfo("Destroying current/queued audio players.");
				// Both players go before the new media is checked, so after an unplayable item
				// nothing plays until a later skip succeeds.
				DestroyPlayer(currentPlayer);
				DestroyPlayer(queuedPlayer);

				// Handle unplayable media
				if (!item.Media.IsPlayable)
				{
					invalidMediaCount++;
					LogError($"New item's media isn't playable. Bumped {nameof(invalidMediaCount)} to {invalidMediaCount}.");
					// Skipping calls NextImpl from inside the lock, and the PlayItem it starts
					// runs on another task that waits until this one releases the lock.
					if (invalidMediaCount < MaxInvalidMediaBeforeAbort)
					{
						invalidMedia.Add(item.Media.ID);
						LogError($"Unplayable media: <{item.Media.ID}> '{item.Media.Title}'. Skipping to next item...");

						Analytics.TrackFailedPlayback(item.Media);

						// There's other invalid media in this playlist; attempt to skip to next item in the playlist.
						NextImpl();
					}
					else InvalidMediaAbort();
					// At the limit, InvalidMediaAbort raises PlaybackError and resets the count,
					// and no further item is tried.
					return;
				}

				// Remove song from queue if it's a jukebox request
				if (item.ViaJukeboxRequest && requestedSongs.ContainsKey(item.Media.ID))
				{
					LogInfo("We've got a jukebox request! De-queuing it.");
					// Removed before playing so FindNextItem won't offer the same request again.
					requestedSongs.Remove(item.Media.ID);
				}

				// Create new player for this item
				LogInfo($"Playing the new {nameof(item)}.");
				currentPlayer = CreatePlayer(item.Media);
				// Any preloaded follow-up belongs to the old track; HandleTrackChange queues a
				// fresh one.
				queuedPlayer = null;
				queuedPlaybackItem = null;

				if (currentPlayer != null)
				{
					// The first player of a sequence gets no fade-in, because nothing is fading
					// out under it; only queued players fade in.
					ConfigureSignalProcessing(currentPlayer, item, false, true);

					LogInfo($"Calling {nameof(PlayImpl)}().");
					PlayImpl();

					// Sets currentPlaybackItem and binds the player's events, so it must follow a
					// successful CreatePlayer.
					HandleTrackChange(item);
				}
				else
				{
					// If we get here then there was a problem reading the current item, so skip to next item.
					invalidMediaCount++;
					// Creation failures count toward the same limit as unplayable media and also
					// mark the ID, so FindNextItem skips it from now on.
					invalidMedia.Add(item.Media.ID);
					LogError($"Unplayable media: <{item.Media.ID}> '{item.Media.Title}'. Bumped {nameof(invalidMediaCount)} to {invalidMediaCount}.");

					Analytics.TrackFailedPlayback(item.Media);

					if (invalidMediaCount < MaxInvalidMediaBeforeAbort)
						NextImpl();
					else InvalidMediaAbort();
				}
			});
		}

		/// <summary>
		/// The play-all list is wrapped in a NowPlayingPlaylist and passed as not user-driven, so
		/// an empty library only logs.
		/// </summary>
		private void PlayLibrary()
		{
			LogInfo($"Playing the whole library.");
			var playlist = MediaLibrary.CreatePlayAllPlaylist();
			PlayPlaylist(new NowPlayingPlaylist(playlist.Name, playlist.Items), false);
		}

		private void PlayImpl()
		{
			if (currentPlayer == null)
			{
				LogInfo($"No player active - playing the whole library.");
				PlayLibrary();
				return;
			}

			// Compression needs both the configuration flag and the user setting.
			var useCompression = Settings.Configuration.VolumeLevellingEnabled && Settings.VolumeLevellingEnabled;
			compressor.Active = useCompression;
			LogInfo($"Playing from existing player. Compressor active: {useCompression}");

			// The compressor values are applied on every play, so settings changed while paused
			// take effect on resume.
			var compressorSettings = Models.AudioCompressorSettings.GetCurrent(Settings, Account?.Configuration);
			compressor.ApplyValue(CompressorSetting.Threshold, compressorSettings.Threshold);
			compressor.ApplyValue(CompressorSetting.Ratio, compressorSettings.Ratio);
			compressor.ApplyValue(CompressorSetting.Attack, compressorSettings.Attack);
			compressor.ApplyValue(CompressorSetting.Release, compressorSettings.Release);
			compressor.ApplyValue(CompressorSetting.OutputGain, compressorSettings.OutputGain);

			if (useCompression)
				LogInfo($"Compressor settings: " +
					$"threshold={compressorSettings.Threshold}, " +
					$"ratio={compressorSettings.Ratio}, " +
					$"attack={compressorSettings.Attack}, " +
					$"release={compressorSettings.Release}, " +
					$"output gain={compressorSettings.OutputGain}");

			LogInfo($"Calling {nameof(IAudioPlayer.Play)}() on current audio player.");
			currentPlayer.Play();

			// If playback was paused mid-crossfade, both players have to be resumed or only the
			// outgoing track would continue.
			if (CrossFadingEnabled && currentPlayer.IsFadingOut)
			{
				var player = queuedPlayer;
				if (player != null)
				{
					LogInfo($"Crossfading is enabled, and the current item is fading out, so calling {nameof(IAudioPlayer.Play)}() on the queued audio player.");
					player.Play();
				}
				else LogError($"Crossfading is enabled, and the current item is fading out, but there's no queued audio player. How?");
			}

			OnPlaybackStarted();
		}

		private void PauseImpl()
		{
			var current = currentPlayer;
			if (current != null)
			{
				LogInfo($"Pausing current audio player.");
				current.Pause();
			}

			var queued = queuedPlayer;
			if (queued != null)
			{
				LogInfo($"Pausing queued audio player.");
				queued.Pause();
			}

			// PlaybackPaused is raised only when a current player existed.
			if (current != null)
				OnPlaybackPaused();
			else LogInfo($"No current audio player to pause.");
		}

		/// <summary>
		/// Within the first 4 seconds of a track it goes to the previous item; later it restarts
		/// the track. At 3 s it steps back, and at 10 s it seeks to 0.
		/// </summary>
		private void PreviousImpl()
		{
			var player = currentPlayer;
			if (player == null)
			{
				LogInfo($"No current audio player to go back from.");
				return;
			}

			// If we've only just started playback (within a few seconds), start playing the previous song as per other music players.
			if (player.Position < TimeSpan.FromSeconds(4))
			{
				LogInfo($"We've only just started playing this item, so starting playback of the previous item as per other music players.");
				var previousItem = FindPreviousItem();
				if (previousItem != null)
				{
					LogInfo($"Found the previous item in this playlist. Playing it.");
					PlayItem(previousItem);
				}
				else
				{
					// Reached first item in this playlist - play the last item if repeat is on, otherwise the library.
					LogInfo($"Couldn't find the previous item in this playlist. First item maybe? Figuring out what to do now...");
					if (IsRepeatModeActive)
					{
						LogInfo($"Repeat is active. Play the last item in the playlist.");
						// With repeat on, stepping back from the first item wraps to the last item
						// of the active order.
						PlayItem(ActiveItems.Last());
					}
					else
					{
						LogInfo($"Repeat is not active. Play the library.");
						PlayLibrary();
					}
				}
			}
			else
			{
				LogInfo($"Starting current item again.");
				Seek(TimeSpan.Zero);
			}
		}

		/// <summary>
		/// Falls back in order: next item, then the first item when repeat is on, then the queued
		/// follow-up playlist, then the whole library.
		/// </summary>
		private void NextImpl()
		{
			var nextItem = FindNextItem();
			if (nextItem != null)
			{
				LogInfo($"Found the next item in this playlist. Playing it.");
				PlayItem(nextItem);
			}
			else
			{
				// Reached last item in this playlist - play the first item if repeat is on, otherwise the library.

				LogInfo($"Couldn't find the next item in this playlist. Last item maybe? Figuring out what to do now...");
				// Repeat is only honoured once something has played, so a first skip with no
				// current item goes on to the follow-up playlist or the library.
				if (currentPlaybackItem != null && IsRepeatModeActive)
				{
					LogInfo($"Repeat is active. Play the first item in the playlist.");
					PlayItem(ActiveItems.First());
				}
				else if (TakePlaylistAfterCurrent() is NowPlayingPlaylist playlistAfterList)
				{
					LogInfo($"Playing the playlist set to follow this one.");
					PlayPlaylist(playlistAfterList, false);
				}
				else
				{
					LogInfo($"Playing the library.");
					PlayLibrary();
				}
			}
		}

		/// <summary>
		/// Commits item as current, then in order: binds player events, resets per-track flags,
		/// preloads the next item, raises MediaChanged and fires off the counters, tracking and
		/// jukebox sync.
		/// </summary>
		private void HandleTrackChange(PlaybackItem item)
		{
			if (currentPlayer != null)
			{
				LogInfo($"Track changed to {item}.");
				// Advertisements, recurrent songs and jukebox requests never become the anchor, so
				// the playlist resumes after the last ordinary song.
				currentPlaybackItem = item;

				// Save this song for after an upcoming recurrent playlist song or a special item, so we know where we left off
				// for when it comes to queueing up the next song.
				if (!(item.Media is SubscriptionAdvertisement) &&
					!recurrentPlaylistSongs.Select(i => i.ID).Contains(item.Media.ID) &&
					!item.ViaJukeboxRequest)
					lastPlaybackSongBeforeSpecial = item;

				// Each player is bound here once, when it becomes current, and unbound in
				// DestroyPlayer.
				currentPlayer.PositionChanged += OnPositionChanged;
				currentPlayer.TrackCompleted += OnTrackCompleted;
				currentPlayer.PlaybackFailed += OnPlaybackFailed;
				queuedPlaybackItem = null;
				trackEndingPublishExecuted = false;

				QueueNextItem();

				OnMediaChanged();

				// These async methods are not awaited, so they finish in the background after the
				// track change.
				IncrementAdvertisementCountersAsync();
				IncrementRecurrentPlaylistCountersAsync();
				TrackPlayback();
				SyncJukeboxSongsAsync();
			}
			else
			{
				LogWarning("Not handling track changed - no current player, must have had some invalid media beforehand.");
			}
		}

		/// <summary>
		/// Only with crossfading: on a background task it finds the next item, falling back to the
		/// first item under repeat, or else switching CurrentPlaylist to the follow-up playlist or
		/// the library while the current track still plays.
		/// </summary>
		private void QueueNextItem()
		{
			if (CrossFadingEnabled)
			{
				_ = Task.Run(() =>
				{
					LogInfo("Crossfading enabled, queueing up next item.");
					var nextItem = FindNextItem();
					if (nextItem == null)
					{
						// Couldn't find next item - play the first item if repeat is on, otherwise the library.
						if (IsRepeatModeActive)
						{
							LogInfo("Couldn't find next item. Repeat is enabled, so queueing first playlist item instead.");
							nextItem = ActiveItems.First();
						}
						else
						{
							LogInfo("Couldn't find next item. Repeat is not enabled, binding the whole library as new playlist, and queueing the first item from that.");
							var library = MediaLibrary.CreatePlayAllPlaylist();
							// If the chosen playlist is empty the setter ignores it, and the old
							// lists stay in use.
							CurrentPlaylist = TakePlaylistAfterCurrent() ?? new NowPlayingPlaylist(library.Name, library.Items);
							nextItem = ActiveItems.First();
						}
					}
					queuedPlaybackItem = nextItem;

					LogInfo($"Destroying the currently-queued audio player.");
					DestroyPlayer(queuedPlayer);

					LogInfo($"Queueing & configuring item {nextItem}.");
					queuedPlayer = CreatePlayer(nextItem.Media);
					if (queuedPlayer != null)
					{
						ConfigureSignalProcessing(queuedPlayer, nextItem, true, true);
						// Clearing the loop guard lets a later FindNextItem, for example from the
						// Next button, return this same item.
						previouslyFoundNextItem = null;		// It loaded, so finding it again (Next pressed) is no loop.
					}
					else
					{
						// A failed preload counts as invalid media and tries again recursively
						// until the limit is reached.
						invalidMediaCount++;
						if (invalidMediaCount < MaxInvalidMediaBeforeAbort)
							QueueNextItem();
						else InvalidMediaAbort();
					}
				});
			}
			else LogInfo("Crossfading not enabled, no need to queue up next track.");
		}

		private void InvalidMediaAbort()
		{
			LogError($"Too much invalid media. We can't skip forever. Aborting playback.");
			OnPlaybackError(Strings.PlaybackErrorAlertMessageInvalidPlaylist);
			// Reset so that playback started later gets a fresh allowance of failures.
			invalidMediaCount = 0;
		}

		/// <summary>
		/// Sets per-track volume: the media's AdjustedVolume when levelling is on, else 1, plus
		/// fade ramps when crossfading.
		/// </summary>
		private void ConfigureSignalProcessing(IAudioPlayer player, PlaybackItem item, bool withFadeIn, bool withFadeOut)
		{
			var volumeLevellingEnabled = Settings.VolumeLevellingEnabled;
			var crossFadeEnabled = CrossFadingEnabled;

			var mediaVolumeOffset = volumeLevellingEnabled ? item.Media.AdjustedVolume : 1f;
			LogInfo($"Volume levelling enabled: {volumeLevellingEnabled}. Media volume offset: {mediaVolumeOffset}.");

			LogInfo($"Crossfading enabled: {crossFadeEnabled}. Cross-fade duration: {Settings.CrossFadeDuration.TotalSeconds} seconds.");
			if (crossFadeEnabled)
			{
				// With an 8 s crossfade setting and a 10 s track, the fade is min(8, 5) = 5 s.
				var fadeDuration = TimeSpan.FromSeconds(Math.Min(
					Settings.CrossFadeDuration.TotalSeconds,
					item.Media.Duration.TotalSeconds / 2d)); // Never cross-fade for longer than half the track duration, otherwise ramping will fail.

				player.ApplyVolumeRamps(mediaVolumeOffset,
					withFadeIn ? fadeDuration : TimeSpan.Zero,
					withFadeOut ? fadeDuration : TimeSpan.Zero,
					item.Media.Duration);
			}
			else player.ApplyVolumeRamps(mediaVolumeOffset, TimeSpan.Zero, TimeSpan.Zero, item.Media.Duration);

			// Uses only the user setting; PlayImpl, which runs after this for a current player,
			// also requires the configuration flag.
			compressor.Active = volumeLevellingEnabled;

			LogInfo($"Applied volume ramps & set compressor active = {volumeLevellingEnabled}.");
		}

		/// <summary>
		/// Returns the item before the current one in the active order, by reference. If the
		/// current item isn't in the list, the last item comes back; if it is first, null.
		/// </summary>
		private PlaybackItem FindPreviousItem()
		{
			PlaybackItem previousItem = null;
			foreach (var i in ActiveItems)
			{
				if (i == currentPlaybackItem)
					break;
				previousItem = i;
			}
			// An unplayable previous item yields null rather than stepping further back.
			if (previousItem != null && !previousItem.Media.IsPlayable)
			{
				LogError($"Found previous item {previousItem} but the media isn't playable.");
				previousItem = null;
			}
			if (previousItem != null)
				LogInfo($"Found previous item {previousItem}.");
			else LogInfo("Previous item not found.");
			return previousItem;
		}

		/// <summary>
		/// The last result of FindNextItem. Returning the same item twice in a row is turned into
		/// null, which stops a failing item from being retried forever; QueueNextItem clears it
		/// once a preload succeeds.
		/// </summary>
		private PlaybackItem previouslyFoundNextItem;
		private PlaybackItem FindNextItem()
		{
			LogInfo("Finding next item...");

			PlaybackItem advertisementItem = null;
			PlaybackItem recurrentPlaylistItem = null;

			// The lookup needs async library calls, but callers are synchronous, so it runs on the
			// thread pool and this thread blocks until the finally block signals. The signal also
			// comes when the lookup throws, and that task's exception is not observed here, so the
			// search goes on without an advertisement or recurrent song.
			var findNextItemSignal = new CountdownEvent(1);
			_ = Task.Run(async () =>
			{
				try
				{
					// Handle advertisements.
					// NOTE: currentPlaybackItem is assigned each time a new song is played.
					if (Account.Configuration.HasAdvertisements)
					{
						var advertisementsPlaylist = await MediaLibrary.GetAdvertisementsPlaylistAsync();
						if (advertisementsPlaylist != null)
						{
							LogInfo($"Client has advertisements enabled, so we need to factor those in. Frequency: after every {Account.Configuration.AdvertisementFrequency} songs.");
							// With a frequency of 3, an advertisement is due once 3 songs have
							// played since the last one.
							if (songsPlayedSinceAdvertisement >= Account.Configuration.AdvertisementFrequency)
							{
								var advertisements = advertisementsPlaylist.Items;
								var advertisementCount = advertisements.Count;
								if (advertisementCount > 0)
								{
									// The index wraps by modulo, e.g. index 5 with 2
									// advertisements gives 1.
									var index = nextAdvertisementIndexToPlay < advertisementCount
										? nextAdvertisementIndexToPlay
										: nextAdvertisementIndexToPlay % advertisementCount;
									advertisementItem = new PlaybackItem(advertisements[index]);
									LogInfo($"Found advertisement {advertisementItem}. That's the next item.");
								}
								else LogInfo("No need to play an advertisement - there aren't any available.");
							}
							else LogInfo("No need to play an advertisement yet.");

							// NOTE: nextAdvertisementIndexToPlay is bumped in IncrementAdvertisementCountersAsync().
							// NOTE: songsPlayedSinceAdvertisement is bumped in IncrementAdvertisementCountersAsync().
						}
					}

					// Handle recurrent playlist
					if (advertisementItem == null && Account.Configuration.HasRecurrentPlaylist && recurrentPlaylistSongs.Any())
					{
						// Reached only when no advertisement was chosen, so at most one special
						// item is returned per call.
						LogInfo($"Client has a recurrent playlist enabled, so we need to factor those songs in. Frequency: after every {Account.Configuration.RecurrentPlaylistFrequency} songs.");
						if (songsPlayedSinceRecurrent >= Account.Configuration.RecurrentPlaylistFrequency)
						{
							var recurrentPlaylistSongCount = recurrentPlaylistSongs.Count;
							if (recurrentPlaylistSongCount > 0)
							{
								var index = nextRecurrentIndexToPlay < recurrentPlaylistSongCount
									? nextRecurrentIndexToPlay
									: nextRecurrentIndexToPlay % recurrentPlaylistSongCount;
								// A new item each time, marked as recurrent, so it is never the
								// same reference as any list item.
								recurrentPlaylistItem = new PlaybackItem(recurrentPlaylistSongs[index], true, null);
								LogInfo($"Found song from recurrent playlist {recurrentPlaylistItem}. That's the next item.");
								// Returning here still runs the finally block, so the waiting
								// thread is released.
								return;
							}
							else LogInfo("No need to play a recurrent playlist song - there aren't any available.");
						}
						else LogInfo("No need to play a recurrent playlist song yet.");
					}
				}
				finally
				{
					findNextItemSignal.Signal();
				}
			});

			findNextItemSignal.Wait();

			// Prioritise advertisement
			if (advertisementItem != null)
				return advertisementItem;

			// Prioritise recurrent playlist
			if (recurrentPlaylistItem != null)
				return recurrentPlaylistItem;

			// Prioritise jukebox requests
			var requestedItem = requestedSongs.Values.FirstOrDefault();
			// A request for the song already playing is passed over but stays queued.
			if (requestedItem != null && requestedItem.Media.ID != CurrentMedia?.ID)
			{
				LogInfo($"Found jukebox song request {requestedItem}. That's the next item.");
				return requestedItem;
			}

			// Get the next item in the playlist.
			PlaybackItem nextItem = null;
			// Walks the active order skipping invalid media and returns the first playable item
			// after either the current item or the anchor. For A, B, C with an advertisement
			// playing and B as the anchor, it returns C.
			var foundCurrentItem = false;
			if (ActiveItems != null)
			{
				foreach (var item in ActiveItems)
				{
					if (!invalidMedia.Contains(item.Media.ID))
					{
						if (foundCurrentItem && item.Media.IsPlayable)
						{
							nextItem = item;
							break;
						}
						// The mark is set after the check above, so the current item itself is
						// never returned.
						if (item == currentPlaybackItem || item == lastPlaybackSongBeforeSpecial)
							foundCurrentItem = true;
					}
				}
			}
			if (nextItem != null)
			{
				if (nextItem == previouslyFoundNextItem)
				{
					LogInfo($"Next item is same as previously found - this would result in a loop if the next item fails to load. {nextItem}");
					nextItem = null;
				}
				else LogInfo($"Found next item {nextItem}.");
			}
			else LogInfo("Next item not found.");
			previouslyFoundNextItem = nextItem;
			return nextItem;
		}

		/// <summary>
		/// Lists up to maximum entries of song, playlist name and request ID: the current song
		/// unless it is an advertisement, queued requests, the rest of the active order after the
		/// anchor, then the next playlist from its start.
		/// </summary>
		private List<(ISong, string, int?)> FindUpcomingSongs(int maximum)
		{
			LogInfo($"Finding upcoming {maximum} songs.");
			var jukeboxRequestPlaylistName = Strings.PlaybackTrackJukeboxRequest;
			var upcomingSongs = new List<(ISong, string, int?)>();

			var currentItem = this.currentPlaybackItem;
			if (!currentItem.Media.IsAdvertisement)
			{
				LogInfo($"Adding current song.");
				// currentPlaybackItem must be set, and any media that isn't an advertisement is
				// cast to ISong.
				upcomingSongs.Add(((ISong)currentItem.Media, currentItem.ViaJukeboxRequest ? jukeboxRequestPlaylistName : currentPlaylist.Name, currentItem.JukeboxRequestID));
			}

			if (upcomingSongs.Count < maximum)
			{
				LogInfo($"Adding queued jukebox song requests.");
				foreach (var item in this.requestedSongs.Values)
				{
					upcomingSongs.Add(((ISong)item.Media, jukeboxRequestPlaylistName, item.JukeboxRequestID));
					if (upcomingSongs.Count >= maximum) break;
				}
			}

			if (upcomingSongs.Count < maximum)
			{
				LogInfo($"Adding songs from the current playlist.");
				var foundCurrentItem = false;
				foreach (var item in this.ActiveItems)
				{
					if (item == this.lastPlaybackSongBeforeSpecial)
						foundCurrentItem = true;
					else if (foundCurrentItem && item.Media is ISong song)
					{
						upcomingSongs.Add((song, this.currentPlaylist.Name, null));
						if (upcomingSongs.Count >= maximum) break;
					}
				}
			}

			if (upcomingSongs.Count < maximum)
			{
				LogInfo("Not enough songs yet! Adding more from the next playlist.");
				// With repeat, this reads the current playlist's raw Items, not the filtered or
				// shuffled lists, so recurrent songs and the original order appear here.
				var playlistForNextItem = this.IsRepeatModeActive
					? this.currentPlaylist as IPlaylist
					: this.MediaLibrary.CreatePlayAllPlaylist();
				foreach (var item in playlistForNextItem.Items)
				{
					if (item is ISong song)
					{
						upcomingSongs.Add((song, playlistForNextItem is PlayAllPlaylist ? Strings.PlayAll : playlistForNextItem.Name, null));
						if (upcomingSongs.Count >= maximum) break;
					}
				}
			}

			LogInfo($"{upcomingSongs.Count} upcoming songs found.");
			return upcomingSongs;
		}

		#endregion

		#region Blocking APIs

		/// <summary>
		/// Runs after each track change. An advertisement advances the advertisement index and
		/// resets the song count; any other track adds one. With 3 advertisements, index 2 becomes
		/// 3 and wraps to 0.
		/// </summary>
		private async Task IncrementAdvertisementCountersAsync()
		{
			if (Account.Configuration.HasAdvertisements && CurrentMedia != null)
			{
				var advertisementsPlaylist = await MediaLibrary.GetAdvertisementsPlaylistAsync();
				if (advertisementsPlaylist != null)
				{
					var advertisementCount = advertisementsPlaylist.Items.Count;
					if (advertisementCount > 0)
					{
						if (CurrentMedia.IsAdvertisement)
						{
							// Play next advertisement (and reset played count) if required next time
							nextAdvertisementIndexToPlay++;
							if (nextAdvertisementIndexToPlay >= advertisementCount)
								nextAdvertisementIndexToPlay %= advertisementCount;
							songsPlayedSinceAdvertisement = 0;
						}
						else songsPlayedSinceAdvertisement++;
					}
				}
			}
		}

		/// <summary>
		/// Same scheme for recurrent songs. Advertisements don't count toward the recurrent
		/// frequency, while any other non-recurrent track adds one.
		/// </summary>
		private async Task IncrementRecurrentPlaylistCountersAsync()
		{
			if (Account.Configuration.HasRecurrentPlaylist && CurrentMedia != null && recurrentPlaylistSongs.Any())
			{
				var recurrentPlaylistSongCount = recurrentPlaylistSongs.Count;
				if (recurrentPlaylistSongCount > 0)
				{
					if (recurrentPlaylistSongs.Select(i => i.ID).Contains(CurrentMedia.ID))
					{
						// Play from index
						nextRecurrentIndexToPlay++;
						if (nextRecurrentIndexToPlay >= recurrentPlaylistSongCount)
							nextRecurrentIndexToPlay %= recurrentPlaylistSongCount;
						songsPlayedSinceRecurrent = 0;
					}
					else if (!CurrentMedia.IsAdvertisement)
						songsPlayedSinceRecurrent++;
				}
			}
		}

		private void TrackPlayback()
		{
			if (Settings.PlaybackTrackingEnabled)
			{
				// Tell the server what we're playing.
				var media = currentPlaybackItem?.Media;
				if (media != null)
				{
					try
					{
						LogInfo($"Uploading playback event for {media}.");
						// The upload is fire-and-forget with a 10 s timeout; the catch sees only
						// exceptions thrown before the call returns its task.
						var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
						_ = API.AddPlaybackEventForDeviceAsync(Settings.DeviceID, new PlaybackEvent
						{
							MediaID = media.ID
						}, timeout.Token);
					}
					catch (Exception ex)
					{
						LogError($"Failed to upload playback event for {media}.", ex);
					}

					LogInfo($"Logging playback for {media}.");
					// Analytics are recorded whatever happens to the upload.
					Analytics.TrackMediaPlayback(media);
				}
			}
		}

		#endregion

		#region Jukebox

		/// <summary>
		/// Runs on a background task and is fire-and-forget. It pulls new requests into the queue,
		/// then sends up to 50 upcoming songs, and it only logs on failure.
		/// </summary>
		private void SyncJukeboxSongsAsync()
		{
			_ = Task.Run(async () =>
			{
				// Skipped entirely while crossfading is on.
				if (CrossFadingEnabled)
				{
					LogInfo($"Crossfading is enabled, which isn't yet supported by the jukebox functionality.");
					return;
				}

				if (!(Account.Store?.JukeboxEnabled ?? false))
				{
					LogInfo($"Device license isn't bound to a store or jukebox isn't enabled, so nothing to do.");
					return;
				}

				try
				{
					{
						LogInfo("Getting & queuing any new jukebox requests from the server.");
						var requests = await API.GetJukeboxSongRequestsForDeviceAsync(Settings.DeviceID, new CancellationTokenSource(TimeSpan.FromSeconds(10)).Token);
						// Requests are queued before the upcoming list is built, so new requests
						// appear in it right away.
						await QueueRequestedJukeboxSongsAsync(requests);
					}

					{
						var upcomingSongs = new List<UpcomingSong>();
						foreach (var song in FindUpcomingSongs(50))
						{
							upcomingSongs.Add(new UpcomingSong
							{
								SongID = song.Item1.ID,
								PlaylistName = song.Item2,
								JukeboxSongRequestID = song.Item3
							});
						}

						LogInfo($"Sending upcoming songs to server.");
						await API.SetUpcomingJukeboxSongsForDeviceAsync(Settings.DeviceID, upcomingSongs, new CancellationTokenSource(TimeSpan.FromSeconds(10)).Token);
					}
				}
				catch (Exception ex)
				{
					LogError("Failed to sync jukebox songs.", ex);
				}
			});
		}

		/// <summary>
		/// Matches each request first against the active order, then against all downloaded songs.
		/// A song already queued is skipped, so the first request for it keeps its request ID.
		/// </summary>
		private async Task QueueRequestedJukeboxSongsAsync(IEnumerable<JukeboxSongRequest> requests)
		{
			// The sequence is enumerated more than once here, so it must give the same items each
			// time.
			if (requests.Count() > 0)
			{
				// Report on request IDs.
				foreach (var request in requests)
				{
					LogInfo($"Got a jukebox request for <{request.SongID}> from jukebox user ID={request.UserID}.");
				}

				var allSongsAsDictionary = (await App.ServiceProvider.GetService<IDatabaseService>().GetAllDownloadedSongsAsync())
					.ToDictionary(song => song.ID);

				// This is the live list behind ActiveItems, not a copy, so the removal below takes
				// the song out of its normal place and it plays only from the jukebox queue.
				var orderedItems = ActiveItems;
				foreach (var request in requests)
				{
					var songID = request.SongID;

					// First attempt to match from current playlist
					for (int i = 0; i < orderedItems.Count; i++)
					{
						var item = orderedItems[i];
						if (item.Media.ID == songID && !requestedSongs.ContainsKey(songID))
						{
							LogInfo($"Found the jukebox request for <{songID}> in the current playlist. Queuing it up for playback.");
							requestedSongs.Add(songID, new PlaybackItem(item.Media, false, request.ID));
							orderedItems.RemoveAt(i);
							i--;
							break;
						}
					}

					// Next attempt to match from all songs
					if (!requestedSongs.ContainsKey(songID) && allSongsAsDictionary.TryGetValue(songID, out var song))
					{
						LogInfo($"Found the jukebox request for <{songID}> in the library. Queuing it up for playback.");
						// A library match becomes a new item, so it never equals an item in the
						// playlist lists.
						requestedSongs.Add(songID, new PlaybackItem(song, false, request.ID));
					}
				}
			}
			else LogInfo($"Nothing to queue.");
		}

		#endregion

		#endregion

		#region Internal event handlers

		private void OnPlaybackStarted()
		{
			// CurrentMedia is read at raise time; in PlayItem this runs before HandleTrackChange
			// updates currentPlaybackItem.
			PlaybackStarted?.Invoke(this, new PlaybackStateChangedEventArgs(CurrentPlaylist, CurrentMedia, CurrentMediaIsViaRecurrentPlaylist, CurrentMediaIsJukeboxRequest));
			OnStateChanged();
			// Publishing isn't awaited.
			PlaybackPublishingService.PublishEventAsync(Models.PlaybackEventType.Play, CurrentMedia, currentPlayer?.Position, currentPlayer?.Duration);
		}

		private void OnPlaybackPaused()
		{
			PlaybackPaused?.Invoke(this, new PlaybackStateChangedEventArgs(CurrentPlaylist, CurrentMedia, CurrentMediaIsViaRecurrentPlaylist, CurrentMediaIsJukeboxRequest));
			OnStateChanged();
			PlaybackPublishingService.PublishEventAsync(Models.PlaybackEventType.Pause, CurrentMedia, currentPlayer?.Position, currentPlayer?.Duration);
		}

		private void OnStateChanged()
		{
			StateChanged?.Invoke(this, new PlaybackStateChangedEventArgs(CurrentPlaylist, CurrentMedia, CurrentMediaIsViaRecurrentPlaylist, CurrentMediaIsJukeboxRequest));
		}

		private void OnPlaybackFinished()
		{
			PlaybackFinished?.Invoke(this, new PlaybackStateChangedEventArgs(CurrentPlaylist, null, false, false));
		}

		private void OnMediaChanged()
		{
			MediaChanged?.Invoke(this, new PlaybackStateChangedEventArgs(CurrentPlaylist, CurrentMedia, CurrentMediaIsViaRecurrentPlaylist, CurrentMediaIsJukeboxRequest));
			PlaybackPublishingService.PublishEventAsync(Models.PlaybackEventType.Play, CurrentMedia, currentPlayer?.Position, currentPlayer?.Duration);
		}

		/// <summary>
		/// Every 250 ms, compares the player's IsPlaying with the last value seen and raises
		/// PlaybackStarted or PlaybackPaused on a change; nothing is raised while a debugger is
		/// attached.
		/// </summary>
		private void OnPlaybackTimerFired(object sender, EventArgs e)
		{
			var player = currentPlayer;
			if (!System.Diagnostics.Debugger.IsAttached && player != null && (player.IsPlaying != isNativePlayerPlaying))
			{
				// This is necessary due to hacky problems with some of the wave providers.
				LogInfo($"Native & wrapper players disagree on {nameof(IsPlaying)} state. Native={isNativePlayerPlaying}, wrapper={player.IsPlaying}. Handling.");
				if (player.IsPlaying)
				{
					isNativePlayerPlaying = true;
					OnPlaybackStarted();
				}
				else
				{
					isNativePlayerPlaying = false;
					OnPlaybackPaused();
				}
			}
		}

		/// <summary>
		/// Detects stalls, records the position, forwards the event, starts the queued crossfade
		/// player and runs the near-end jukebox sync.
		/// </summary>
		private void OnPositionChanged(object sender, Audio.PositionChangedEventArgs e)
		{
			var player = currentPlayer;
			if (player == null) return;

			// Restart song from the beginning if it ends too early due to bad decode.
			if (IsPlaying)
			{
				// The position has to stay unchanged for 41 callbacks in a row while playing
				// before the track is skipped; any movement resets the count.
				if (CurrentPosition == player.Position)
				{
					if (invalidDecodeCount > 0)
						LogDebug("Native player says it's playing, but playback head isn't progressing. Invalid media? Letting it run for a bit...");
					invalidDecodeCount++;
					if (invalidDecodeCount > 40)
					{
						var media = CurrentMedia;
						LogError($"Failed to decode media: <{media.ID}> '{media.Title}'. Skipping to next item...");

						Analytics.TrackFailedPlayback(media);

						invalidDecodeCount = 0;
						NextImpl();
						return;
					}
				}
				else invalidDecodeCount = 0;
				CurrentPosition = player.Position;
			}

			// Listeners get the player's reported position, which can differ from CurrentPosition
			// when not playing.
			PositionChanged?.Invoke(this, new PositionChangedEventArgs(CurrentPlaylist, CurrentMedia, e.Position));

			// This is a bit hacky, but we need to make sure the audio player starts playing from the very beginning.
			if (CrossFadingEnabled && queuedPlayer != null && player.IsPlaying && !queuedPlayer.IsPlaying && player.IsFadingOut)
			{
				LogInfo("Crossfading enabled, and current track is fading out, so starting queued track fading in.");
				queuedPlayer.Play();
			}

			// Publish jukebox songs when the current track is about to finish in 20-30 seconds.
			if (!trackEndingPublishExecuted)
			{
				if (Account.Store?.JukeboxEnabled ?? false)
				{
					// Uses the media's duration. At 200 s with 175 s played, 25 s remain, which
					// falls in the exclusive 20 to 30 s window, so the sync runs once.
					var duration = currentPlaybackItem.Media.Duration - this.CurrentPosition;
					if (duration.TotalSeconds > 20 && duration.TotalSeconds < 30)
					{
						LogInfo("The current track is nearly finished, so deal with jukebox requests & publishing upcoming songs.");
						trackEndingPublishExecuted = true;
						SyncJukeboxSongsAsync();
					}
				}
			}
		}

		/// <summary>
		/// With crossfading, the queued player is promoted and HandleTrackChange binds it and
		/// preloads the next item. Without crossfading, NextImpl builds a new player via PlayItem.
		/// </summary>
		private void OnTrackCompleted(object sender, EventArgs e)
		{
			if (CrossFadingEnabled)
			{
				// Tear down current audio player & start playing queued audio player, which has already started fading in.
				LogInfo("Crossfading enabled, so tearing down current audio player & starting queued audio player.");
				DestroyPlayer(currentPlayer);
				currentPlayer = queuedPlayer;
				queuedPlayer = null;

				if (queuedPlaybackItem != null)
					HandleTrackChange(queuedPlaybackItem);
				else
				{
					LogWarning("Queued item is null. What happened to it? Playing next instead.");
					NextImpl();
				}
			}
			else
			{
				LogInfo("Playing next item.");
				NextImpl();
			}
		}

		/// <summary>
		/// Since this is usually due to a crash/audio service restart, we must wait
		/// a couple of seconds for the audio service to restart.
		/// </summary>
		private void OnPlaybackFailed(object sender, ErrorEventArgs e)
		{
			LogError($"Native player playback failed (exception '{e?.Message}'). It might have been a service failure, so waiting for a possible restart before continuing next track.", e?.Exception);
			WelbeBex.Xplat.Async.DoAfter(2d, () =>
			{
				// Goes through the public Next, so the library readiness check applies after the
				// delay.
				Next(false);
			});
		}

		private void OnPlaybackError(string message)
		{
			PlaybackError?.Invoke(this, new ErrorEventArgs(message));
		}

		private void OnAudioOutputDeviceChanged(object sender, OutputDeviceChangedEventArgs e)
		{
			// Any output change rebuilds the players through Restart, keeping position and paused
			// state.
			Restart();
		}

		#endregion
	}
}
