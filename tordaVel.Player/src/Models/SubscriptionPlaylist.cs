/*
 * Playlist fed by a subscription. It keeps two cached lists loaded from the database: the
 * downloaded items and the undownloaded ones. Each list loads on its first read through a blocking
 * AsyncContext.Run call. Both stay cached until KillItemCache clears them, and the next read then
 * reloads them. HasItems asks the database for a count on every call rather than loading Items.
 */
using System.Collections.Generic;
using System.Linq;
using Nito.AsyncEx;
using tordaVel.API.Models;

namespace tordaVel.Player.Models
{
    public class SubscriptionPlaylist : BasePlaylist, ISearchable
    {
        List<IAudioMedia> items;
        Services.IDatabaseService Database => Once<Services.IDatabaseService>.Get(() => (Services.IDatabaseService)App.ServiceProvider.GetService(typeof(Services.IDatabaseService)));
        List<IUndownloadedSubscriptionAudioMediaItem> undownloadedItems;
        public List<IUndownloadedSubscriptionAudioMediaItem> UndownloadedItems
        {
            get
            {
                if (undownloadedItems == null)
                {
                    var databaseService = Database;
                    undownloadedItems = AsyncContext.Run(() => databaseService.GetUndownloadedMediaForPlaylistAsync(this)).ToList();
                }

                return undownloadedItems;
            }
        }

        /// <summary>
        /// PlayAllPlaylist leaves out subscription playlists with this flag set.
        /// </summary>
        public bool IsAggregate { get; set; }

        public float PercentDownloaded
        {
            get
            {
                float downloaded = Items.Count;
                float total = downloaded + UndownloadedItems.Count;

                // Reads both lists, loading them if needed. Example: 30 downloaded and 10
                // undownloaded give 30 / 40 * 100 = 75. When both lists are empty the float
                // division is 0/0, which gives NaN.
                return downloaded / total * 100.0f;
            }
        }

        /// <summary>
        /// Clears both caches together, so the next reads of Items, UndownloadedItems or
        /// PercentDownloaded reload from the database.
        /// </summary>
        public void KillItemCache()
        {
            items = null;
            undownloadedItems = null;
        }

        public override MediaSource Source => MediaSource.Subscription;
        public override bool HasItems => Database.GetMediaCountForPlaylist(this) > 0;

        public override List<IAudioMedia> Items
        {
            get
            {
                if (items == null)
                {
                    var databaseService = Database;
                    items = AsyncContext.Run(() => databaseService.GetMediaForPlaylistAsync(this)).ToList();
                }

                return items;
            }
            // Replaces only the downloaded cache; the undownloaded list keeps whatever it already
            // holds.
            set
            {
                this.items = value;
            }
        }

        string ISearchable.Title => Name;
        string ISearchable.Description => null;
        bool ISearchable.HasThumbnail => false;
    }
}
