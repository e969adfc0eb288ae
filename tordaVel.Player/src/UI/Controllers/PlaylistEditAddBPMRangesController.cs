/*
 * Groups all songs that have a BPM into BPM ranges and lists each range that has at least one
 * song. Choosing a range opens the filtered-songs screen for that range's songs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using tordaVel.Player.Models;
using tordaVel.Player.UI.Views;
using WelbeBex.Xplat.UI;

namespace tordaVel.Player.UI.Controllers
{
    public class PlaylistEditAddBPMRangesController : PlaylistEditAddController<BPMRange>
    {
        public PlaylistEditAddBPMRangesController()
            : base()
        {
            Title = Strings.PlaylistEditAddBPMRangesControllerTitle;
        }

        protected override async Task<List<BPMRange>> LoadData()
        {
            return await Task.Run(() =>
            {
                // Any songs already in these ranges are cleared before regrouping.
                var range = BPMRange.All;
                // Clear songs that may have already been set
                range.ForEach(r => r.Songs.Clear());
                // Runs the async database query to completion on this pool thread.
                var songs = Nito.AsyncEx.AsyncContext.Run(() => Database.GetSongsWithBPMAsync());
                foreach (var song in songs)
                {
                    foreach (var bpmRange in range)
                    {
                        // A song goes into the first range with Start <= BPM < End. With ranges
                        // 120–130 and 130–140, a BPM of 130 lands in the second. A song that fits
                        // no range is left out.
                        if (song.BeatsPerMinute >= bpmRange.Start && song.BeatsPerMinute < bpmRange.End)
                        {
                            // This is the correct BPM range
                            bpmRange.Songs.Add(song);
                            break;
                        }
                    }
                }
                // Removes empty ranges. The index steps back after each removal so the element
                // that shifted into slot `i` is checked too.
                for (int i = 0; i < range.Count; i++)
                {
                    if (range[i].Songs.Count == 0)
                    {
                        range.RemoveAt(i);
                        i--;
                    }
                }
                return range;
            });
        }

        public override void BindRow(RowPath rowPath, IListViewRow row)
        {
            var genre = Data[rowPath.Row];
            row.TextLabel.Text = genre.Name;
        }

        public override void OnRowActioned(RowPath rowPath)
        {
            var range = Data[rowPath.Row];

            // Hands the range's own song list to the next screen.
            var viewController = new PlaylistEditAddFilteredSongsController(range.Songs);
            NavigationController.PushViewController(viewController, true);
        }
    }
}
