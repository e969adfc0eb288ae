using System.Collections.Generic;
using System.Linq;
using Nito.AsyncEx;
using tordaVel.Player.Services;

namespace tordaVel.Player.Models
{
    /// <summary>
    /// Builds a play-all list of every distinct downloaded song across the library's ordinary
    /// playlists. On the first read of Items it fetches all playlists from the media library
    /// service. It skips other play-all playlists and the advertisement, recurrent, favourites,
    /// blocked and aggregate subscription kinds, then collects songs in first-seen order. The list
    /// is cached after that. HasItems asks the service for a playable song count instead, so
    /// checking it does not trigger the build.
    /// </summary>
    public class PlayAllPlaylist : DynamicPlaylist
    {
        public const string PlayAllPlaylistKey = "PlayAllPlaylist";

        List<IAudioMedia> media;

        /// <summary>
        /// The base receives null, so its own list is empty; media stays null until the first read
        /// of Items builds it.
        /// </summary>
        public PlayAllPlaylist(IMediaLibraryService mediaLibrary) : base(PlayAllPlaylistKey, Strings.PlayAll, null)
        {
            MediaLibrary = mediaLibrary;
        }

        IMediaLibraryService MediaLibrary { get; }

        public override bool HasItems => MediaLibrary.GetPlayableSongCount() > 0;

        public override List<IAudioMedia> Items
        {
            get
            {
                if (media == null)
                {
                    // Blocks the calling thread until the async gathering finishes and media is
                    // assigned.
                    AsyncContext.Run(async () =>
                    {
                        var dict = new OrderedDictionary<string, ISong>();
                        var playlists = from i in await MediaLibrary.GetAllPlaylistsAsync() where (!(i is PlayAllPlaylist) && !(i is AdvertisementsPlaylist) && !(i is RecurrentPlaylist) && !(i is FavouritesPlaylist) && !(i is SkippedPlaylist) && !(i is SubscriptionPlaylist subscriptionPlaylist && subscriptionPlaylist.IsAggregate)) select i;
                        foreach (var playlist in playlists)
                        {
                            if (playlist.HasItems)
                            {
                                foreach (var song in playlist.Items)
                                {
                                    if (song is ISong libSong)
                                    {
                                        // Undownloaded subscription songs are skipped, and so is
                                        // any ID already collected. Example: P1 [s1, s2] and P2
                                        // [s2, s3] give [s1, s2, s3].
                                        if (!(song is UndownloadedSubscriptionSong) && !dict.ContainsKey(song.ID))
                                        {
                                            dict.Add(libSong.ID, libSong);
                                        }
                                    }
                                }
                            }
                        }
                        this.media = dict.Values.Select(i => (IAudioMedia)i).ToList();
                    });
                }

                return media;
            }
        }
    }
}
