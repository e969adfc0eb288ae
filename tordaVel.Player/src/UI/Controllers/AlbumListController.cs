/*
 * Lists albums, sorted by a natural comparison of their titles. The list holds either every album
 * (parameterless constructor, loaded through Album.GetAll) or a list the caller supplies. A header
 * button opens a song list built from the songs of all loaded albums. Each row shows title and
 * artist at once, then swaps a placeholder for artwork loaded in the background. The row's Tag
 * decides whether late-arriving artwork still belongs to that row. Tapping an album with exactly
 * one song plays it straight away; any other album opens an AlbumDetailController.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using tordaVel.Player.Models;
using tordaVel.Player.UI.Views;
using tordaVel.Player.UI;

using WelbeBex.Xplat;
using WelbeBex.Xplat.UI;
using System.Runtime.CompilerServices;

namespace tordaVel.Player.UI.Controllers
{
    public class AlbumListController : ListController<Album>
    {
        #region Fields

        /// <summary>
        /// Set only by the parameterless constructor. It makes LoadData call Album.GetAll instead
        /// of using the supplied list.
        /// </summary>
        private bool isAllAlbums = false;

        #endregion

        #region Data

        private void PersistData(List<Album> albums, Genre genre)
        {
            this.Albums = albums;
            this.Genre = genre;
        }

        #endregion

        #region Construction

        /// <summary>
        /// Albums stays null until LoadData stores the full list.
        /// </summary>
        public AlbumListController()
        {
            this.isAllAlbums = true;
            Title = Strings.AlbumListControllerTitle;
        }

        public AlbumListController(string title, List<Album> albums, Genre genre = null)
        {
            // A null title falls back to the default list title.
            Title = title ?? Strings.AlbumListControllerTitle;

            PersistData(albums, genre);
        }

        #endregion

        #region Properties

        private List<Album> Albums { get; set; }
        private Genre Genre { get; set; }

        #endregion

        #region Search

        public override bool IsSearchable
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Views

        /// <summary>
        /// Created once on the first header read, so the Actioned handler is attached only once.
        /// </summary>
        private tordaVel.Player.UI.Views.ListHeaderButton allSongsButton;

        protected override IView ListHeaderAccessoryView
        {
            get
            {
                if (allSongsButton == null)
                {
                    allSongsButton = this.CreateView<ListHeaderButton>(view =>
                    {
                        view.TextLabel.Text = Strings.AlbumListAllSongsButtonLabel;
                        view.IconView.Image = ViewController.Icon.Image("chevron-right", 20, Colour.White);
                        view.Actioned += OnAllSongsActivated;
                    });
                }

                return allSongsButton;
            }
        }
        
        #endregion

        #region Loading

        protected override async Task<List<Album>> LoadData()
        {
            var _ = await Task.Run(() =>
            {
                // List.Sort reorders the list in place, so a list passed to the constructor is
                // itself sorted.
                var albums = isAllAlbums ? Album.GetAll() : Albums;

                // Sort
                albums.Sort((x, y) => x.Title.NaturalCompareTo(y.Title));

                // Storing the loaded list lets OnAllSongsActivated work in the all-albums case
                // too.
                this.Albums = albums;

                return albums;
            });

            return _;
        }
        
        #endregion

        private void OnAllSongsActivated()
        {
            // Songs are joined album by album, in the sorted album order, each keeping its album's
            // song order.
            var songs = new List<ISong>();

            foreach (var album in Albums)
            {
                songs.AddRange(album.Songs);
            }

            var controller = new SongListController(songs);
            NavigationController.PushViewController(controller, true);
        }

        /// <summary>
        /// One transparent placeholder shared by every row. It is made at the first bind, using
        /// that row's pixel size.
        /// </summary>
        private Image placeholderImage;

        public override void BindRow(RowPath rowPath, IListViewRow row)
        {
            var album = Data[rowPath.Row];

            // Single-song albums show the play accessory, which matches OnRowActioned playing them
            // directly.
            if (album.Songs.Count() == 1)
            {
                (row as tordaVel.Player.UI.Views.ListViewRow).AccessoryImage = tordaVel.Player.UI.Views.ListViewRow.PlayDisclosureImage;
            } else
            {
                (row as tordaVel.Player.UI.Views.ListViewRow).AccessoryImage = tordaVel.Player.UI.Views.ListViewRow.DefaultDisclosureImage;
            }

            row.ImageView.BackgroundColour = BrandColour.DarkGrey;
            (row as tordaVel.Player.UI.Views.ListViewRow).Tag = album;    // A reused row takes no artwork of the album it showed before.
            row.TextLabel.Text = album.Title;
            row.DetailTextLabel.Text = album.Artist;

            // Row height in device pixels, rounded up: a row height of 56 at density 2 gives 112.
            var imagePixelSize =(int)Math.Ceiling(GetRowHeight(rowPath) * HardwareInfo.ScreenDensity);

            // Display placeholder while item is opening
            row.ImageView.Image = placeholderImage = placeholderImage ?? Image.FromColour(Colour.Transparent, imagePixelSize, imagePixelSize);

            // Load real thing in backgound
            Task.Run(async () =>
            {
                // Artwork loads off the main thread while the row already shows text and the
                // placeholder.
                var artworkResult = await ArtworkService.LoadArtworkAsync<Image>(album.Songs.FirstOrDefault(), imagePixelSize);

                // The image is set on the main thread. If the row has been rebound to another
                // album in the meantime, its Tag no longer matches and the result is dropped.
                Async.DoOnMain(() =>
                {
                    if ((row as tordaVel.Player.UI.Views.ListViewRow).Tag == album)
                        BindResultImage(artworkResult, row);
                });
            });
            
        }

        private void BindResultImage(ArtworkLoadResult<Image> artworkResult, IListViewRow row)
        {
            row.ImageView.AsNative<WelbeBex.Xplat.UI.WPF.XImageView>(async view => 
            {
                // The image starts transparent. Artwork served from memory appears at once; any
                // other source fades in over 500 ms.
                view.Opacity = 0;
                view.Image = artworkResult.Artwork;

                if (artworkResult.CacheSource == CacheSource.Memory)
                {
                    view.Opacity = 1;
                } else
                {
                    view.BeginAnimation(System.Windows.UIElement.OpacityProperty, new System.Windows.Media.Animation.DoubleAnimation { To = 1, Duration = new System.Windows.Duration(TimeSpan.FromMilliseconds(500)) });
                }
            });
        }

        public override void OnRowActioned(RowPath rowPath)
        {
            if (PlaybackEngine.Instance.ActiveTimeblock != null)
            {
                ShowKioskModeError();
                return;
            }

            // Uses the same row index as BindRow, so the album tapped is the one the row shows.
            var album = Data[rowPath.Row];

            // Play immediately if only one
            if (album.Songs.Count() == 1)
            {
                // The playlist is named after the album and holds its one song.
                var playlist = new NowPlayingPlaylist(album.Title, album.Songs);
                PlaybackEngine.Instance.SetPlaylist(playlist, null, true, false);

                NavigationController.PushPlaybackController(true);
            } else
            {
                // The album's artist becomes the detail screen's title, and this list's Genre is
                // passed on to it.
                var controller = new AlbumDetailController(album.Artist, album, Genre);
                NavigationController.PushViewController(controller, true);
            }

            
        }
    }
}
