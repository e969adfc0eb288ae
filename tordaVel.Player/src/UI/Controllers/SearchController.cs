/*
 * Runs a text search over the local database and shows the results as a sectioned list, with one
 * section for each result kind that had any hits. Search stores the trimmed query and calls
 * BindData; LoadData runs the four searches on a worker thread and returns null when there is no
 * query. Each row shows its title and description at once. Its artwork loads on a worker thread
 * and is bound on the main thread only if the row still holds the same result. Tapping a result
 * builds a now-playing playlist from it and calls the handler given to the constructor, unless a
 * kiosk timeblock is active.
 */
using Nito.AsyncEx;
using tordaVel.Player.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using WelbeBex.Xplat;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;

namespace tordaVel.Player.UI.Controllers
{
    /// <summary>
    /// Each data item pairs a section title, the result kind, with that kind's results.
    /// </summary>
    public class SearchController : ListController<Tuple<string, List<ISearchable>>>
    {
        private Action presentPlaybackHandler;
        private string query;
        private Image placeholderImage;

        private ViewController ParentViewController
        {
            get
            {
                var parent = this.Parent as FrameworkElement;
                while (parent != null)
                {
                    if (parent is ViewController vc)
                    {
                        return vc;
                    }
                    parent = parent.Parent as FrameworkElement;
                }
                return null;
            }
        }

        private void BindNativeListViewRow(Views.ListViewRow row)
        {
        }

        public SearchController(Action presentPlaybackHandler)
        {
            this.presentPlaybackHandler = presentPlaybackHandler;
        }

        protected override string NoDataText => Strings.SearchControllerNoResults;

        public bool HasResults => Data != null && Data.Count > 0;

        public override void ViewDidLoadShared()
        {
            base.ViewDidLoadShared();
            View.BackgroundColour = Colour.Transparent;
        }

        protected override async Task<List<Tuple<string, List<ISearchable>>>> LoadData()
        {
            // Runs off the UI thread, and the four searches are awaited one after another; their
            // order (artists, albums, songs, playlists) is also the section order.
            var results = await Task.Run(async () =>
            {
                List<Tuple<string, List<ISearchable>>> results = null;
                // A null or empty query yields null rather than an empty list, and the background
                // colour below tells the two apart.
                if (!string.IsNullOrEmpty(query))
                {
                    results = new List<Tuple<string, List<ISearchable>>>();
                    var artists = (await Database.SearchArtistsAsync(query)).ToList<ISearchable>();
                    var albums = (await Database.SearchAlbumsAsync(query)).ToList<ISearchable>();
                    var songs = (await Database.SearchSongsAsync(query)).ToList<ISearchable>();
                    var playlists = (await Database.SearchPlaylistsAsync(query)).ToList<ISearchable>();

                    // Kinds with no hits are left out, so section indexes shift: if only songs and
                    // playlists match, songs is section 0.
                    if (artists.Count > 0)
                    {
                        results.Add(new Tuple<string, List<ISearchable>>(Strings.SearchControllerResultTypeArtists, artists));
                    }

                    if (albums.Count > 0)
                    {
                        results.Add(new Tuple<string, List<ISearchable>>(Strings.SearchControllerResultTypeAlbums, albums));
                    }

                    if (songs.Count > 0)
                    {
                        results.Add(new Tuple<string, List<ISearchable>>(Strings.SearchControllerResultTypeSongs, songs));
                    }

                    if (playlists.Count > 0)
                    {
                        results.Add(new Tuple<string, List<ISearchable>>(Strings.SearchControllerResultTypePlaylists, playlists));
                    }
                }
                return results;
            });

            // Transparent when no query ran, and dark grey otherwise, even when every search came
            // back empty.
            View.BackgroundColour = results == null ? Colour.Transparent : BrandColour.DarkGrey;
            return results;
        }

        public void Search(string query)
        {
            // A null query stays null and a whitespace-only one becomes empty, and LoadData treats
            // both as no query.
            this.query = query?.Trim();
            BindData();
        }

        protected override string GetTitleForSection(int section)
        {
            var dataItem = Data[section];
            var resultCount = dataItem.Item2.Count;
            // A count of 1 picks the single format and 2 or more the multiple format; both receive
            // the kind title and the count.
            return string.Format(resultCount > 1 ? Strings.SearchControllerResultSectionTitleMultiple : Strings.SearchControllerResultSectionTitleSingle,
                dataItem.Item1, resultCount);
        }

