/*
 * Shows one album's songs as a list, headed by a panel with cover art, artist, title and a summary
 * of year, song count and total minutes. The constructor stores the album, and LoadData then hands
 * the album's song list to the base list as Data. BindRow fills each row from Data by index.
 * OnRowActioned reads Album.Songs with that same index, so the two must stay in the same order.
 * The header is built once, on first read, and cached; its layout is a WPF grid put together in
 * CreateNativeAlbumInfoView. Tapping a row queues the whole album, starts at the tapped song and
 * opens the playback screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using tordaVel.Player.Models;
using tordaVel.Player.UI.Views;
using tordaVel.Player.UI;

using WelbeBex.Xplat.UI;

namespace tordaVel.Player.UI.Controllers
{
    public class AlbumDetailController : ListController<ISong>
    {
        /// <summary>
        /// Cache for the header panel, null until ListHeaderAccessoryView is first read. Album is
        /// only set from the constructor, so the cached panel never shows another album.
        /// </summary>
        private IView albumInfoView;

        #region Data

        /// <summary>
        /// Called only from the constructor. Album must not be null, because the header and
        /// LoadData both read its Songs.
        /// </summary>
        private void PersistData(Album album, Genre genre)
        {
            Album = album;
            Genre = genre;
        }

        #endregion

        /// <summary>
        /// Puts the four views into a two-column grid. Column 0 is a square cell for the cover art.
        /// Column 1 holds three auto-height rows for the artist, title and metadata labels, top to
        /// bottom.
        /// </summary>
        private IView CreateNativeAlbumInfoView(IImageView coverArtView, int coverArtSize, Label artistLabel, Label titleLabel, Label metadataLabel)
        {
            var view = this.CreateView<WelbeBex.Xplat.UI.WPF.XContainerView>(holder =>
            {
                var padding = 6;

                // The padding is added twice because the cover art gets it as a margin on both
                // sides: 68 + 6 * 2 = 80.
                holder.Height = coverArtSize + padding * 2;

                holder.BackgroundColour = BrandColour.MediumGrey.DarkerShade(1f);

                // The column width equals the holder height, so the cover cell is square (80 x 80
                // for a size of 68).
                holder.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition
                {
                    Width = new System.Windows.GridLength(holder.Height)
                });
                holder.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition
                {
                    Width = new System.Windows.GridLength(1.0, System.Windows.GridUnitType.Star)
                });

                // All three rows size to their content, so the title row grows when the title
                // wraps to two lines.
                holder.RowDefinitions.Add(new System.Windows.Controls.RowDefinition
                {
                    Height = new System.Windows.GridLength(0, System.Windows.GridUnitType.Auto)
                });
                holder.RowDefinitions.Add(new System.Windows.Controls.RowDefinition
                {
                    Height = new System.Windows.GridLength(0, System.Windows.GridUnitType.Auto)
                });
                holder.RowDefinitions.Add(new System.Windows.Controls.RowDefinition
                {
                    Height = new System.Windows.GridLength(0, System.Windows.GridUnitType.Auto)
                });

                coverArtView.AsNative<WelbeBex.Xplat.UI.WPF.XImageView>(view =>
                {
                    // An 80-wide cell less a 6 margin on each side leaves exactly coverArtSize
                    // (68) for the image.
                    view.Margin = new System.Windows.Thickness(padding);
                    view.Width = coverArtSize;
                    view.Height = coverArtSize;
                    System.Windows.Controls.Grid.SetColumn(view, 0);
                    System.Windows.Controls.Grid.SetRow(view, 0);
                    // The image spans all three text rows, so the labels stack beside it rather
                    // than below it.
                    System.Windows.Controls.Grid.SetRowSpan(view, 3);
                    holder.Children.Add(view);
                });

                artistLabel.AsNative<WelbeBex.Xplat.UI.WPF.XLabel>(view => 
                { 
                    view.Padding = new System.Windows.Thickness(0, 5, 0, 0);
                    System.Windows.Controls.Grid.SetColumn(view, 1);
                    System.Windows.Controls.Grid.SetRow(view, 0);
                    holder.Children.Add(view);
                });

                titleLabel.AsNative<WelbeBex.Xplat.UI.WPF.XLabel>(view => 
                { 
                    System.Windows.Controls.Grid.SetColumn(view, 1);
                    System.Windows.Controls.Grid.SetRow(view, 1);
                    holder.Children.Add(view);
                });

                metadataLabel.AsNative<WelbeBex.Xplat.UI.WPF.XLabel>(view => 
                {
                    view.Padding = new System.Windows.Thickness(0, 0, 0, 5);
                    System.Windows.Controls.Grid.SetColumn(view, 1);
                    System.Windows.Controls.Grid.SetRow(view, 2);
                    holder.Children.Add(view);
                });
            });

            return view; 
        }

        #region Construction

        public AlbumDetailController(string title, Album album, Genre genre = null)
        {
            Title = title;

            PersistData(album, genre);
        }

        #endregion

        #region Properties

        private Album Album { get; set; }
        private Genre Genre { get; set; }

        #endregion

        #region Views

        /// <summary>
        /// Built on the first read and cached in albumInfoView; every later read returns the same
        /// view.
        /// </summary>
        protected override IView ListHeaderAccessoryView
        {
            get
            {
                if (albumInfoView == null)
                {
                    // Layout size of the cover art. The artwork is requested in device pixels,
                    // which are derived from this below.
                    var coverArtSize = 68;

                    var coverArtView = this.CreateView<IImageView>(async view => 
                    {
                        // Converts layout units to pixels, rounding up: 68 at density 1.5 gives
                        // 102, and at density 1.33 gives 90.44, which becomes 91.
                        var imagePixelSize = (int)Math.Ceiling(coverArtSize * HardwareInfo.ScreenDensity);                        
                        // The album's first song is the artwork source; for an album with no
                        // songs, FirstOrDefault passes null.
                        var artworkResult = await ArtworkService.LoadArtworkAsync<Image>(Album.Songs.FirstOrDefault(), imagePixelSize, false);

                        // Assigned after the await, so the image appears once loading finishes,
                        // after the header is already on screen.
                        view.Image = artworkResult.Artwork;
                    });

                    var artistLabel = this.CreateView<Label>(view =>
                    {
                        view.Font = BrandFont.ProximaNovaBold(14);
                        view.TextColour = BrandColour.LightText;
                        view.Text = this.Album.Artist;
                    });

                    var titleLabel = this.CreateView<Label>(view =>
                    {
                        view.Font = BrandFont.ProximaNovaRegular(16);
                        view.MaximumLines = 2;
                        view.TextColour = Colour.White;
                        view.Text = this.Album.Title;
                    });

                    var metadataLabel = this.CreateView<Label>(view =>
                    {
                        view.Font = BrandFont.ProximaNovaBold(10);
                        view.MaximumLines = 2;
                        view.TextColour = BrandColour.LightText;

                        var album = Album;
                        var builder = new System.Text.StringBuilder();
                        // A Year of 0 means the release line is left out, and the text starts
                        // directly with the song count.
                        if (album.Year != 0)
                        {
                            builder.AppendLine($"Released {album.Year}");
                        }
                        // Plural unless the count is exactly 1: 1 gives "1 song", while 0 or 12
                        // give "songs".
                        builder.Append($"{album.Songs.Count} song{(album.Songs.Count != 1 ? "s" : "")}");
                        // Sums every song's duration. The minutes part is added only if that total
                        // is above zero.
                        var duration = TimeSpan.Zero;
                        foreach (var song in album.Songs)
                        {
                            duration = duration.Add(song.Duration);
                        }
                        if (duration > TimeSpan.Zero)
                        {
                            // Rounds to the nearest minute. For example, Year 2001 with 12 songs
                            // totalling 45m40s gives "Released 2001", a new line, then "12 songs,
                            // 46 minutes".
                            var totalMinutes = (int)Math.Round(duration.TotalMinutes);
                            builder.Append($", {totalMinutes} minute{(totalMinutes != 1 ? "s" : "")}");
                        }
                        view.Text = builder.ToString();
                    });

                    albumInfoView = CreateNativeAlbumInfoView(coverArtView, coverArtSize, artistLabel, titleLabel, metadataLabel);
                }

                return albumInfoView;
            }
        }
        
        #endregion

        protected override async Task<List<ISong>> LoadData()
        {
            // Returns the album's own Songs list, not a copy. This keeps Data in the same order
            // that OnRowActioned uses when it indexes Album.Songs.
            var _ = await Task.Run(() =>
            {
                var songs = Album.Songs;

                return songs;
            });

            return _;
        }

        public override IListViewRow CreateRow(Type rowType)
        {
            // Every row uses the same view type, whatever rowType is asked for.
            return this.CreateView<UI.Views.AlbumDetailListViewRow>(null);
        }

        public override void BindRow(RowPath rowPath, IListViewRow row)
        {
            var song = Data[rowPath.Row];

            row.AsNative<UI.Views.AlbumDetailListViewRow>(view => 
            { 
                // The track number shown is the row position plus one, not a number stored on the
                // song.
                view.TrackCountLabel.Text = (rowPath.Row + 1).ToString();
                view.TextLabel.Text = song.Title;
                // 3 minutes 5 seconds shows as "3:05". The custom minutes specifier only covers 0
                // to 59, so any hours part is left out.
                view.DurationLabel.Text = song.Duration.ToString("m':'ss");
            });
        }

        public override void OnRowActioned(RowPath rowPath)
        {
            // While a timeblock is active, a tap calls ShowKioskModeError and leaves playback
            // unchanged.
            if (PlaybackEngine.Instance.ActiveTimeblock != null)
            {
                ShowKioskModeError();
                return;
            }

            // On tablets the tapped row's selection is cleared here, with animation.
            if (HardwareInfo.IsTablet())
            {
                ListView.DeselectRow(rowPath, true);
            }

            // The playlist holds the whole album and takes the controller's title as its name; the
            // tapped song is passed as the song to start from.
            var playlist = new NowPlayingPlaylist(Title, Album.Songs);
            PlaybackEngine.Instance.SetPlaylist(playlist, Album.Songs[rowPath.Row], true, false);

            // Opens the playback screen only after the playlist has been set.
            NavigationController.PushPlaybackController(true);
        }
    }
}
