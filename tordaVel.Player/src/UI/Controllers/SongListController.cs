/*
 * Lists songs sorted by title and starts playback from the one actioned. With no list given, it
 * loads every downloaded song; BPMListController passes a range's songs instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using tordaVel.Player.Models;
using tordaVel.Player.UI.Views;
using WelbeBex.Xplat.UI;

namespace tordaVel.Player.UI.Controllers
{
    /// <summary>
    /// All the songs of the library, or the songs given; a song plays the list from it.
    /// </summary>
    public class SongListController : ListController<ISong>
    {
        readonly List<ISong> songs;

        public SongListController()
        {
            Title = Strings.SongListControllerTitle;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so Title gets its default value and an
        /// object initializer, such as BPMListController's, can still replace it.
        /// </summary>
        public SongListController(List<ISong> songs) : this()
        {
            this.songs = songs;
        }

        public override bool IsSearchable => true;

        protected override string NoDataText => Strings.NoSongsLabel;

        protected override async Task<List<ISong>> LoadData()
        {
            // A given list is sorted in place, so the caller's own list is reordered as well.
            var list = songs ?? (await Database.GetAllDownloadedSongsAsync()).ToList();
            list.Sort((x, y) => x.Title.NaturalCompareTo(y.Title));
            return list;
        }

        public override void BindRow(RowPath rowPath, IListViewRow row)
        {
            var song = Data[rowPath.Row];
            row.TextLabel.Text = song.Title;
            row.DetailTextLabel.Text = song.Artist;
            ((ListViewRow)row).AccessoryImage = ListViewRow.PlayDisclosureImage;
        }

        public override void OnRowActioned(RowPath rowPath)
        {
            // While a timeblock is active, it shows the alert and returns before playback is
            // touched.
            if (PlaybackEngine.Instance.ActiveTimeblock != null)
            {
                ShowKioskModeError();
                return;
            }

            // Title becomes the NowPlayingPlaylist's name, so a BPM range's songs play under that
            // range's name.
            PlaybackEngine.Instance.SetPlaylist(new NowPlayingPlaylist(Title, Data), Data[rowPath.Row]);
            NavigationController.PushPlaybackController(true);
        }
    }
}
