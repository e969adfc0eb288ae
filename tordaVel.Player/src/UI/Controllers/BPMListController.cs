/*
 * Sorts the songs that have a BPM into the ranges of BPMRange.All and lists only the ranges that
 * got songs. A range opens a SongListController titled with the range's name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using tordaVel.Player.Models;
using WelbeBex.Xplat.UI;

namespace tordaVel.Player.UI.Controllers
{
    /// <summary>
    /// The BPM ranges the library's songs fall in; a range opens its songs.
    /// </summary>
    public class BPMListController : ListController<BPMRange>
    {
        public BPMListController()
        {
            Title = Strings.MenuBPM;
        }

        protected override async Task<List<BPMRange>> LoadData()
        {
            var songs = (await Database.GetSongsWithBPMAsync()).ToList();
            // Builds new range objects from BPMRange.All, so the songs are added to these copies
            // rather than to the entries of All.
            var ranges = BPMRange.All.Select(range => new BPMRange(range.Name, range.Start, range.End)).ToList();
            // Ranges include Start and exclude End. With Start 100 and End 120, a song at 119 is
            // added and one at 120 is not; a song outside every range appears in none.
            foreach (var range in ranges)
                range.Songs.AddRange(songs.Where(song => song.BeatsPerMinute >= range.Start && song.BeatsPerMinute < range.End));
            return ranges.Where(range => range.Songs.Count > 0).ToList();
        }

        public override void BindRow(RowPath rowPath, IListViewRow row)
        {
            var range = Data[rowPath.Row];
            row.TextLabel.Text = range.Name;
        }

        public override void OnRowActioned(RowPath rowPath)
        {
            var range = Data[rowPath.Row];
            var controller = new SongListController(range.Songs) { Title = range.Name };
            NavigationController?.PushViewController(controller, true);
        }
    }
}
