/*
 * Builds the playlist list the player shows and keeps the subscription's playlists in step with
 * the API. SyncPlaylistsAsync asks the API for playlists, stores them through the database, raises
 * LibraryChanged when the database reports a change and then starts the download service. Saving
 * and deleting a user playlist raise the same event. IsReady turns true after the first full
 * playlist read or the first completed sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using tordaVel.Player.Models;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// The library of playlists: the subscription's, kept in step with the API in the database, and the user's own.
    /// </summary>
    public class MediaLibraryService : IMediaLibraryService
    {
        /// <summary>
        /// Lets only one sync run at a time; a second caller waits for the first to finish rather
        /// than being turned away, so two syncs never store playlists at the same time.
        /// </summary>
        readonly SemaphoreSlim syncLock = new SemaphoreSlim(1, 1);

        public MediaLibraryService(ILogger<MediaLibraryService> log, IApplication application, ISettingsService settings, IAPIClient api, IDatabaseService database, IPlatformService platform, IAudioMediaDownloadService downloadService)
        {
            Log = log;
            Application = application;
            Settings = settings;
            API = api;
            Database = database;
            Platform = platform;
            DownloadService = downloadService;
        }

        ILogger Log { get; }
        IApplication Application { get; }
        ISettingsService Settings { get; }
        IAPIClient API { get; }
        IDatabaseService Database { get; }
        IPlatformService Platform { get; }
        IAudioMediaDownloadService DownloadService { get; }

        public bool IsReady { get; private set; }

        public event EventHandler<MediaLibraryChangedEventArgs> LibraryChanged;

        public async Task<IEnumerable<IPlaylist>> GetAllPlaylistsAsync()
        {
            // Play All always comes first, then the stored playlists in the order the database
            // returns them, then favourites, skipped and the music library songs, so the fixed
            // entries stay at both ends however many playlists are stored.
            var playlists = new List<IPlaylist> { this.CreatePlayAllPlaylist() };
            playlists.AddRange(await Database.GetPlaylistsAsync());
            playlists.Add(FavouritesPlaylist.Instance);
            playlists.Add(SkippedPlaylist.Instance);
            playlists.Add(MusicLibrarySongsPlaylist.Instance);

            // One full read of the library is enough to call it ready, even before any sync has
            // finished.
            IsReady = true;
            return playlists;
        }

        /// <summary>
        /// AsyncContext.Run blocks the calling thread until the database task completes, turning
        /// this into a synchronous count.
        /// </summary>
        public int GetPlayableSongCount() => AsyncContext.Run(() => Database.GetAllDownloadedSongsAsync()).Count();

        public int GetUndownloadedItemCount()
        {
            return AsyncContext.Run(async () =>
            {
                // A set, so media shared by playlists is counted once: playlists waiting for {a,
                // b} and {b, c} give 3, not 4.
                var mediaIDs = new HashSet<string>();
                foreach (var playlist in await Database.GetUndownloadedPlaylistsAsync())
                {
                    foreach (var item in await Database.GetUndownloadedMediaForPlaylistAsync(playlist))
                        mediaIDs.Add(item.ID);
                }
                return mediaIDs.Count;
            });
        }

        public async Task SavePlaylistAsync(IPlaylist playlist)
        {
            // Only DynamicPlaylist instances are stored; any other kind is logged and left
            // unsaved, and no change event is raised.
            if (playlist is DynamicPlaylist dynamicPlaylist)
            {
                await Database.SavePlaylistAsync(dynamicPlaylist);
                OnLibraryChanged(new[] { playlist });
            }
            else
            {
                Log.Warning($"Only the user's own playlists are saved, not {playlist}.");
            }
        }

        public async Task DeletePlaylistAsync(string key)
        {
            // The lookup comes before the delete so the change event can carry the playlist; a
            // null lookup still raises the event, with an empty list.
            var playlist = await this.GetPlaylistAsync(key);
            await Database.DeletePlaylistAsync(key);
            OnLibraryChanged(playlist == null ? new IPlaylist[0] : new[] { playlist });
        }

        public async Task RemoveItemFromPlaylistAsync(DynamicPlaylist playlist, IAudioMedia item)
        {
            // Nothing is saved when RemoveItems reports that no item was removed.
            if (playlist.RemoveItems(new[] { item }) && !(playlist is FavouritesPlaylist) && !(playlist is SkippedPlaylist))
            {
                // The favourites and skipped playlists save themselves when their items change.
                await SavePlaylistAsync(playlist);
            }
        }

        /// <summary>
        /// Asks the API for the subscription's playlists, for as much as the free space on the device holds, and stores
        /// them; says so when the library changed, and has what isn't downloaded yet downloaded.
        /// </summary>
        public async Task<SyncSubscriptionPlaylistsResult> SyncPlaylistsAsync()
        {
            await syncLock.WaitAsync();
            try
            {
                var availableStorageInBytes = await Platform.GetFreeStorageSpaceAsync(Application.MediaDirectory());
                // With no configuration loaded, Settings.Configuration is null and high quality
                // audio counts as off.
                var highQualityAudioEnabled = Settings.Configuration?.HighQualityAudioEnabled ?? false;
                Log.Info($"Syncing the subscription playlists ({availableStorageInBytes:n0} bytes free, high quality audio: {highQualityAudioEnabled})...");

                // If the API call or the save throws, IsReady and the event are skipped and the
                // finally block still releases the lock.
                using var timeout = new CancellationTokenSource(TimeSpan.FromMinutes(2));
                var playlists = (await API.GetPlaylistsAsync(Settings.DeviceID, availableStorageInBytes, highQualityAudioEnabled, timeout.Token)).ToList();
                var result = await Database.SaveSubscriptionPlaylistsAsync(playlists);
                IsReady = true;

                // Only a change the database reports raises LibraryChanged; the download service
                // is started either way.
                if (result.DatabaseWasModified)
                {
                    Log.Info("The library changed.");
                    // Listeners receive every playlist the API returned, not only the ones that
                    // changed.
                    OnLibraryChanged(playlists);
                }

                // New media, and any a download left unfinished before, is downloaded now.
                DownloadService.Start();
                return result;
            }
            finally
            {
                syncLock.Release();
            }
        }

        void OnLibraryChanged(IEnumerable<IPlaylist> changedPlaylists)
        {
            LibraryChanged?.Invoke(this, new MediaLibraryChangedEventArgs(changedPlaylists));
        }
    }
}
