using System.Collections.Generic;
using System.Threading.Tasks;
using tordaVel.Player.Models;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// The device's database of playlists and their media.
    /// </summary>
    public interface IDatabaseService
    {
        Task InitialiseAsync();

        /// <summary>
        /// The stored playlists: those of the subscription and the user's own custom ones.
        /// </summary>
        Task<IEnumerable<BasePlaylist>> GetPlaylistsAsync();

        /// <summary>
        /// Stores the subscription's playlists as the API gives them, in place of those stored: new playlists and media are
        /// added, the metadata of known media is brought up to date, and what the API no longer gives is removed.
        /// </summary>
        Task<SyncSubscriptionPlaylistsResult> SaveSubscriptionPlaylistsAsync(IEnumerable<SubscriptionPlaylist> playlists);

        /// <summary>
        /// Stores one of the user's playlists (custom, favourites, skipped) with its items.
        /// </summary>
        Task SavePlaylistAsync(DynamicPlaylist playlist);

        Task DeletePlaylistAsync(string key);

        /// <summary>
        /// Records that the media's audio file is in the media folder.
        /// </summary>
        Task SetMediaDownloadedAsync(string mediaID);

        Task<IEnumerable<IAudioMedia>> GetMediaForPlaylistAsync(IPlaylist playlist);
        /// <summary>
        /// The download service casts each item to BaseSubscriptionAudioMedia, so the items
        /// returned must be of that type.
        /// </summary>
        Task<IEnumerable<IUndownloadedSubscriptionAudioMediaItem>> GetUndownloadedMediaForPlaylistAsync(SubscriptionPlaylist playlist);
        int GetMediaCountForPlaylist(SubscriptionPlaylist playlist);
        /// <summary>
        /// An empty result ends a download run at once with DownloadsComplete.
        /// </summary>
        Task<IEnumerable<SubscriptionPlaylist>> GetUndownloadedPlaylistsAsync();

        Task<IEnumerable<ISong>> GetAllDownloadedSongsAsync();
        Task<IEnumerable<IAudioMedia>> GetAllDownloadedMediaAsync();

        /// <summary>
        /// The downloaded songs by the artist, of the album and of the genre; each left out (null) matches any.
        /// </summary>
        Task<IEnumerable<ISong>> GetSongsAsync(string artist, string album, string genre = null);
        Task<IEnumerable<ISong>> GetSongsWithBPMAsync();
        Task<IEnumerable<Album>> GetAllAlbumsAsync();
        Task<IEnumerable<Album>> GetAlbumsForArtistsAsync(Artist[] artists);
        Task<IEnumerable<Artist>> GetArtistsForGenreAsync(Genre genre);
        Task<IEnumerable<Album>> GetAlbumsForGenreAsync(Genre genre);
        Task<IEnumerable<ISong>> GetSongsForGenreAsync(Genre genre);
        Task<IEnumerable<Genre>> GetAllGenresAsync();
        Task<Genre> GetGenreByNameAsync(string name);

        Task<IEnumerable<Artist>> SearchArtistsAsync(string query);
        Task<IEnumerable<Album>> SearchAlbumsAsync(string query);
        Task<IEnumerable<SubscriptionSong>> SearchSongsAsync(string query);
        Task<IEnumerable<SubscriptionPlaylist>> SearchPlaylistsAsync(string query);
    }
}
