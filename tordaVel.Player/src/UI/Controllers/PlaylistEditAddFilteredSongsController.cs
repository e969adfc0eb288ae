/*
 * Lists a given set of songs, sorted by title, and adds songs to `Playlist` either one per tap or
 * all at once from the header button. Rows for songs already in the playlist are drawn faded, and
 * a song added here is faded immediately without reloading the list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Nito.AsyncEx;
using tordaVel.Player.Models;
using tordaVel.Player.UI.Views;
using WelbeBex.Xplat.UI;

namespace tordaVel.Player.UI.Controllers
{
    public partial class PlaylistEditAddFilteredSongsController : PlaylistEditAddController<ISong>
    {
        const string SongsKey = "Songs";

        private List<ISong> songs;
        /// <summary>
        /// The setter sorts the assigned list in place by natural title order. This reorders the
        /// caller's list too.
        /// </summary>
        protected List<ISong> Songs
        {
            get
            {
                return songs;
            }
            set
            {
                songs = value;
                songs.Sort((x, y) => x.Title.NaturalCompareTo(y.Title));
            }
        }

        public PlaylistEditAddFilteredSongsController(List<ISong> songs)
            : base()
        {
            Title = Strings.SongListControllerTitle;

            PersistData(songs);
        }

        /// <summary>
        /// One plus icon created once and shared by every row's accessory view.
        /// </summary>
        static readonly WelbeBex.Xplat.UI.Image AddImage = ViewController.Icon.Image("plus", 20, Colour.White);

        IView listHeaderAccessoryView;
        protected override IView ListHeaderAccessoryView
        {
            get
            {
                if (listHeaderAccessoryView == null)
                {
                    listHeaderAccessoryView = this.CreateView<ListHeaderButton>(view =>
                    {
                        view.TextLabel.Text = Strings.PlaylistEditAddAllSongsButtonLabel;
                        view.IconView.Image = ViewController.Icon.Image("plus", 20, Colour.White);
                        view.Actioned += OnAddAllSongsActivated;
                    });
                }
                return listHeaderAccessoryView;
            }
        }

        /// <summary>
        /// Returns the already-sorted `Songs` list; no loading is done.
        /// </summary>
        protected override Task<List<ISong>> LoadData()
            => System.Threading.Tasks.Task.FromResult(Songs);

        #region Events

        void OnAddAllSongsActivated()
        {
            AddSongs(Songs);
        }

        /// <summary>
        /// After adding, fades text to 25% opacity. With no row given, every visible row is faded;
        /// otherwise only the matching row.
        /// </summary>
        void AddSongs(IEnumerable<ISong> songs, ListViewRow row = null)
        {
            Playlist.AddItems(songs);

            foreach (var r in ListView.VisibleRows)
            {
                if (row == null || r == row)
                {
                    r.TextLabel.TextColour = r.TextLabel.TextColour.WithAlpha(0.25);
                    r.DetailTextLabel.TextColour = r.DetailTextLabel.TextColour.WithAlpha(0.25);
                }
            }
        }
        #endregion Events


        #region ListController

        public override int GetRowCount(int section)
        {
            return Songs.Count;
        }

        public override IListViewRow CreateRow(Type rowType)
        {
            var row = this.CreateView<ListViewRow>(null);
            row.AccessoryView = this.CreateView<IImageView>(view =>
            {
                view.Image = AddImage;
            });
            return row;
        }

        public override void BindRow(RowPath rowPath, IListViewRow row)
        {
            var song = Songs[rowPath.Row];
            row.TextLabel.Text = song.Title;
            // Shows "Album - Artist", or just the artist when the album is null.
            row.DetailTextLabel.Text = (song.Album == null ? "" : song.Album + " - ") + song.Artist;
            if (Playlist.ContainsItem(song))
            {
                row.TextLabel.TextColour = row.TextLabel.TextColour.WithAlpha(0.25);
                row.DetailTextLabel.TextColour = row.DetailTextLabel.TextColour.WithAlpha(0.25);
            }
            else
            {
                row.TextLabel.TextColour = row.TextLabel.TextColour.WithAlpha(1.0);
                row.DetailTextLabel.TextColour = row.DetailTextLabel.TextColour.WithAlpha(1.0);
            }
        }

        public override void OnRowActioned(RowPath rowPath)
        {
            var song = Songs[rowPath.Row];
            // If the row isn't a `ListViewRow`, the cast yields null and `AddSongs` fades every
            // visible row.
            var row = ListView.GetRowAtPath(rowPath) as ListViewRow;
            AddSongs(new ISong[] { song }, row);
        }

        #endregion ListController
    }
}
