/*
 * Queries the media library for common views, each starting from the full playlist list the
 * service returns: every distinct playable song, the playlists worth browsing, a playlist by key,
 * and the advertisements and recurrent playlists. Each query fetches that list afresh, and none of
 * them changes the library's playlists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using tordaVel.Player.Models;
using tordaVel.Player.Services;

namespace tordaVel.Player
{
    public static class IMediaLibraryService_Extensions
    {
        public static async Task<IEnumerable<ISong>> GetAllPlayableSongsAsync(this IMediaLibraryService mediaLibraryService)
        {
            // The ordered dictionary keeps the first song seen for each ID in playlist order, so a
            // song found in several playlists appears once, where it first occurred.
            var dict = new OrderedDictionary<string, ISong>();

            var playlists = await mediaLibraryService.GetAllPlaylistsAsync();
            foreach (var playlist in playlists)
            {
                if (playlist.HasItems)
                {
                    foreach (var item in playlist.Items)
                    {
                        // Undownloaded subscription songs are left out even though they are songs.
                        if (item is ISong song && !(item is UndownloadedSubscriptionSong) && !dict.ContainsKey(item.ID))
                            dict.Add(item.ID, song);
                    }
                }
            }

            return dict.Values.ToList();
        }

        public static async Task<IEnumerable<IPlaylist>> GetBrowseablePlaylistsAsync(this IMediaLibraryService mediaLibraryService)
        {
            var playlists = (await mediaLibraryService.GetAllPlaylistsAsync()).ToList();

            // Filtering works on a copied list; stepping i back after RemoveAt keeps the playlist
            // that shifts into slot i from being skipped.
            for (int i = 0; i < playlists.Count; i++)
            {
                var playlist = playlists[i];

                //Remove default playlists
                bool remove = false;
                // Built-in playlists are dropped whatever they hold; of the rest, empty playlists
                // are dropped unless they are custom playlists, which stay even when empty.
                if (!remove) remove = playlist is MusicLibrarySongsPlaylist
                    || playlist is FavouritesPlaylist
                    || playlist is SkippedPlaylist
                    || playlist is AdvertisementsPlaylist
                    || playlist is RecurrentPlaylist;

                //Remove empty playlists
                if (!remove) remove = !(playlist is CustomPlaylist) && !playlist.HasItems;

                //Remove playlists
                if (remove)
                {
                    playlists.RemoveAt(i);
                    i--;
                }
            }

            return playlists;
        }

        public static async Task<IPlaylist> GetPlaylistAsync(this IMediaLibraryService mediaLibraryService, string key)
        {
            var playlists = await mediaLibraryService.GetAllPlaylistsAsync();
            // Returns the first playlist whose key is exactly equal, or null when none matches.
            return playlists
                .Where(i => i.Key == key) //Case sensitive!
                .FirstOrDefault();
        }

        public static async Task<IPlaylist> GetAdvertisementsPlaylistAsync(this IMediaLibraryService mediaLibraryService)
        {
            var playlists = await mediaLibraryService.GetAllPlaylistsAsync();
            // When the library has none, a newly constructed advertisements playlist is returned,
            // so the result is never null; this method doesn't add that playlist to the library.
            return playlists
                .Where(i => i is AdvertisementsPlaylist)
                .FirstOrDefault()
                ?? new AdvertisementsPlaylist();
        }

        public static async Task<IPlaylist> GetRecurrentPlaylistAsync(this IMediaLibraryService mediaLibraryService)
        {
            var playlists = await mediaLibraryService.GetAllPlaylistsAsync();
            // Unlike the advertisements lookup, this returns null when there is no recurrent
            // playlist.
            return playlists
                .Where(i => i is RecurrentPlaylist)
                .FirstOrDefault();
        }

        public static PlayAllPlaylist CreatePlayAllPlaylist(this IMediaLibraryService mediaLibraryService)
        {
            return new PlayAllPlaylist(mediaLibraryService);
        }

        public static async Task<bool> ContainsPlaylistAsync(this IMediaLibraryService mediaLibraryService, string key)
        {
            // Runs a full key lookup, so each check fetches all playlists again.
            return (await mediaLibraryService.GetPlaylistAsync(key)) != null;
        }
    }
}
