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

        Task<IEnumerable<IAudioMedia>> GetMediaForPlaylistAsync(IPlaylist playlist);
        Task<IEnumerable<IUndownloadedSubscriptionAudioMediaItem>> GetUndownloadedMediaForPlaylistAsync(SubscriptionPlaylist playlist);
        int GetMediaCountForPlaylist(SubscriptionPlaylist playlist);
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
        Task<IEnumerable<ISong>> SearchSongsAsync(string query);
        Task<IEnumerable<IPlaylist>> SearchPlaylistsAsync(string query);
    }
}