        public override int GetSectionCount() => Data?.Count ?? 0;

        public override int GetSectionHeaderHeight(int section) => 30;

        public override int GetRowCount(int section) => Data?[section].Item2.Count ?? 0;

        private void BindResultImage(ArtworkLoadResult<Image> artworkResult, IListViewRow row)
        {
            row.ImageView.AsNative<XImageView>(async(view) =>
            {
                view.Opacity = 0;
                view.Image = artworkResult.Artwork;
                // Artwork from the memory cache shows at once; any other source fades in over 500
                // ms from the opacity of 0 set above.
                if (artworkResult.CacheSource == CacheSource.Memory)
                {
                    view.Opacity = 1;
                }
                else
                {
                    view.BeginAnimation(OpacityProperty, new DoubleAnimation { To = 1, Duration = TimeSpan.FromMilliseconds(500) });
                }
            });
        }

        public override void BindRow(RowPath rowPath, IListViewRow row)
        {
            var result = Data[rowPath.Section].Item2[rowPath.Row];
            row.TextLabel.Text = result.Title;
            row.DetailTextLabel.Text = result.Description;

            // Clears any image left from the row's earlier use before the new artwork arrives.
            row.ImageView.Image = null;
            (row as Views.ListViewRow).AccessoryImage = Views.ListViewRow.PlayDisclosureImage;
            (row as Views.ListViewRow).Tag = result;    // A reused row takes no artwork of the result it showed before.

            // Load the artwork
            if (result.HasThumbnail)
            {
                // Example: a 60-unit row at density 2 gives a 120-pixel square for both the
                // placeholder and the artwork request.
                var scaleFactor = HardwareInfo.ScreenDensity;
                var rowHeight = (int)Math.Ceiling(GetRowHeight(rowPath) * scaleFactor);
                // The placeholder is made once, at the first row's size, and reused for every row
                // after that.
                row.ImageView.Image = placeholderImage ?? (placeholderImage = Image.FromColour(Colour.Transparent, rowHeight, rowHeight));

                Task.Run(async () =>
                {
                    var artworkSong = result as IAudioMedia;
                    // Albums use their first song for artwork; FirstOrDefault gives null for an
                    // album with no songs.
                    if (result is Album album)
                    {
                        artworkSong = album.Songs.FirstOrDefault();
                    }

                    var artworkResult = await ArtworkService.LoadArtworkAsync<Image>(artworkSong, rowHeight);
                    // Compares by reference with the Tag set at bind time, and on a mismatch the
                    // loaded artwork is dropped.
                    Async.DoOnMain(() =>
                    {
                        if ((row as Views.ListViewRow).Tag == result)
                            BindResultImage(artworkResult, row);
                    });
                });
            }

            BindNativeListViewRow(row as Views.ListViewRow);
        }

        public override void OnRowActioned(RowPath rowPath)
        {
            if (PlaybackEngine.Instance.ActiveTimeblock != null)
            {
                // While a kiosk timeblock is playing, don't allow interactions
                ShowKioskModeError();
                return;
            }

            ListView.DeselectRow(rowPath, true);
            var result = Data[rowPath.Section].Item2[rowPath.Row];
            string playlistName = "";
            var playlistItems = new List<ISong>();
            if (result is Artist artist)
            {
                // AsyncContext.Run waits synchronously for the async query, so the playlist is
                // complete before it is handed to the engine.
                var songs = AsyncContext.Run(() => Database.GetSongsAsync(artist.Name, null, null));
                playlistName = artist.Name;
                playlistItems.AddRange(songs);
            }
            else if (result is Album album)
            {
                playlistName = album.Title;
                playlistItems.AddRange(album.Songs);
            }
            else if (result is IPlaylist playlist)
            {
                playlistName = playlist.Name;
                // Only items that are songs are kept; any other playlist item is skipped.
                foreach (var item in playlist.Items)
                {
                    if (item is ISong song)
                    {
                        playlistItems.Add(song);
                    }
                }
            }
            else if (result is ISong song)
            {
                playlistName = song.Title;
                playlistItems.Add(song);
            }
            // The playlist takes the tapped result's name; a result of none of the four kinds
            // gives an empty name and no songs.
            PlaybackEngine.Instance.SetPlaylist(new NowPlayingPlaylist(playlistName, playlistItems));
            // A null handler simply skips presenting playback.
            presentPlaybackHandler?.Invoke();
        }
    }
}
