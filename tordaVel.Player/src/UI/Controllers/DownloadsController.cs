/*
 * Lists playlists the database reports as not yet downloaded and shows live progress on their rows
 * while the download service runs. After the view loads it subscribes to the service's progress
 * and completion events and starts the service through Async.DoAfter with a delay of 1. Each event
 * re-queries the database on a background task and rebinds on the main thread only when the count
 * or order of playlist keys changed; progress events also update matching visible rows directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelbeBex.Xplat;
using WelbeBex.Xplat.Location;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;
using tordaVel.Player.Models;
using Alert = WelbeBex.Xplat.UI.Alert;
using tordaVel.Player.UI.Views;

#pragma warning disable CS0067

namespace tordaVel.Player.UI.Controllers
{

    public class DownloadsController : ListController<SubscriptionPlaylist>
    {
        #region Fields

        /// <summary>
        /// Cache shared by LoadData and OnPlaylistsChanged; null until the first load, then
        /// replaced as a whole by a fresh query result.
        /// </summary>
        private List<SubscriptionPlaylist> undownloadedPlaylists;

        #endregion

        #region Initialise

        public DownloadsController()
        {
            Title = Strings.DownloadsControllerTitle;
        }
        
        protected override string NoDataText
        {
            get => Strings.NoDownloadsLabel;
        }

        public override void PostViewDidLoadShared()
        {
            base.PostViewDidLoadShared();

            DownloadService.DownloadProgressChanged += OnDownloadProgressChanged;
            DownloadService.DownloadsComplete += OnDownloadComplete;

            Async.DoAfter(1, () =>
            {
                DownloadService.Start();
            });
        }

        public override void ViewDidUnloadShared()
        {
            DownloadService.DownloadProgressChanged -= OnDownloadProgressChanged;
            DownloadService.DownloadsComplete -= OnDownloadComplete;

            base.ViewDidUnloadShared();
        }

        /// <summary>
        /// Queries the database only on the first call; later calls return the cached list until
        /// OnPlaylistsChanged swaps in a new one.
        /// </summary>
        protected override async Task<List<SubscriptionPlaylist>> LoadData()
        {
            if (undownloadedPlaylists == null)
            {
                undownloadedPlaylists = (await Database.GetUndownloadedPlaylistsAsync()).ToList();
            }

            return undownloadedPlaylists;
        }

        #endregion

        #region Methods

        private void OnPlaylistsChanged()
        {
            // Runs off the main thread and returns early when no data has been bound yet, since
            // there is nothing to compare against.
            Task.Run(async () =>
            {
                var current = Data;

                if (current == null)
                {
                    return;
                }

                var updated = (await Database.GetUndownloadedPlaylistsAsync()).ToList();

                // Compares count first, then keys in order: keys [A,B] against [A,C] differ at
                // index 1, and [A,B,C] against [B,C] differ in count; either triggers a rebind.
                var needsUpdate = current.Count != updated.Count;
                if (!needsUpdate)
                {
                    for (int i = 0; i < current.Count; i++)
                    {
                        if (current[i].Key != updated[i].Key)
                        {
                            needsUpdate = true;
                            break;
                        }
                    }
                }

                if (needsUpdate)
                {
                    undownloadedPlaylists = updated;
                    // BindData touches the UI, so it is sent to the main thread.
                    Async.DoOnMain(() =>
                    {
                        BindData();
                    });
                }
            });
        }

        private void OnDownloadProgressChanged(object sender, DownloadProgressEventArgs e)
        {
            OnPlaylistsChanged();
            // Runs alongside the background refresh; only visible rows whose playlist key matches
            // the event get the new progress.
            Async.DoOnMain(() =>
            {
                // The cast holds because CreateRow only creates DownloadListViewRow.
                foreach (DownloadListViewRow row in ListView.VisibleRows)
                {
                    if (row.Playlist.Key == e.Playlist.Key)
                    {
                        row.BindProgress(e);
                    }
                }
            });
        }

        private void OnDownloadComplete(object sender, System.EventArgs e)
        {
            OnPlaylistsChanged();
        }

        #endregion

        #region Layout 

        /// <summary>
        /// Every row has the same fixed height.
        /// </summary>
        public override int GetRowHeight(RowPath rowPath)
        {
            return 70;
        }

        public override IListViewRow CreateRow(System.Type rowType)
        {
            return this.CreateView<DownloadListViewRow>();
        }

        public override void BindRow(RowPath rowPath, IListViewRow row)
        {
            ((DownloadListViewRow)row).Playlist = Data[rowPath.Row];
        }

        public override void OnRowActioned(RowPath rowPath)
        {
        }

        #endregion
    }

}
