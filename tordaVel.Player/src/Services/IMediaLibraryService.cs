using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using tordaVel.Player.Models;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// The player's playlists: those of the subscription, kept in step with the API, and the user's own.
    /// </summary>
    public interface IMediaLibraryService
    {
        /// <summary>
        /// Whether the library has been loaded and can be played from.
        /// </summary>
        bool IsReady { get; }

        /// <summary>
        /// Loading the playlists also marks the library as ready.
        /// </summary>
        Task<IEnumerable<IPlaylist>> GetAllPlaylistsAsync();

        /// <summary>
        /// Blocks the caller until the count is known.
        /// </summary>
        int GetPlayableSongCount();

        /// <summary>
        /// Media that sit in several playlists are counted once.
        /// </summary>
        int GetUndownloadedItemCount();

        Task SavePlaylistAsync(IPlaylist playlist);

        Task DeletePlaylistAsync(string key);

        Task RemoveItemFromPlaylistAsync(DynamicPlaylist playlist, IAudioMedia item);

        /// <summary>
        /// Brings the subscription playlists in step with the API.
        /// </summary>
        Task<SyncSubscriptionPlaylistsResult> SyncPlaylistsAsync();

        /// <summary>
        /// Raised with the playlists that changed, which may be none.
        /// </summary>
        event EventHandler<MediaLibraryChangedEventArgs> LibraryChanged;
    }
}
